/*
 * Exposes the static music volume to a slider; setting a value passes it along with the shared
 * music fade factor.
 */
using UnityEngine;
       
[System.Serializable]
public class menuSliderMusic : MonoBehaviour
{
	public virtual float GetParameterValue()
	{
		return gameControllerScript.musicVolume;
	}	
	
	public virtual void SetParameterValue(float val)
	{
		gameControllerScript.gc.AdjustMusicVolume(val, gameControllerScript.musicFadeFactor);
	  		
	}
    
    
}
