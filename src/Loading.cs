/*
 * Shows a loading overlay by fading a texture and a text in, then fading them out before removing
 * them. FadeIn makes a private copy of the text material, gives it to the text, and keeps both it
 * and this object alive across scene loads. Each frame it passes an advancing timer to SetOpacity.
 * FadeOut runs the timer back down and then destroys the copy and the object. FadeIn must run
 * before SetOpacity or FadeOut, because only FadeIn sets instTextMaterial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Loading : MonoBehaviour
{
	public float fadeTime = 0.25f;
	public GUITexture loadingTexture;
	public GUIText loadingText;
	public Material textMaterial;
	private Material instTextMaterial;
	
	public virtual IEnumerator FadeIn()
	{
        // The material is copied so that changing its alpha leaves the shared textMaterial asset
        // untouched.
        instTextMaterial = (Material)UnityEngine.Object.Instantiate(textMaterial);
        loadingText.material = instTextMaterial;
        UnityEngine.Object.DontDestroyOnLoad(instTextMaterial);
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        float timer = 0;
        while (timer < fadeTime)
		{
			timer += gameControllerScript.realTimeDelta;
			SetOpacity(timer);
			yield return null;
		}
	}
	
	// if activated, fade out loading screen
	public virtual IEnumerator FadeOut()
	{
		float timer = fadeTime;
		while (timer > 0)
		{
			timer -= gameControllerScript.realTimeDelta;
			SetOpacity(timer);
			yield return null;
		}
		UnityEngine.Object.Destroy(instTextMaterial);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public virtual void SetOpacity(float timer)
	{
		// InverseLerp clamps the timer into 0..1, so a timer that passes fadeTime still gives full
		// opacity. The texture tops out at half alpha while the text reaches full alpha.
		float timerT = RenteRa.EasyEase(Mathf.InverseLerp(0, fadeTime, timer));
		float loadingTextureAlpha = 0.5f * timerT;
		Color textureColor = loadingTexture.color;
		textureColor.a = loadingTextureAlpha;
		loadingTexture.color = textureColor;
		Color textColor = instTextMaterial.color;
		textColor.a = timerT;
		instTextMaterial.color = textColor;
	}

	public virtual void Main()
	{
	}
}
