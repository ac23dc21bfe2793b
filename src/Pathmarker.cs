/*
 * Marks one point of a path and links it to the next marker. When the marker is selected in the
 * editor, it draws a line to that marker at ground height: red if a physics linecast between them
 * hits something, green if not.
 */
using UnityEngine;

public class Pathmarker : MonoBehaviour {
	[HideInInspector]
	public int orderNumber;
	[HideInInspector]
	public Transform thisTransform;
	[HideInInspector]
	public bool endOfPath;
	[HideInInspector]
	public Pathmarker nextMarker;

	public void Awake () {
		thisTransform = transform;
	}

	public void OnDrawGizmosSelected () {
		Vector3 p1 = Vector3.zero; 
		Vector3 p2 = Vector3.zero; 

		if (nextMarker) {
			p1 = transform.position;
			// Both ends are flattened to y = 0, so a difference in height between markers never
			// affects the check or the line.
			p1.y = 0;
			
			p2 = nextMarker.transform.position;
			p2.y = 0;
			
			if (Physics.Linecast (p1, p2)) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine (p1, p2);		
			}
			else {
				Gizmos.color = Color.green;			
				Gizmos.DrawLine (p1, p2);		
			}		
		}
	}

	
}
