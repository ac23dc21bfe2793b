/*
 * Shows a line with a randomly picked material, then fades the line's tint alpha and its light
 * together over lifeTime before destroying both the material copy and the object.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;

[Serializable]
public class lineAutoDestruct : MonoBehaviour
{
    public float lifeTime;

    public Light shotLight;

    public Renderer thisRenderer;

    public Material[] thisMaterials;

    public Color lineColor;

    public lineAutoDestruct()
    {
        lifeTime = 0.2f;
        lineColor = Color.gray;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        // The integer Range excludes its upper bound, so every index stays inside thisMaterials.
        int materialIndex = UnityEngine.Random.Range(0, thisMaterials.Length);
        // A copy is tinted, so the shared material asset keeps its colour; the copy is destroyed
        // at the end.
        Material thisMaterial = (Material)Object.Instantiate(thisMaterials[materialIndex]);
        thisRenderer.material = thisMaterial;
        float initIntensity = shotLight.intensity;
        float timer = 0f;
        while (timer < lifeTime)
        {
            timer += Time.deltaTime;
            float t = RenteRa.EaseOut(Mathf.InverseLerp(lifeTime, 0, timer));
            // Alpha starts at 0.5 and falls to 0 alongside the light.
            lineColor.a = 0.5f * t;
            thisMaterial.SetColor("_TintColor", lineColor);
            shotLight.intensity = initIntensity * t;
            yield return null;
        }
        Object.Destroy(thisMaterial);
        Object.Destroy(gameObject);
        yield break;
    }

    public virtual void Main()
    {
    }
}
