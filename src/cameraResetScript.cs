/*
 * Clicking this object turns cameraPivot back to the local rotation it had in Start. A hidden
 * pivot placed under the same parent stores that rotation. The static running flag blocks a new
 * reset until the current one finishes.
 */
using UnityEngine;
using System.Collections;

public class cameraResetScript : MonoBehaviour {
	public Transform cameraPivot;
	public float inverseSpeed;
	public static bool running;
	Transform ghostPivot;
	
	public cameraResetScript () {
		inverseSpeed = 0.01f;
	}
	
	public void Start () {
		running = false;
		GameObject resetPivotGameObject = new GameObject();
		ghostPivot = resetPivotGameObject.transform;
		ghostPivot.parent = cameraPivot.parent;
		ghostPivot.localPosition = cameraPivot.localPosition;
		ghostPivot.localRotation = cameraPivot.localRotation;
	}
	
	public void OnMouseDown () {
		if (!running){
			running = true;
			StartCoroutine_Auto (ResetPivot ());
		}
	}

	public IEnumerator ResetPivot(){
		float t;
		float timer;
		Vector3 forwardDirection = cameraPivot.TransformDirection(Vector3.forward);
		Vector3 targetDirection = ghostPivot.TransformDirection(Vector3.forward);
		float rotationTime = 0.0f;
		float previousTime = 0.0f;

		// The duration grows with the angle to undo; for example, 90 degrees times 0.01 gives 0.9
		// seconds.
		rotationTime = inverseSpeed * Vector3.Angle(targetDirection, forwardDirection);
		
		timer = 0;
		// Real time is measured between frames, so the reset still runs when Time.timeScale is
		// changed or zero.
		previousTime = Time.realtimeSinceStartup;
		while (timer < rotationTime){
			t = Mathf.InverseLerp (0.0f, rotationTime, timer);
			// Slerp starts from the current rotation each frame, so the motion compounds and eases
			// in toward the target.
			cameraPivot.localRotation = Quaternion.Slerp(cameraPivot.localRotation, ghostPivot.localRotation, t);
			yield return null;
			timer += Time.realtimeSinceStartup - previousTime;
			previousTime = Time.realtimeSinceStartup;
		}
			
		cameraPivot.localRotation = ghostPivot.localRotation;
		
		running = false;
	}
	
}
