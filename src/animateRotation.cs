/*
 * Sets a transform's yaw from a shared scene rotation value scaled by relRotSpeed, once in Awake
 * and again every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class animateRotation : MonoBehaviour
{
	public Transform toRotate;

	public float relRotSpeed;

	public animateRotation()
	{
		this.relRotSpeed = 1f;
	}

	public virtual void Awake()
	{
		this.UpdateRotation();
	}

	public virtual void Update()
	{
		this.UpdateRotation();
	}

	public virtual void UpdateRotation()
	{
		// The rotation is absolute, not incremental: with relRotSpeed 2 and a parameter of 45, the
		// yaw is 90 degrees.
		this.toRotate.rotation = Quaternion.Euler(0f, this.relRotSpeed * sceneControllerScript.rotationParameter, 0f);
	}

	public virtual void Main()
	{
	}
}
