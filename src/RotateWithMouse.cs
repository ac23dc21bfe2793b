/*
 * Spins a rigidbody with the mouse. A click that hits a collider turns the object toward the hit
 * point, keeping the cube's world rotation, and then starts Spin. Spin keeps the object facing the
 * cursor while Fire1 is held. When the button is released or the ray misses, Kick turns the last
 * mouse motion into impulse torque.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class RotateWithMouse : MonoBehaviour
{
	public float torqueForce;

	public float radFraction;

	public Transform cube;

	public RotateWithMouse()
	{
		torqueForce = 1f;
		radFraction = 0.8f;
	}
	
	public virtual void OnMouseDown()
	{
		RaycastHit hit = default(RaycastHit);
		Quaternion cubeRotation = cube.transform.rotation;
		// Clicking stops any existing spin so that the aim starts from rest.
		rigidbody.angularVelocity = Vector3.zero;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{
			transform.LookAt(hit.point);
			// The cube's world rotation is saved before LookAt and restored after it, so only this
			// transform turns.
			cube.transform.rotation = cubeRotation;
			StartCoroutine_Auto(Spin());
		}
	}
	
	public virtual IEnumerator Spin()
	{
		RaycastHit hit = default(RaycastHit);
		while (Input.GetButton("Fire1"))
		{
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
			{
				Vector3 vec = hit.point - transform.position;
				vec.z = 0;
				transform.LookAt(hit.point);
			}
			else
			{
				// If the cursor leaves every collider, the spin ends early with a kick.
				Kick();
				yield break;
			}
			yield return null;
		}
		Kick();
	}
	
	public virtual void Kick()
	{
		float mouseX = default(float);
		float mouseY = default(float);
		mouseX = Input.GetAxis("Mouse X");
		mouseY = Input.GetAxis("Mouse Y");
		// Horizontal mouse motion spins the object around the world up axis, in the opposite sign.
		// Vertical motion spins it around the world right axis. Both are scaled by torqueForce as
		// impulses.
		rigidbody.AddTorque(-mouseX * Vector3.up * torqueForce, ForceMode.Impulse);
		rigidbody.AddTorque(mouseY * Vector3.right * torqueForce, ForceMode.Impulse);
	}
	
	public virtual void Main()
	{
	}
}
