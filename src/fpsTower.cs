/*
 * Aims a tower's first-person camera transform, found through the towerInfo component, as
 * first-person view starts and ends; Awake must run first to cache it and its parent.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class fpsTower : MonoBehaviour
{
	//script for targeting. turns to enemies when in first person view
	public bool turning;
	
	private Transform fpsTransform;
	private Transform fpsTransformParent;

	public virtual void Awake()
	{
		// Looked up by property name at run time, so towerInfo must expose an fpsTransform that
		// coerces to Transform.
		fpsTransform = ((Transform) RuntimeServices.Coerce(UnityRuntimeServices.GetProperty(GetComponent(typeof(towerInfo)), "fpsTransform"), typeof(Transform)));
		fpsTransformParent = fpsTransform.parent;
	}

	public virtual void EnterFirstPersonView()
	{
		if (turning)
		{
			// Undoes the reparenting done by ExitFirstPersonView and restores the original local
			// pose.
			fpsTransform.parent = fpsTransformParent;
			fpsTransform.localPosition = Vector3.zero;
			fpsTransform.localRotation = Quaternion.identity;
		}
		else if (enemyListScript.lastEnemy) fpsTransform.LookAt(enemyListScript.lastEnemy.thisTransform);
		else fpsTransform.LookAt(sceneControllerScript.mazeInfo.startMarkerTransform);
	}

	public virtual void ExitFirstPersonView()
	{
		if (turning) fpsTransform.parent = transform;
	}

	public virtual void Main()
	{
	}
}
