/*
 * Turns this object every frame to face target, using its own transform cached in Start.
 */
using UnityEngine;

public class lookAtScript : MonoBehaviour {
	public Transform target;
	Transform thisTransform;
		
	public lookAtScript () {
	}
	
	public void Start () {
		thisTransform = transform;
	}
	
	public void Update () {
		thisTransform.LookAt(target);
	}
}
