/*
 * Runs a single persistent controller that owns startup, game speed, screen letterboxing, music
 * and volume fades, the version check and the quit sequence. Awake stores the instance in gc and
 * resets fade state; Start then reads prefs and the license, fixes the window size, sets the
 * aspect ratio, launches CheckVersion in parallel and loads the first scene. Update produces
 * realTimeDelta, which drives the coroutine timers for volume, music and quitting, and watches
 * Fire2 for fast-forward. Most settings live in static fields so other scripts and the static
 * helpers share one copy.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class gameControllerScript : MonoBehaviour {

	//store a version key for compatibility checks...
	public string version="1.0";
	
	//game pause at startup delay (lets Unity update the screen)
	public float startupPause=0.3f;
	
	//level fade values
	public float levelFadeInTime=4.0f;
	public float levelFadeOutTime=2.0f;
	
	//logo fade values
	public float logoFadeInTime=1.0f;
	public float logoFadeOutTime=0.8f;
	
	//splash fade values
	public float splashFadeInTime=0.5f;
	public float splashFadeOutTime=0.5f;
	
	//audio source for music...
	public AudioSource musicSource;
	
	//store a list of music for the program...
	public AudioClip[] musicTracks;
	
	//music values
	public float pausedVolume=0.6f;
	public float volumeFadeTime=0.3f;
	public float musicFadeRate=1.0f;
	
	//this holds the loading icon gameObject...
	public GameObject loadingObject;
	
	//this tracks whether we splash intro or not...
	public bool introSplash;
	
	public static bool demo;
	public static gameControllerScript gc;
	public static bool gamePaused;
	public static bool displayVersionDialog;
	/// <summary>
	/// Viewport rectangle and the offset/scale pair produced by SetAspectRatio; AdjustPosition and
	/// AdjustScale read rVec and mMatrix.
	/// </summary>
	public static Rect newRect=new Rect(0,0,1,1);
	public static Vector3 rVec=Vector3.zero;
	public static Matrix4x4 mMatrix=Matrix4x4.identity;
	public static char leftSquareBracket='[';
	public static char rightSquareBracket=']';
	public static string versionURL="http://www.studio.example/versions/wtd.txt";
	public static string versionMessage="WidgetTD x.x fixes...\n\nWould you like to download the new version?";
	public static string downloadURL="http://www.studio.example/new/wtd.html";
	/// <summary>
	/// Filled by CheckVersion from the server reply; downloadURL and versionMessage above are
	/// overwritten only when the reply parses fully.
	/// </summary>
	public static string latestVersion;
	public static bool remindLater;
	public static bool keyDoubleTime;
	public static bool mouseDoubleTime;
	
	/// <summary>
	/// Derived in AdjustTimeScale as physicsDeltaStep*(fastFixedDelta+1), e.g. 0.01*(1+1)=0.02 once
	/// Start sets fastFixedDelta to 1.
	/// </summary>
	public static float currentFixedDelta;
	public static float fastTimeScale=2.0f;
	public static int fastFixedDelta;
	public static float timeScaleFactor;
	public static int physicsDeltaNum=10;
	public static float physicsDeltaStep=0.01f;
	
	public static int theFrameRate=60;
	/// <summary>
	/// Not pure wall time: Update scales it by timeScaleFactor*globalTimeScale, but it keeps
	/// running while Time.timeScale is 0, so fades still advance during a pause.
	/// </summary>
	public static float realTimeDelta;
	public static float realTimeElapsed;
	public static float globalTimeScale;
	public static float audioVolume;
	public static float musicVolume;
	public static float maxMusicVolume=0.5f;
	public static float musicFadeFactor;
	public static bool firstLaunch;

	/// <summary>
	/// Indices into musicTracks; muteTrack (-1) means no clip plays.
	/// </summary>
	public static int currentMusicTrack=0;
	public static int introTrack=8;
	public static int muteTrack=-1;
	public static int bossTrack=7;
	public static int tutorialTrack=4;
	public static int editorTrack=6;
	
	public static float maxAudioDistance=15.0f;
	
	float previousTime;
	float volumeTimer;
	float volumeModifier;
	/// <summary>
	/// Generation counters: each FadeVolume or SelectTrack call bumps its counter, and older
	/// running loops stop once their saved index no longer matches.
	/// </summary>
	int fadeVolumeIndex;
	bool quitInProgress;
	bool allowQuitting;
	int fadeMusicIndex;
	bool windowedCorrectionRunning;

	public void Awake() {
		
		// Set in Awake so other scripts can reach this instance from their own Start.
		gc=this;
		volumeTimer=0;
		SetVolumeModifier();
		realTimeElapsed=0;
		fadeVolumeIndex=0;
		fadeMusicIndex=0;
		quitInProgress=false;
		allowQuitting=false;
		windowedCorrectionRunning=false;
		
		Application.runInBackground=false;
		Application.targetFrameRate=theFrameRate;
		// Keeps music out of AudioListener.volume, so AdjustVolume and AdjustMusicVolume control
		// the two levels independently.
		musicSource.ignoreListenerVolume=true;
		
	}

	public IEnumerator Start() {

		// The controller survives scene loads; OnLevelWasLoaded depends on that to re-run
		// SetAspectRatio.
		DontDestroyOnLoad(gameObject);

		//initialize a few things...
		stringHelper.Initialize();
		keyDoubleTime=false;
		mouseDoubleTime=false;
		// Must be set before AdjustTimeScale below, which derives currentFixedDelta from it.
		fastFixedDelta=1;
		musicFadeFactor=1.0f;
		gamePaused=false;
		AdjustTimeScale(1.0f);
		
		// Seeds the clock so the first Update delta covers one frame, not the whole startup.
		previousTime=Time.realtimeSinceStartup;
		ScreenMethods.desktopHeight=Screen.currentResolution.height;
		ScreenMethods.UpdatePixelRes(Screen.width,Screen.height);
		
		//pause to let Unity stabilize windows size if in the editor....	
		if (Application.isEditor) {
			yield return new WaitForSeconds(startupPause);
			// Holding backspace or delete during the editor startup pause clears every stored
			// pref.
			if (Input.GetKey("backspace") || Input.GetKey("delete")) {
				PlayerPrefs.DeleteAll();
			}
		}
		
		//check for player prefs...
		firstLaunch=(!PlayerPrefs.HasKey("numberOfLaunches"));
		bool validLicense=licenseValidate.ValidateLicense(PlayerPrefs.GetString("License"));
		// Demo mode is on whenever the stored license string fails validation, including when none
		// is stored.
		demo=(!validLicense);
		licenseValidate.Initialize();
		// Both levels default to 0.5 when no pref exists.
		audioVolume=PlayerPrefs.GetFloat("volume",0.5f);
		musicVolume=PlayerPrefs.GetFloat("music",0.5f);
		
		//adjust the aspect ratio...
		if (!Screen.fullScreen) {
			ScreenMethods.Initialize();
			// On a first windowed launch as tall as the desktop, the window drops one resolution
			// step; otherwise a correction or a width mismatch triggers a resize. Each path waits
			// for SetWindowRes to finish before SetAspectRatio runs.
			if (firstLaunch && Screen.height>=Screen.currentResolution.height) {
				ScreenMethods.nextPixelRes.height=Screen.currentResolution.height;
				ScreenMethods.IncrementResolution(-1);
				yield return ScreenMethods.sm.StartCoroutine(ScreenMethods.sm.SetWindowRes());
			} else {
				if (ScreenMethods.ResolutionCorrection()) {
					yield return ScreenMethods.sm.StartCoroutine(ScreenMethods.sm.SetWindowRes());
				} else {
					if (ScreenMethods.GetHorizontalResolution()!=Screen.width) {
						yield return ScreenMethods.sm.StartCoroutine(ScreenMethods.sm.SetWindowRes());
					}
				}
			}
		}
		
		SetAspectRatio();
		
		yield return new WaitForSeconds(startupPause);
		// Not awaited: the version request runs alongside scene loading.
		StartCoroutine(CheckVersion());
		yield return null;
		
		// Holding "l" here skips the logo scene, mutes music and starts a new game directly.
		if (Input.GetKey("l")) {
			currentMusicTrack=muteTrack;
			NewGame();
		} else {
			LogoScene();
		}
	}
	
	public void Update() {
		
		// Example: 1/60 s of real time with factor 1 and fast mode (globalTimeScale 2) gives about
		// 0.0333.
		realTimeDelta=timeScaleFactor*globalTimeScale*(Time.realtimeSinceStartup-previousTime);
		realTimeElapsed+=realTimeDelta;
		previousTime=Time.realtimeSinceStartup;
		
		if (Input.GetButton("Fire2") && !keyDoubleTime) {
			keyDoubleTime=true;
			// Reapplies the current factor; AdjustTimeScale reads keyDoubleTime to switch
			// globalTimeScale to fastTimeScale.
			AdjustTimeScale(timeScaleFactor);
		}
		
		// Releasing Fire2 clears the mouse fast flag too, so neither source keeps the game fast.
		if (!Input.GetButton("Fire2") && keyDoubleTime) {
			keyDoubleTime=false;
			mouseDoubleTime=false;
			if (menuControllerScript.mc) menuControllerScript.mc.UpdateSpeedButtonText(false);
			AdjustTimeScale(timeScaleFactor);
		}

		if (!Screen.fullScreen) {
			//check aspect ratio for windowed mode...
			if (ScreenMethods.desktopHeight!=Screen.currentResolution.height) {
				ScreenMethods.desktopHeight=Screen.currentResolution.height;
				//reset the resolution scaling stuff...
				ScreenMethods.Initialize();
				if (ScreenMethods.ResolutionCorrection()) {
					StartCoroutine(WindowedCorrectionRoutine());
				}
			} 
		}
	}

	public IEnumerator WindowedCorrectionRoutine() {
		// Update can start this every frame while SetWindowRes is still yielding; the flag lets
		// only one correction run at a time.
		if (!windowedCorrectionRunning) {
			windowedCorrectionRunning=true;
			yield return ScreenMethods.sm.StartCoroutine(ScreenMethods.sm.SetWindowRes());
			SetAspectRatio();
			//update button set...
			if (menuControllerScript.mc) {
				ScreenMethods.Initialize();
				menuControllerScript.mc.DisplayNewResolution();
			}
			windowedCorrectionRunning=false;
		}
	}

	/// <summary>
	/// Example: factor 1 in fast mode gives totalScale 2 and fixedDeltaTime 0.02/2=0.01; unpaused
	/// normal speed gives 1 and 0.02; paused gives timeScale 0 with fixedDeltaTime 0.02. The factor
	/// is stored even while paused, so a later call can restore it.
	/// </summary>
	public static void AdjustTimeScale(float factor) {

		float totalScale=0;

		if (mouseDoubleTime || keyDoubleTime) {
			globalTimeScale=fastTimeScale;
		} else {
			globalTimeScale=1;
		}

		currentFixedDelta=physicsDeltaStep*(fastFixedDelta+1);
		
		if (gamePaused) {
			totalScale=0;
		} else {
			totalScale=globalTimeScale*factor;
		}
		
		Time.timeScale=totalScale;
		
		if (totalScale>1) {
			Time.fixedDeltaTime=currentFixedDelta/totalScale;
		} else {
			Time.fixedDeltaTime=currentFixedDelta;
		}
		
		timeScaleFactor=factor;
	}
	
	//this function checks the website to determine whether a new version is available...
	public IEnumerator CheckVersion() {
		displayVersionDialog=false;
		remindLater=false;

		bool hasVersionKey=PlayerPrefs.HasKey("Version");

		//if no key or on newer version, store the current one...
		if ((hasVersionKey && string.Compare(version,PlayerPrefs.GetString("Version"))>0) || !hasVersionKey) {
			PlayerPrefs.SetString("Version",version);		
		}

		//now check the site...
		WWW www=new WWW(versionURL);		
		yield return www;
		
		if (www.error==null) {
			if (Application.isEditor) Debug.Log(www.text);

			//parse the string...	
			int startIndex=www.text.IndexOf(leftSquareBracket);
			int endIndex=www.text.IndexOf(rightSquareBracket);
			if (startIndex==-1 || endIndex==-1 || endIndex<=startIndex) yield break;
			
			// This is the first comma in the whole text, so it must fall between the brackets or
			// parsing stops.
			int separatorIndex=www.text.IndexOf(",");
			if (separatorIndex==-1 || separatorIndex<=startIndex || separatorIndex>=endIndex) yield break;
						
			string newDownloadURL=(www.text.Substring(separatorIndex+1,endIndex-separatorIndex-1));
			if (!IsWebURL(newDownloadURL)) yield break;
			
			latestVersion=(www.text.Substring(startIndex+1,separatorIndex-startIndex-1));
			downloadURL=newDownloadURL;
			versionMessage=(www.text.Substring(endIndex+1));
			
			if (Application.isEditor) {
				Debug.Log("latestVersion = "+latestVersion);
				Debug.Log("downloadURL = "+downloadURL);
				Debug.Log("versionMessage = "+versionMessage);
			}
			
			//decide if a new version downloading is necessary...
			if (string.Compare(latestVersion,PlayerPrefs.GetString("Version"))>0) {
				displayVersionDialog=true;
			}
		} else {
		   	if (Application.isEditor) Debug.Log("WWW error = "+www.error);
		}
	}
	
	//only absolute web addresses may be used as the download page...
	private static bool IsWebURL(string url) {
		System.Uri uri;
		// Accepts only absolute addresses whose scheme is http or https; relative or other schemes
		// return false.
		if (!System.Uri.TryCreate(url,System.UriKind.Absolute,out uri)) return false;
		return (uri.Scheme==System.Uri.UriSchemeHttp || uri.Scheme==System.Uri.UriSchemeHttps);
	}
	
	//screen always has a 4:3 aspect ratio, so any other aspect ratio needs corrected...
	public void SetAspectRatio() {		
		float cameraRatio=GetComponent<Camera>().aspect;
		
		newRect=new Rect(0,0,1,1);
		if (Screen.fullScreen || Application.isEditor) {
			// Example with windowAspect 4/3 and a 16:9 camera: x=.5*(1-0.75)=0.125, y about
			// -0.167, width 0.75, height about 1.333. In a windowed player the rect stays full and
			// the matrix ends up as identity.
			newRect.x=.5f*(1-ScreenMethods.windowAspect/cameraRatio);
			newRect.y=.5f*(1-cameraRatio/ScreenMethods.windowAspect);
			newRect.width=1-2*newRect.x;
			newRect.height=1-2*newRect.y;
		}
		
		mMatrix=Matrix4x4.identity;		
		// The narrower side is scaled: in the 16:9 example mMatrix[0,0]=0.75 and rVec=(0.125,0),
		// squeezing buttons into the centre band.
		if (newRect.width < newRect.height) {
			mMatrix[0,0]=newRect.width;
			rVec=new Vector3(newRect.x,0);
		} else {
			mMatrix[1,1]=newRect.height;
			rVec=new Vector3(0,newRect.y);
		}
		
		foreach (cameraScreenAspect css in FindObjectsOfType(typeof(cameraScreenAspect))) {
			css.SetAspectRatio(newRect);
		}
		
		foreach (buttonScreenAspect bsa in FindObjectsOfType(typeof(buttonScreenAspect))) {
			// Starts from each button's stored original values rather than its current transform,
			// so repeated calls do not compound the scaling.
			AdjustPosition(bsa.transform,bsa.originalPosition);
			AdjustScale(bsa.transform,bsa.originalScale);
		}
	}
	
	public static void AdjustPosition(Transform t, Vector3 pos) {
		t.localPosition=rVec+mMatrix.MultiplyPoint3x4(pos);
	}
	
	public static void AdjustScale(Transform t, Vector3 scale) {
		// The scale vector goes through the matrix like a point, so only the squeezed axis changes
		// and rVec is left out.
		t.localScale=mMatrix.MultiplyPoint3x4(scale);
	}
	
	//scene loading...
	public void LogoScene() {
		Screen.showCursor=false;
		// Level 1 with a white fade; the cursor stays hidden through the logo.
		LevelLoadFade.FadeAndLoadLevel(1,Color.white,logoFadeInTime,logoFadeOutTime,null);
	}
	
	public void QuitGame() {
		// Routes a menu quit through the same delayed sequence as a window close.
		OnApplicationQuit();
	}
		
	public void OnApplicationQuit() {
		
		//make sure no dialogs are running, because they can trigger the level
		//load in the OnEnable() callback, which prevents the program from quitting...
		//this is only happening in Windows at the moment, and on the return key upon quiting
		//when there is a new version dialog box in place when WTD Full launches
		if (menuControllerScript.mc) menuControllerScript.mc.CancelDialog();
		
		// Only the first call starts the sequence, and quitting is cancelled until DelayedQuit
		// sets allowQuitting and calls Application.Quit itself.
		if (!quitInProgress) StartCoroutine(DelayedQuit());
		if (!allowQuitting) Application.CancelQuit();
	}
	
	public IEnumerator DelayedQuit() {
		
		float displayTime=0;
		quitInProgress=true;

		//fade the music...
		if (!IsTrackPlaying(muteTrack)) StartCoroutine(SelectTrack(muteTrack));
		
		//now fade the volume with the music...
		if (!demo) {
			Screen.showCursor=false;
			// The full version shows level 4 and waits for its fade in and out; the demo loads the
			// splash scene and waits only for its fade in.
			LevelLoadFade.FadeAndLoadLevel(4,Color.black,splashFadeInTime,splashFadeOutTime,null);
			displayTime=splashFadeInTime+splashFadeOutTime;
		} else {
			LoadSplashScene(false);
			displayTime=splashFadeInTime;
		}
		
		float timer=0;
		// Timed with realTimeDelta, so a paused game still finishes; fast mode shortens the wait.
		while (timer<displayTime) {
			yield return null;
			timer+=realTimeDelta;
		}
	
		if (demo) {
			//the splash scene fades out by itself...
			gamePaused=false;
			AdjustTimeScale(1.0f);
			timer=0;
			while (timer<splashSceneController.displayTime+1 && !allowQuitting) {
				yield return null;
				timer+=Time.deltaTime;
				//check for a keypress to go to the web page...
				if (Input.anyKeyDown && !Input.GetKey("right shift") && !Input.GetKey("left shift")
					&& !Input.GetKey("right ctrl") && !Input.GetKey("left ctrl")
					&& !Input.GetKey("right alt") && !Input.GetKey("left alt")
					&& !Input.GetKey("right cmd") && !Input.GetKey("left cmd")) {
					// Lets the player keep running after the browser takes focus.
					Application.runInBackground=true;
					allowQuitting=true;
					OpenPurchaseURL();
				}
			}
		}

		// Set before Quit so OnApplicationQuit no longer cancels it.
		allowQuitting=true;
		if (Application.isEditor) Debug.Log("Quitting for real now");
		Application.Quit();
	}

	public void LoadSplashScene(bool intro) {
		// The intro flag is handed over through a static before the splash level loads.
		splashSceneController.loadScene=intro;
		Screen.showCursor=false;
		LevelLoadFade.FadeAndLoadLevel(3,Color.black,splashFadeInTime,splashFadeOutTime,null);
	}

	public void NewGame() {
		Screen.showCursor=false;
		// Level 2 with the longest fades, showing loadingObject during the load.
		LevelLoadFade.FadeAndLoadLevel(2,Color.black,levelFadeInTime,levelFadeOutTime,loadingObject);
	}
	
	public void OnLevelWasLoaded(int level) {
		// Level 0 is skipped; every other scene gets its cameras and buttons re-fitted.
		if (level!=0) SetAspectRatio();
	}
	
	public IEnumerator FadeVolume(bool state, AudioListener listener) {
		
		//set up the timer to be the only thread that controls the fade...
		fadeVolumeIndex+=1;
		int callIndex=fadeVolumeIndex;
		
		if (state) {
			// Fading in raises volumeTimer toward volumeFadeTime and fading out lowers it to 0; a
			// superseded call exits without snapping the timer to the end value.
			while (volumeTimer<volumeFadeTime && callIndex==fadeVolumeIndex) {
				volumeTimer+=realTimeDelta;
				SetVolumeModifier();	
				AdjustVolume(audioVolume,listener);
				AdjustMusicVolume(musicVolume,musicFadeFactor);
				yield return null;
			}
			if (callIndex==fadeVolumeIndex) volumeTimer=volumeFadeTime;
		} else {
			while (volumeTimer>0 && callIndex==fadeVolumeIndex) {
				volumeTimer-=realTimeDelta;
				SetVolumeModifier();
				AdjustVolume(audioVolume,listener);
				AdjustMusicVolume(musicVolume,musicFadeFactor);
				yield return null;
			}
			if (callIndex==fadeVolumeIndex) volumeTimer=0;
		}
	}
	
	public void SetVolumeModifier() {
		// InverseLerp clamps, so t stays between 0 and 1; its eased value picks a point between
		// full volume (1) and pausedVolume.
		float t=Mathf.InverseLerp(0,volumeFadeTime,volumeTimer);
		volumeModifier=Mathf.Lerp(1,pausedVolume,RenteRa.EasyEase(t));
	}
	
	public void AdjustVolume(float level, AudioListener listener) {
		audioVolume=Mathf.Clamp01(level);
		AudioListener.volume=VolumeLevel(audioVolume*volumeModifier);
	}
	
	public void AdjustMusicVolume(float level, float fade) {
		musicVolume=Mathf.Clamp01(level);
		musicFadeFactor=Mathf.Clamp01(fade);
		// Example: musicVolume 0.5, fade 1, modifier 1 gives VolumeLevel(0.5) of about 0.240,
		// times 0.5 cap is about 0.12.
		musicSource.volume=maxMusicVolume*VolumeLevel(musicVolume*musicFadeFactor*volumeModifier);
	}

	public IEnumerator SelectTrack(int trackIndex) {
		// Read before currentMusicTrack changes, so only a switch away from the boss track fades
		// the new track in.
		bool fadeInTrack=IsTrackPlaying(bossTrack);
		currentMusicTrack=trackIndex;
		//error check for null clip...
		if (currentMusicTrack!=muteTrack && musicTracks[currentMusicTrack]==null) currentMusicTrack=muteTrack;
		
		fadeMusicIndex+=1;
		int callIndex=fadeMusicIndex;
		
		//fade the current source...
		float fadeLevel=musicFadeFactor;
		// At musicFadeRate 1 and factor 1 the old track reaches silence in about one second of
		// realTimeDelta.
		while (fadeLevel>0 && callIndex==fadeMusicIndex) {
			fadeLevel-=musicFadeRate*realTimeDelta;
			AdjustMusicVolume(musicVolume,fadeLevel);
			yield return null;
		}
		
		//select the next source based on the song...
		if (callIndex==fadeMusicIndex) {
			musicSource.Stop();
			if (currentMusicTrack!=muteTrack) {
				musicSource.clip=musicTracks[currentMusicTrack];
				if (fadeInTrack) {
					AdjustMusicVolume(musicVolume,0);
					musicSource.Play();
					while (fadeLevel<1 && callIndex==fadeMusicIndex) {
						// The fade in runs at half rate, taking about two seconds at rate 1.
						fadeLevel+=0.5f*musicFadeRate*realTimeDelta;
						AdjustMusicVolume(musicVolume,fadeLevel);
						yield return null;
					}
				} else {
					AdjustMusicVolume(musicVolume,1);
					musicSource.Play();
				}
			}
		}
	}
	
	public static bool IsTrackPlaying(int trackIndex) {
		// Compares indices only; it does not check whether the source is actually playing.
		return (currentMusicTrack==trackIndex);
	}
	
	public void OpenPurchaseURL() {
		string url=downloadURL;
		// Appends the encoded version plus a platform code: m for the Mac player, w for the
		// Windows player, u for anything else.
		url+="?ver="+stringHelper.MakeURLParameter(version);
		if (Application.platform==RuntimePlatform.OSXPlayer) {
			url+="&plat=m";
		} else if (Application.platform==RuntimePlatform.WindowsPlayer) {
			url+="&plat=w";
		} else {
			url+="&plat=u";
		}

		// During the quit sequence allowQuitting is already true, so the system browser call is
		// used directly.
		if (menuControllerScript.mc && !allowQuitting) {
			menuControllerScript.mc.OpenURLInBrowser(url);
		} else {
			Application.OpenURL(url);
		}
	}
	
	//converts a level from an evenly spaced normal distribution to one using the
	//logarithmic distribution of sound...
	public static float VolumeLevel(float t) {
		float x=0;
		// Exactly 0 stays silent; otherwise e.g. t=0.5 gives (3.162-1)/9, about 0.240, and t=1
		// gives 1.
		if (Mathf.Approximately(t,0)) {
			x=0;
		} else {
			x=(Mathf.Pow(10,t)-1)/9;
		}
		return Mathf.Clamp01(x);
	}
	
	//a simple method for quickly playing one-shot sounds when a prefab is not available...
	public static void PlayOneShotDestroy(AudioClip theClip, float theVol, GameObject theGameObject, int thePriority) {
		if (theClip && theGameObject) {
			AudioSource tempAudioSource=InitializeTempAudioSource(theGameObject,theClip,theVol,1.0f,thePriority);
			// Lifetime is stretched by fastTimeScale, e.g. a 1.5 s clip keeps its component for 3
			// s.
			float duration=fastTimeScale*theClip.length;
			Destroy(tempAudioSource,duration);
		}
	}
	
	public static void PlayOneShotDestroy(AudioClip theClip, float theVol, float thePitch, GameObject theGameObject, int thePriority) {
		if (theClip && theGameObject) {
			AudioSource tempAudioSource=InitializeTempAudioSource(theGameObject,theClip,theVol,thePitch,thePriority);
			float duration;
			// Zero pitch would divide by zero, so the unscaled length is used; pitch 2 halves the
			// example to 1.5 s.
			if (Mathf.Approximately(thePitch,0)) {
				duration=fastTimeScale*theClip.length;
			} else {
				duration=fastTimeScale*theClip.length/thePitch;
			}
			Destroy(tempAudioSource,duration);
		}
	}
	
	//simple temp audio source initializer...
	public static AudioSource InitializeTempAudioSource(GameObject go, AudioClip cl, float vol, float pit, int pri) {
		// Adds a new AudioSource on every call; linear rolloff fades the sound to silence at
		// maxAudioDistance.
		AudioSource tempAudioSource=(AudioSource)go.AddComponent(typeof(AudioSource));
		tempAudioSource.rolloffMode=AudioRolloffMode.Linear;
		tempAudioSource.minDistance=0;
		tempAudioSource.maxDistance=maxAudioDistance;
		tempAudioSource.priority=pri;
		tempAudioSource.pitch=pit;
		tempAudioSource.PlayOneShot(cl,vol);
		return tempAudioSource;	
	}
	
}
