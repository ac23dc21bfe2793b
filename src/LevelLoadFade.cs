/*
 * Fades a full-screen GUITexture in, loads a level while the texture covers the screen, then fades
 * it out. Each static FadeAndLoadLevel builds a "Fade" object on buttonLayer that carries a new
 * LevelLoadFade, and runs DoFade on it. The static fading flag stays true for the whole run. After
 * the load, waitForLoading holds the coroutine until FinishedLoading(true) is called.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelLoadFade : MonoBehaviour
{
	public static bool fading = false;
	public static bool waitForLoading = false;
	
	public static int buttonLayer = 13;
	
	public static void FadeAndLoadLevel (object level, Texture2D fadeTexture, float fadeInLength, float fadeOutLength, GameObject loadingObject)
	{
		if (fadeTexture == null)
		{
			// A missing texture falls back to the color overload with plain white, which builds
			// its own texture.
			FadeAndLoadLevel((int) level, Color.white, fadeInLength, fadeOutLength, loadingObject);
			return;
		}
		GameObject fadeObject = new GameObject("Fade");
		fadeObject.layer = buttonLayer;
		fadeObject.AddComponent(typeof(LevelLoadFade));
		fadeObject.AddComponent(typeof(GUITexture));
		fadeObject.transform.position=new Vector3(0.5f, 0.5f, 100);
		fadeObject.guiTexture.texture = fadeTexture;
		LevelLoadFade fader = (LevelLoadFade)fadeObject.GetComponent(typeof(LevelLoadFade));
		fader.StartCoroutine(fader.DoFade((int) level, fadeInLength, fadeOutLength, false, loadingObject));
	}
	
	public static void FadeAndLoadLevel (int level, Color color, float fadeInLength, float fadeOutLength, GameObject loadingObject)
	{
		Texture2D texture=new Texture2D(1,1,TextureFormat.ARGB32,false);
		texture.SetPixel(0,0,color);
		texture.Apply();
		GameObject fadeObject = new GameObject("Fade");
		fadeObject.layer = buttonLayer;
		fadeObject.AddComponent(typeof(LevelLoadFade));
		fadeObject.AddComponent(typeof(GUITexture));
		fadeObject.transform.position=new Vector3(0.5f, 0.5f, 100);
		fadeObject.guiTexture.texture = texture;
		// The generated 1x1 texture is kept across the level load and is destroyed at the end of
		// DoFade because destroyTex is true; a texture passed in by the caller is left alone.
		DontDestroyOnLoad(texture);
		LevelLoadFade fader = (LevelLoadFade)fadeObject.GetComponent(typeof(LevelLoadFade));
		fader.StartCoroutine(fader.DoFade(level, fadeInLength, fadeOutLength, true, loadingObject));
	}
	
	public virtual IEnumerator DoFade(int level, float fadeInLength, float fadeLength, bool destroyTex, GameObject loadingObject) {
		Loading loader = null;
		DontDestroyOnLoad(gameObject);
		fading = true;

		float timer = 0;
		while (timer < fadeInLength) 
		{
			timer += gameControllerScript.realTimeDelta;
			float t;
			t = 0.5f*RenteRa.EasyEase(Mathf.InverseLerp(0,fadeInLength,timer));
			Color color;
			color = guiTexture.color;
			color.a = t;
			guiTexture.color = color;

			yield return null;
		}
		if(loadingObject)
			{
			var loadingInstance = (GameObject)GameObject.Instantiate(loadingObject);
			loader = (Loading) loadingInstance.GetComponent(typeof(Loading));
			yield return loader.StartCoroutine(loader.FadeIn());
			}
		// Setting waitForLoading before LoadLevel makes the wait below last until other code
		// reports FinishedLoading(true).
		FinishedLoading(false);
		Application.LoadLevel(level);
		while (waitForLoading)
			yield return null;
		if (loader)
			yield return(loader.StartCoroutine(loader.FadeOut()));
		timer = 0;
		while (timer < fadeLength) 
		{
			timer += gameControllerScript.realTimeDelta;
			float t;
			// The reversed InverseLerp runs progress from 1 down to 0, mirroring the fade-in.
			t = 0.5f*RenteRa.EasyEase(Mathf.InverseLerp(fadeLength,0,timer));
			Color color;
			color = guiTexture.color;
			color.a = t;
			guiTexture.color = color;

			yield return null;
		}
		Destroy(gameObject);
		// Destroy is deferred to the end of the frame, so guiTexture can still be reached here.
		if(destroyTex)
			Destroy(guiTexture.texture);
		fading = false;
	}
	
	public static void FinishedLoading (bool state)
	{
		waitForLoading = !state;
	}
}
