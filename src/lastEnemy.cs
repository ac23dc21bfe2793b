/*
 * Shows this renderer only while enemyListScript.lastEnemy exists and is alive, and moves it to
 * that enemy's position each frame.
 */
using UnityEngine;

public class lastEnemy : MonoBehaviour {
	
	public void Update () {
		if (enemyListScript.lastEnemy){
			if (enemyListScript.lastEnemy.objectAlive){
				renderer.enabled = true;
				transform.position = enemyListScript.lastEnemy.transform.position;
				
				
			}
			else{
				renderer.enabled = false;
			}	
		}
		else{
			renderer.enabled = false;
		}		
	}
}
