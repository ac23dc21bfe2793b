/*
 * Shakes the camera by inserting a temporary "shaker" Transform between the camera and its parent,
 * then moving that shaker along a damped random walk each frame. Awake caches the camera and its
 * original parent and stores the instance in cs, so ShakeCamera can be started as a coroutine from
 * elsewhere. When the time runs out, the shaker's child is moved back to the shaker's parent and
 * the shaker is destroyed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraShake : MonoBehaviour
{
	Transform cameraTransform;
	Transform cameraHolder;

	public float relSpringStrength = 1.0f;
	public float minHeight;
	
	public static CameraShake cs;
	 
	public virtual void Awake () 
	{
		cs = this;
		cameraTransform = transform;
		cameraHolder = cameraTransform.parent;
	}
	 	 
	public virtual IEnumerator ShakeCamera (Vector3 xOrigin, float shakeTime, float diffusionVelocity)
	{	
		float timer;
		Vector3 randomWalk;
		float relStrength;
		
		GameObject shakerObject = new GameObject("shaker");
		Transform shakerTransform = shakerObject.transform;
		shakerTransform.parent = cameraTransform.parent;
		shakerTransform.localPosition = Vector3.zero;
		shakerTransform.localRotation = Quaternion.identity;
		shakerTransform.localScale = Vector3.one;

		cameraTransform.parent = shakerTransform;
		cameraTransform.localRotation = Quaternion.identity;
		cameraTransform.localScale = Vector3.one;

		randomWalk = Vector3.zero;
	
		timer = 0;
		while (timer < shakeTime)
		{
			timer += Time.deltaTime;
			
			// Strength falls off with the squared distance from the original parent to xOrigin
			// beyond one unit: at 3 units distanceSqr is 9, so relStrength is 1/9.
			float distanceSqr = (cameraHolder.position - xOrigin).sqrMagnitude;
			if (distanceSqr > 1.0f)
				relStrength = 1.0f/distanceSqr;
			else
				relStrength = 1.0f;
			
			float t = Mathf.InverseLerp(0, shakeTime, timer);

			Vector3 randomStep = Random.onUnitSphere;
			// The spring term pushes against the direction of the shaker's current offset with
			// fixed size relSpringStrength, however far out the shaker is.
			randomWalk +=  Time.deltaTime*(randomStep - relSpringStrength*shakerTransform.localPosition.normalized);
			
			shakerTransform.localPosition = relStrength*diffusionVelocity*RenteRa.Envelope(t)*randomWalk;
					
			Vector3 shakerPosition = shakerTransform.position;
			shakerPosition.y = Mathf.Max(shakerTransform.position.y, minHeight);
			shakerTransform.position = shakerPosition;
			
			yield return null;
		}
	
		shakerObject.active = false;
		Transform firstChild = (Transform)shakerObject.GetComponentInChildren(typeof(Transform));
		if (firstChild)
		{
			firstChild.parent = shakerTransform.parent;
			firstChild.localRotation = Quaternion.identity;
			firstChild.localScale = Vector3.one;
		}
		shakerTransform.DetachChildren();

		Destroy(shakerObject);
	}
}
