using UnityEngine;

public class siloButtonScript : MonoBehaviour {

	public GameObject tower;	//reference to the tower object to build, etc.
	
	public towerInfo towerInformation;	//reference to the towers information script
	
	public ghostScript ghostControl;	//reference to the ghost of the object in the world
	
	static public bool canBuild;	//flag for if you can build this tower in this space
	
	private bool ghostState;	//flag for if its ghost is active in the current grid selection (true) or not (false)

	private bool canPerformAction;	//flag for whether or not the button can currently perform the command it was given
	
	public virtual void OnEnable () {
		// Silos have no grid condition, only the credit check in CanPerformAction.
		canBuild = true;	//in this case, always available
		
		ghostControl.SetRangeColor (sceneControllerScript.CurrentTowerColor (towerInformation));	//sets the range color of the ghost based on the current tower
		ghostControl.SetTransform (sceneControllerScript.groundMarkTransform.position, Quaternion.identity);	//places the ghost on the ground mark
		ghostControl.SetGhostRangeActive (true, true);	//marks the ghost as active and draws its range
		
		ghostState = false;
	}
	
	public virtual void PerformAction () { //build
		sceneControllerScript.BuildTower (tower);	//send to the build function from the Controller Script (inserts the new game object, decrements the toolbox command, etc.)	
	}
	
	public virtual bool CanPerformAction () {	//check if you have enough money -- toggles button for available/unavailable based off of this
		canPerformAction = (sceneControllerScript.credit >= Damage.towerCost[towerInformation.attackNumber]);
		return canPerformAction;
	}
	
	public virtual void Select (bool state) {	//toggles the state of the ghost based on button availability
		// Overrides the grid flag on every Select, since silos place on any selected spot.
		sceneControllerScript.gridCanBuild = true;	//the grid always shows this spot as buildable
		if (canPerformAction)	//if you can build this type of tower in the current grid location -- sets ghost on or off:
			SetGhostState (state);	
		else 
			SetGhostState (false);
	}
	
	public virtual void SetGhostState (bool state) {	//turns the ghost on or off
		// Avoids restarting the ghost routine when the state has not changed.
		if (ghostState != state) {	//only on a change of state
			ghostState = state;	//refreshes the state variable
			ghostControl.StartCoroutine(ghostControl.ShowHideRoutine(state));	//starts the ghost's show/hide routine to change its state
		}
	}
	
}
