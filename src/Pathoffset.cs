/*
 * In Awake, moves this object's box collider center by Pathwalk.colliderOffset, passed with the
 * world scale through RenteRa.DivideVectors. The offset is added while the object's up axis points
 * above the horizontal and subtracted otherwise, including at exactly 90 degrees.
 */
using UnityEngine;

public class Pathoffset : MonoBehaviour {
	
	public void Awake () {
		BoxCollider thisBoxCollider = null;
		thisBoxCollider = (BoxCollider)GetComponent (typeof(BoxCollider)); 
		if (thisBoxCollider){
			if (Vector3.Dot (transform.TransformDirection (Vector3.up), Vector3.up) > 0){
				thisBoxCollider.center += RenteRa.DivideVectors(Pathwalk.colliderOffset, transform.lossyScale);  
			}
			else{
				thisBoxCollider.center -= RenteRa.DivideVectors(Pathwalk.colliderOffset, transform.lossyScale);  
			}
		}			
	}
}
