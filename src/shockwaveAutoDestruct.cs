/*
 * Grows a shockwave from minScale to maxScale while darkening its tint to black over lifeTime,
 * then destroys its material copy and the object.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class shockwaveAutoDestruct : MonoBehaviour
{
    public Vector3 minScale;

    public Vector3 maxScale;

    public float lifeTime;

    public float mathPower;

    public Color initialColor;

    public Transform shockTransform;

    public Renderer shockRenderer;

    public shockwaveAutoDestruct()
    {
        lifeTime = 1f;
        mathPower = 2f;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        // The shared material is replaced by a copy so tint changes do not reach other renderers
        // using it.
        Material thisMaterial = (Material)Object.Instantiate(shockRenderer.sharedMaterial);
        shockRenderer.sharedMaterial = thisMaterial;
        float timer = 0f;
        while (timer < lifeTime)
        {
            timer += Time.deltaTime;
            float linT = Mathf.InverseLerp(0, lifeTime, timer);
            // Raising the linear progress to mathPower makes growth start slowly. With 2, half of
            // lifeTime gives t = 0.25, so the shockwave is a quarter of the way from minScale to
            // maxScale.
            float t = Mathf.Pow(linT, mathPower);
            shockTransform.localScale = Vector3.Lerp(minScale, maxScale, t);
            Color exploColor = Color.Lerp(initialColor, Color.black, t);
            thisMaterial.SetColor("_TintColor", exploColor);
            yield return null;
        }
        Object.Destroy((Object)thisMaterial);
        Object.Destroy((Object)gameObject);
        yield break;
    }

    public virtual void Main()
    {
    }
}
