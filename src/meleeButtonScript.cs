using UnityEngine;

public class meleeButtonScript : MonoBehaviour {

	public GameObject tower;	//reference to the tower object to build, etc.
	
	public towerInfo towerInformation;	//reference to the towers information script
	
	public ghostScript ghostControl;	//reference to that towers ghost design

	[HideInInspector]
	public bool canBuild;	//flag for if you can build this tower in this space (valid grid spot)
	
	private bool canPerformAction;	//flag for whether or not the button can currently perform the command it was given
	
	private bool ghostState;	//flag for if its ghost is active in the current grid selection (true) or not (false)
	
	public virtual void OnEnable () {
		// Availability is fixed when the menu opens; CanPerformAction adds only the credit check
		// each frame.
		canBuild = MazeGenerator.gridMelee[sceneControllerScript.indexG];	//see if the current grid space can hold a melee tower

		ghostControl.SetRangeColor (sceneControllerScript.CurrentTowerColor(towerInformation));	//sets the ghost's range (group of arrows) color 
		ghostControl.SetTransform (sceneControllerScript.groundMarkTransform.position, Quaternion.identity);	//set the transform (position and rotation, only position in this case) of this ghost it the same spot as the ground mark
		ghostControl.SetGhostRangeActive (true, true);	//marks the ghost as active and draws the arrows (range active)
		
		ghostState = false;	//initially stateless
	}
	
	public virtual bool CanPerformAction () {	//check if you can build (not occupied) and have enough money -- toggles button for available/unavailable based off of this
		// Cached for Select, so Select must follow at least one CanPerformAction call to see the
		// current value.
		canPerformAction = (canBuild && sceneControllerScript.credit >= Damage.towerCost[towerInformation.attackNumber]);
		return canPerformAction;	
	}
	
	public virtual void PerformAction () {	//build
		sceneControllerScript.BuildTower (tower);	//send to the build function from the Controller Script (inserts the new game object, decrements the toolbox command, etc.)	
	}
	
	public virtual void Select (bool state) {	//toggles the state of the ghost based on button availability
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
