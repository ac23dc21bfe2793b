/*
 * Exposes the static audio volume to a slider; setting a value applies it through the main audio
 * listener.
 */
using UnityEngine;

[System.Serializable]
public class menuSliderAudio : MonoBehaviour
{
	public virtual float GetParameterValue()
	{
		return gameControllerScript.audioVolume;
	}	
	
	public virtual void SetParameterValue(float val)
	{
		gameControllerScript.gc.AdjustVolume(val, sceneControllerScript.sc.mainAudioListener);
	}		
	
}
