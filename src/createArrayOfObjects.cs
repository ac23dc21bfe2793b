/*
 * In Start, spawns a numberX by numberY by numberZ grid of cube copies around this object. Each
 * copy gets a small random jitter, a random rotation and a random angular velocity.
 */
using UnityEngine;

public class createArrayOfObjects : MonoBehaviour {
	public GameObject cube;
	public float spacing;
	public int numberX;
	public int numberY;
	public int numberZ;
	public float relRandomSpacing;
	public float angularVelRange;
	
	public createArrayOfObjects () {
		spacing = 1.0f;
		numberX = 4;
		numberY = 4;
		numberZ = 4;
		
		relRandomSpacing = 0.1f;
		
		angularVelRange = 1.0f;
	}
	
	public void Start () {
		Vector3 spawnPosition = Vector3.zero;
		
		Transform myTransform = transform;
		
		for (int x = 0; x < numberX; x++){
			for (int z = 0; z < numberZ; z++){
				for (int y = 0; y < numberY; y++){
					// The centering uses integer division. With 4 per axis, (4 - 1) / 2 is 1, so
					// the indices run from -1 to 2 and the grid sits slightly off center. Odd
					// counts come out centered.
					spawnPosition = spacing * new Vector3 (x - ((numberX - 1) / 2), y - ((numberY - 1) / 2), z - ((numberZ - 1) / 2));
					
					spawnPosition += relRandomSpacing * Random.insideUnitSphere;
					
					// The grid follows this object's rotation but not its scale.
					spawnPosition = myTransform.TransformDirection (spawnPosition);
					spawnPosition += myTransform.position;
					
					GameObject go = (GameObject)Instantiate (cube, spawnPosition, Random.rotation);
					
					// The prefab needs a Rigidbody, because the result is used without a null
					// check.
					var thisRigidbody = (Rigidbody)go.GetComponent (typeof(Rigidbody));
					thisRigidbody.angularVelocity = angularVelRange * Random.insideUnitSphere;
				}
			}	
		}
	}
	
}
