/*
 * Records the object's local scale and position once in Awake, then reapplies them on every enable
 * through gameControllerScript's adjusters.
 */
using UnityEngine;

[System.Serializable]
public class buttonScreenAspect : MonoBehaviour {

	[HideInInspector] public Vector3 originalScale;
	[HideInInspector] public Vector3 originalPosition;
	
	public void Awake () {
		originalScale = transform.localScale;
		originalPosition = transform.localPosition;
	}
	
	public void OnEnable () {
		gameControllerScript.AdjustPosition(transform, originalPosition);
		gameControllerScript.AdjustScale(transform, originalScale);
	}
}
