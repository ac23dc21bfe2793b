using UnityEngine;

/// <summary>
/// Button that always enters first-person view; canBuild is set but not read here.
/// </summary>
public class fpsButtonScript : MonoBehaviour {

	static public bool canBuild;	//has no real effect since button always works
	
	public virtual void OnEnable () {
		canBuild = true;	//since the button is always available, always flag command as "on"
	}
	
	public virtual void PerformAction () {	//call the appropriate function from the Controller Script (i.e., successful button hit)
		if (sceneControllerScript.sc)	//enter the First Person Perspective, with its menu unique index (-1):
			sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.EnterFirstPersonView(-1));
	}
	
	public virtual bool CanPerformAction () {	//button accessor -- is this button able to be pressed or not?
		return true;	//always true since we can always enter a First Person Perspective
	}
	
	public virtual void Select (bool state) {	//no localized effect, so nothing to do when this button is selected
		
	} 

}
