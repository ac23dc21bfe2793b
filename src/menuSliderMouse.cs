/*
 * Exposes the static look sensitivity to a slider by reading and writing the shared value
 * directly.
 */
using UnityEngine;

[System.Serializable]
public class menuSliderMouse : MonoBehaviour
{
	
	public virtual float GetParameterValue()
	{
		return accelLookScript.sensitivity;
	}
	
	public virtual void SetParameterValue(float v)
	{
		accelLookScript.sensitivity = v;
	}
}
