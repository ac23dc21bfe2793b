/*
 * Walks the object along a graph of Autowaypoint nodes. Start sets the turn speed and launches
 * Wander, which first picks a starting waypoint with a free path from the current position. After
 * each fixed update it turns toward the target, sets forward speed from the facing angle and
 * translates. Within pickNextWaypointDistance of the target, it switches to the connected waypoint
 * that lies most directly ahead.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class waypointWalk : MonoBehaviour {
	

	public float moveSpeed = 5;
	public float relRotationSpeed = 1;
	public float pickNextWaypointDistance = 1.5f;
	public float gravity = 9.81f;
	
	public LayerMask mask;

	private Vector3 moveVelocity;
	

	

	
	private float moveRotationSpeed;
	
	public void Start () {
		// With the defaults, 5 * 1 = 5, used as the Slerp weight per second in Rotate.
		moveRotationSpeed = moveSpeed * relRotationSpeed;
		StartCoroutine("Wander");
	}
	
	public IEnumerator Wander () {

		Vector3 waypointPosition;
		Autowaypoint curWayPoint = null;
		float speedFactor;
		curWayPoint = PickWaypointFromScratch (transform.position);
		waypointPosition = curWayPoint.transform.position;

		for(;;){
			//pick next waypoint if we're close to current one
			if ((curWayPoint.transform.position - transform.position).sqrMagnitude < pickNextWaypointDistance*pickNextWaypointDistance) {
				curWayPoint = PickNextWaypoint (curWayPoint);
				waypointPosition = curWayPoint.transform.position;
			}
			

			//update position
			Rotate(waypointPosition,-1,moveRotationSpeed);
			// The factor is (90 - angle)/180, so facing the waypoint (0 degrees) gives full speed 0.5, 90
			// degrees gives zero, and anything beyond 90 gives a negative factor that backs the
			// walker up.
			speedFactor = RenteRa.oneOverOneEighty*(90-Angle(waypointPosition,-1));

			
			// Translate works in local space by default, so this moves along the walker's own
			// forward.
			moveVelocity = speedFactor*moveSpeed*Vector3.forward;
			

			transform.Translate(moveVelocity*Time.deltaTime);
			yield return  new WaitForFixedUpdate();
			
			
		}
	}
	
	
	/// <summary>
	/// Unsigned horizontal angle, 0 to 180 degrees, between facing and the dir-scaled offset.
	/// </summary>
	public float Angle (Vector3 position, float dir) {
		Vector3 fwd;
		Vector3 diff;
		
		
		
		fwd = transform.TransformDirection(Vector3.forward);
		diff = dir * (transform.position - position);

		
		fwd.y = 0;
		diff.y = 0;
		
		
		return Vector3.Angle(diff,fwd);
		
	}
	
	
	
		
	public void Rotate (Vector3 position, float dir, float rotationSpeed) {
		Vector3 diff = dir * (transform.position - position);
		diff.y = 0;
		
		// Skips turning when the target is almost straight above or below, because LookRotation of
		// a near-zero vector has no defined direction.
		if (diff.sqrMagnitude < 0.001f) {
			return;
		}
		
		
		// For example, a speed of 5 with a 0.02 s step gives a weight of 0.1, covering a tenth of
		// the remaining turn.
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(diff),  rotationSpeed * Time.deltaTime);

		//lock rotation to y axis to avoid messing up with feet collider
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
	} //end Rotate

	/// <summary>
	/// Picks the neighbour whose direction has the largest dot product with forward, meaning the
	/// smallest turn; if there are no other neighbours, it returns the current waypoint.
	/// </summary>
	public Autowaypoint PickNextWaypoint (Autowaypoint currentWaypoint) { 
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		
		Autowaypoint found = currentWaypoint;
		// Below the lowest possible dot product of -1, so the first eligible neighbour is always
		// taken.
		float bestDot = -10.0f;
		

		foreach (Autowaypoint aWaypoint in currentWaypoint.connected) {

			
			Vector3 direction = Vector3.Normalize(aWaypoint.transform.position - transform.position);
			
			
			float aDot = Vector3.Dot(direction, fwd);
			if (aDot > bestDot && aWaypoint != currentWaypoint) {
				bestDot = aDot;
				found = aWaypoint;
			}
		}

		return found;
	} //end PickNextWaypoint

	public Autowaypoint PickWaypointFromScratch(Vector3 pos) {
		// Untyped UnityScript arrays, so the reads below need casts.
		var dotVs = new Array();
		var wpVs = new Array();
		float dot;
		Autowaypoint tempWp = null;
		Vector3 direction;
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		
		foreach (Autowaypoint aWaypoint in Autowaypoint.waypoints) {
			
			
			direction = Vector3.Normalize(aWaypoint.transform.position - pos);
			dot = Vector3.Dot(direction, fwd);
			dotVs.Add(dot);
			wpVs.Add(aWaypoint);
			
			
		}
		
		// Exchange sort, descending by dot product, with the two arrays kept in step; for example,
		// [0.2, 0.9, -0.5] becomes [0.9, 0.2, -0.5].
		for(var i=0; i<dotVs.length-1; i++) {
			for(var j=i+1; j<dotVs.length; j++) {
				if((float) dotVs[j] > (float) dotVs[i]) {
					dot = (float) dotVs[i];
					dotVs[i] = dotVs[j];
					dotVs[j] = dot;
					
					tempWp = (Autowaypoint) wpVs[i];
					wpVs[i] = wpVs[j];
					wpVs[j] = tempWp;
				}
			}
		}
		
		//find first ray not colliding with a wall
		foreach (Autowaypoint aWaypoint in wpVs) {
			// Capsule from pos to the waypoint, with radius localScale.x, tested against the mask
			// layers; the first clear path in forward order wins.
			if (!Physics.CheckCapsule(pos, aWaypoint.transform.position, transform.localScale.x, mask.value))
				return aWaypoint;
		}
		
		// Used when every path is blocked or there are no waypoints.
		return Autowaypoint.FindClosest(pos);
	}
}
