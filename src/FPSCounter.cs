/*
 * Each frame, writes the smoothed frame rate (one over Time.smoothDeltaTime) and the fixed
 * timestep into the two assigned GUIText labels.
 */
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class FPSCounter : MonoBehaviour {
	public GUIText frameInd;
	public GUIText fixedDeltaInd;
	
	public FPSCounter() {
	}

	public virtual void Update() {
		float frameRate = 1/Time.smoothDeltaTime;
		frameInd.text = ("frame rate = " + frameRate.ToString("#,##0.0"));
		fixedDeltaInd.text = ("fixed delta = " + Time.fixedDeltaTime.ToString("#,##0.000"));
	}
}
