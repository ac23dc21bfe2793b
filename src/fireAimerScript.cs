/*
 * Shows the indicator on living enemy-tagged Pathwalk objects as they enter this trigger and hides
 * it as they leave; dead ones are ignored.
 */
using UnityEngine;

public class fireAimerScript : MonoBehaviour {
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("enemy"))
		{
			Pathwalk walk = (Pathwalk) other.GetComponent(typeof(Pathwalk));
			if(walk && walk.objectAlive)
				walk.ShowIndicator(true);
		}
	}
	public void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("enemy"))
		{
			Pathwalk walk = (Pathwalk) other.GetComponent(typeof(Pathwalk));
			if(walk && walk.objectAlive)
				walk.ShowIndicator(false);
		}
	}
}
