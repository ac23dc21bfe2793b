/*
 * Plays an alarm each time the object is enabled. The audio starts at alarmVolume and is moved to
 * the maze start marker when maze info exists. The lights then fade in while the object spins, and
 * it keeps spinning while startWave holds. Finally the lights and audio fade out and the object
 * deactivates itself, so the next enable runs the whole sequence again. Leaving play cuts the
 * fade-in and spin phases short, but the fade-out still runs.
 */
using UnityEngine;
using System.Collections;

public class alarmScript : MonoBehaviour {
	public float fadeTime;
	public float durationTime;
	public float spinSpeed;
	public Light[] lightList;
	
	public AudioSource alarmAudio;
	public float alarmVolume;
	public float lightIntensity;
		
	public alarmScript () {
		fadeTime = 1.0f;
		durationTime = 1.0f;
		spinSpeed = 1.0f;  
		alarmVolume = 1.0f;
		lightIntensity = 1.0f;
	}
		
	public void OnEnable () {
		SetLightIntensity (0.0f);
		if (sceneControllerScript.mazeInfo){
			alarmAudio.transform.position = sceneControllerScript.mazeInfo.startMarkerTransform.position;
		}
		alarmAudio.volume = alarmVolume;
		alarmAudio.Play(); 
		
		StartCoroutine_Auto (AlarmRoutine());
	}
	
	public IEnumerator AlarmRoutine () {
		float timer;
		float t = 0.0f;
		float easyT;
		Transform thisTransform = null;

		thisTransform = transform;
				
		timer = 0;
		while ((timer < fadeTime) && sceneControllerScript.playing){
			timer += Time.deltaTime;
			t = Mathf.InverseLerp (0.0f, fadeTime, timer);
			easyT = RenteRa.EaseOut (t);
			SetLightIntensity (easyT * lightIntensity);
			thisTransform.Rotate (easyT * spinSpeed * Time.deltaTime * Vector3.up);
			yield return null;
		}
		//set t to 1 to normalize 
		if (sceneControllerScript.playing){
			t = 1.0f;
			SetLightIntensity(lightIntensity);			
		}
		//since this routine started early we need to pick up where we left off,
		//and end at the proper place
		while(sceneControllerScript.startWave && sceneControllerScript.playing){
			thisTransform.Rotate (spinSpeed * Time.deltaTime * Vector3.up);
			yield return null;
		}
		if (sceneControllerScript.playing){
			thisTransform.Rotate (spinSpeed * Time.deltaTime * Vector3.up);
			yield return null;
		}
		
		// tOffset keeps the lights from jumping if the fade-in was cut short. For example,
		// stopping at t = 0.4 gives tOffset = 0.6, so the light curve starts at 0.4 and reaches 0
		// after 40% of fadeTime. The audio instead fades over the full fadeTime, using t before
		// the shift.
		float tOffset = 1.0f - t;
		timer = 0;
		while (timer < fadeTime){
			timer += Time.deltaTime;
			// The bounds are reversed, so t runs from 1 down to 0 as the timer grows.
			t = Mathf.InverseLerp (fadeTime, 0.0f, timer);
			alarmAudio.volume = RenteRa.EasyEase(t) * alarmVolume;
			t -= tOffset;
            t = Mathf.Clamp(t, 0.0f, 1.0f);
			easyT = RenteRa.EasyEase(t);
			SetLightIntensity (easyT * lightIntensity);
			thisTransform.Rotate (easyT * spinSpeed * Time.deltaTime * Vector3.up);
			yield return null;
		}	
		alarmAudio.Stop();
		gameObject.SetActiveRecursively(false);	
	}
	
	public void SetLightIntensity (float inten) {
		foreach (Light light in lightList){
			light.intensity = inten;
		}
	}
	
}
