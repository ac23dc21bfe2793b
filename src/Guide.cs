/*
 * Loops a pulsing hint graphic: after initDelay it repeatedly animates the texture in, holds it
 * for displayTime, animates it out and waits hideTime. OnEnable resets the graphic and increments
 * runIndex, so a loop started by an earlier enable stops at its next check. UpdateGraphics turns a
 * 0..1 progress value into colour, alpha and scale.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Guide : MonoBehaviour {

	public Vector3 minInScale = Vector3.zero;
	public Vector3 minOutScale = Vector3.zero;
	public Vector3 maxScale = Vector3.one;
	
	public float initDelay;
	
	public GUITexture graphicsTex;
	public Transform thisTransform;
	
	/// <summary>
	/// Static, so these durations are shared by every Guide.
	/// </summary>
	public static float displayTime = 1;
	public static float hideTime = 0.3f;
	
	private int runIndex;

	
	public void OnEnable () {
		UpdateGraphics(0, Vector3.zero);
		runIndex += 1;
		StartCoroutine_Auto(Animator(runIndex));
	}
	
	public IEnumerator Animator (int callIndex) {
		float timer;
		
		// WaitForSeconds counts scaled time, while the later waits add up
		// gameControllerScript.realTimeDelta.
		yield return new WaitForSeconds(initDelay);
		
		while (callIndex == runIndex) {
			yield return StartCoroutine_Auto(AnimateIn(callIndex));
			
			timer = 0;
			while (timer < displayTime && callIndex == runIndex) {
				timer += gameControllerScript.realTimeDelta;
				yield return null;
			}
			
			yield return StartCoroutine_Auto(AnimateOut(callIndex));
			
			timer = 0;
			while (timer < hideTime && callIndex == runIndex) {
				timer += gameControllerScript.realTimeDelta;
				yield return null;
			}
		}
	}
	
	public IEnumerator AnimateIn (int callIndex) {
		float t;
		
		var buttonTimer = 0.0f;
		
		while (buttonTimer < sceneControllerScript.buttonShowTime && callIndex == runIndex) {
			buttonTimer += gameControllerScript.realTimeDelta;
			// InverseLerp clamps to 0..1, so t ends at the eased value of 1 even when the timer
			// overshoots.
			t = RenteRa.EasyEase(Mathf.InverseLerp(0, sceneControllerScript.buttonShowTime, buttonTimer));
			UpdateGraphics(t, minInScale);
			yield return null;
		}
	}
	
	public IEnumerator AnimateOut (int callIndex) {
		float t;
		
		// Counts down from the hide time, so the InverseLerp input runs from 1 to 0.
		var buttonTimer = sceneControllerScript.buttonHideTime;
		
		while (buttonTimer > 0 && callIndex == runIndex) {
			buttonTimer -= gameControllerScript.realTimeDelta;
			t = RenteRa.EasyEase(Mathf.InverseLerp(0, sceneControllerScript.buttonHideTime, buttonTimer));
			UpdateGraphics(t, minOutScale);
			yield return null;
		}
	}
	
	public void UpdateGraphics (float t, Vector3 scale) {
		graphicsTex.color = Color.Lerp(Color.black, Color.gray, t);
		Color graphicsColor = graphicsTex.color;
		// Alpha is half of EaseIn(t), overriding the alpha of the lerped colour.
		graphicsColor.a = 0.5f*RenteRa.EaseIn(t);
		graphicsTex.color = graphicsColor;
		// Scale is the given minimum at t = 0 and maxScale at t = 1.
		thisTransform.localScale = Vector3.Lerp(scale, maxScale, t);
	}
}
