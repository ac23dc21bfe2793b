/*
 * Base component for towers, holding shared settings (attack number, HUD index, upgrade target,
 * first-person transform, lights, grid cell). It also provides two static helpers, one for leading
 * a moving target and one for placing hit effects. Its virtual hooks are mostly empty and are
 * overridden by subclasses.
 */
using UnityEngine;
using System.Collections;

// GENERIC 
[System.Serializable]
public class towerInfo : MonoBehaviour
{
	public int attackNumber;

	public int hudIndex;
	public bool canUpgrade;
	public GameObject upgradeTower;
	public GameObject displayBox;

	public GameObject[] ustBoxes;
	
	//For first person views
	public Transform fpsTransform;

	//Light
	public Light[] lights;

	[HideInInspector]
	public int gridIndex;
	
	static public void AimUsingPrediction(Transform toAim, Pathwalk theTarget, float delay)
	{

		var towerToTarget = theTarget.thisTransform.position - toAim.position;
		
		var magSq = towerToTarget.sqrMagnitude;
		
		if (!(magSq <= float.Epsilon)) //Check !(magSq <= float.Epsilon) in case magSq is "Nan"
		{
			var targetVelocity = theTarget.WorldVelocity();
		
			var crossProduct = Vector3.Cross(towerToTarget, targetVelocity);

			// The target's angular speed seen from the tower is |r x v| / |r|^2 rad/s; multiplied
			// by delay and converted to degrees. At 10 units, moving 2 units/s sideways with delay
			// 1: 20 / 100 = 0.2 rad, about 11.5 degrees.
			var angleToAdjust = delay * Mathf.Rad2Deg * crossProduct.magnitude / magSq;

			// Rotates about the cross-product axis, which swings the aim direction toward where
			// the target is heading.
			var predictionVelocity = Quaternion.AngleAxis(angleToAdjust, crossProduct) * towerToTarget;

			toAim.LookAt(toAim.position + predictionVelocity);
		}
		else
		{
			// The target is at the aiming point, so no lead direction exists.
			toAim.LookAt(theTarget.thisTransform);
		}
	}
	
	static public float effectSkinWidth = 0.1f;
	
	static public void PerfectSparks(GameObject sparkObj, RaycastHit hitInfo)
	{
		// Lifts the effect effectSkinWidth along the surface normal so it sits just above the hit
		// surface.
		var loc = hitInfo.point + effectSkinWidth * hitInfo.normal;
		
		// Turns the effect's local up to match the surface normal.
		var rot = Quaternion.FromToRotation( Vector3.up, hitInfo.normal );
		
		Instantiate( sparkObj, loc, rot );
	}

	public virtual void UpdateTargets()
	{
		Debug.Log("towerInfo: UpdateTargets");
	}

	public virtual void SetShader(bool fadeOut)
	{
	}

	public virtual void SetTransparency(float t, float tFPS, bool theFPSTower)
	{
	}
	
	public virtual void EnterFirstPersonView()
	{
	}

	public virtual void ReEnteringFPV()
	{
	}
	
	public virtual void MouseLook(bool state)
	{
	}
	
	public virtual IEnumerator SellTower(bool upgrade)
	{
		yield break;
	}
}
