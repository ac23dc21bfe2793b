/*
 * Fades shotLight from its starting intensity to zero over lifeTime. It scales the intensity by
 * RenteRa.EaseOut of a factor that runs from 1 down to 0, and destroys nothing.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class lightFadeOut : MonoBehaviour
{
    public float lifeTime;

    public Light shotLight;

    public lightFadeOut()
    {
        lifeTime = 0.2f;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        float initIntensity = shotLight.intensity;
        float timer = 0f;
        while (timer < lifeTime)
        {
            timer += Time.deltaTime;
            shotLight.intensity = initIntensity * RenteRa.EaseOut(Mathf.InverseLerp(lifeTime, 0, timer));
            yield return null;
        }
        yield break;
    }

    public virtual void Main()
    {
    }
}
