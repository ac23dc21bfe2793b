using UnityEngine;
using System.Collections;

[System.Serializable]
public class logoSceneController : MonoBehaviour
{
	public float fallDelay = 3.0f;
	public float fadeInTime = 1.0f;
	public float logoFadeInTime = 1.0f;
	public float displayTime = 1.0f;
	public GUITexture[] logoTextures;
	public bool fadeInTexture;
	private bool waitingForMouseClick;
	
	public IEnumerator Start()
	{
		// Create a GUI texture alpha-blended across the entire screen
    	Texture2D fadeTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
    	fadeTexture.SetPixel (0, 0, Color.white);
    	fadeTexture.Apply ();
    	
    	GameObject fade = new GameObject("Fade");
    	fade.layer = 0;
    	fade.AddComponent(typeof(GUITexture));
    	fade.transform.position = new Vector3(0.5f,0.5f,0);
    	fade.guiTexture.texture = fadeTexture;
    	Color fadeColor = fade.guiTexture.color;
    	fadeColor.a = 0;
    	fade.guiTexture.color = fadeColor;
    	
    	// Set logo texture's alpha to zero at the beginning of the scene
    	SetLogoAlpha(0);
    	
    	// Set audio volume and start the intro track
    	AudioListener currentListener = GetComponent(typeof(AudioListener)) as AudioListener;
    	if(gameControllerScript.gc && currentListener)
    	{
    	    gameControllerScript.gc.AdjustVolume(gameControllerScript.audioVolume, currentListener);
    	    gameControllerScript.gc.AdjustMusicVolume(gameControllerScript.musicVolume, 0);
    		gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.SelectTrack(gameControllerScript.introTrack));
    	}
    	
    	// Turn off any level load fade-in we might have
    	LevelLoadFade.FinishedLoading(true);
		
		// Wait for fallDelay seconds or until a key is pressed
		StartCoroutine(WaitForMouseClick());
		float timer = 0;
		while(timer < fallDelay && waitingForMouseClick)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		
		if(fadeInTexture)
		{
		    // Fade in texture for fadeInTime seconds
			timer = 0;
			while(timer < fadeInTime)
			{
				timer += Time.deltaTime;
		    		float amount = Mathf.InverseLerp(0, fadeInTime, timer);
		    		Color color = fade.guiTexture.color;
		    		// The overlay fades to at most half opacity, and so do the logos.
		    		color.a = 0.5f*RenteRa.EasyEase(amount);
		    		fade.guiTexture.color = color;
				yield return null;
			}
		}
	    
	    // Fade in texture with logos for logoFadeInTime seconds
		timer = 0;
		while(timer < logoFadeInTime)
		{
			timer += Time.deltaTime;
	    		float amount = Mathf.InverseLerp(0, logoFadeInTime, timer);
	    		SetLogoAlpha(amount);
			yield return null;
		}
		
		yield return new WaitForSeconds(displayTime);
	    
	    NextScene();
	}
	
	public IEnumerator WaitForMouseClick()
	{
		waitingForMouseClick = true;
		while(!Input.anyKeyDown)
		{
			yield return null;
		}
		waitingForMouseClick = false;
	}
	
	public void NextScene()
	{
		// Load the main menu scene
    	if(gameControllerScript.gc) 
    	{
    		if(gameControllerScript.demo && gameControllerScript.gc.introSplash) gameControllerScript.gc.LoadSplashScene(true);
    		else gameControllerScript.gc.NewGame();
    	}
	}
	
	public void SetLogoAlpha(float amount)
	{
		for(int i = 0; i < logoTextures.Length; i++)
		{
   			Color color = logoTextures[i].color;
   			color.a = 0.5f * RenteRa.EasyEase(amount);
   			logoTextures[i].color = color;
   		}
	}
}
