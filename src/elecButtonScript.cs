using UnityEngine;

/// <summary>
/// Build button for electric towers, which link with another melee spot two squares away across a
/// path square.
/// </summary>
public class elecButtonScript : MonoBehaviour {

	public GameObject tower;	//reference to the tower to spawn
	
	public towerInfo towerInformation;	//script that contains the towers specific stats and other info
	
	public ghostScript mainGhost;	//reference to the build scaffold for the tower
	public ghostScript[] ghostControls;	//list of references to a separate set of ghosts (feet only) that would be built if the tower is a neighborhood tower
	
	/// <summary>
	/// Holds up to four neighbour spots, one for each direction.
	/// </summary>
	static public bool[] rangeActive = new bool[4];	//used to determine if the ghost for each spot around the tower shows a linked range
	
	static public UnityScript.Lang.Array NeighborhoodPartners = new UnityScript.Lang.Array ();	//local array holding the neighborhood tower partners

	static public bool canBuild;	//flag for if it is currently the right time to build a neighborhoodable tower 

	/// <summary>
	/// Holds the last filled slot, so loops run i = 0..numGhosts and none run when it is -1.
	/// </summary>
	static public int numGhosts;	//index of the last ghost set up around the tower (-1 when none)

	static public Vector3[] ghostPositions = new Vector3 [4];	//list of positions the ghost would be built if the tower was a neighborhood tower
	static public Quaternion[] ghostRotations = new Quaternion [4];	//list of rotation the ghost would take if the tower was a neighborhood tower
	
	static public Color[] ghostColors = new Color [4];	//list of color values for diegetic ghost lines
	static public Color[] rangeColors = new Color [4];	//list of colors for the range of the tower
	static public Color ghostColor = new Color (.18f, .18f, .18f, 1f);	//dark gray ghost color
	static public Color occupiedColor = new Color (.4f, 0f, 0f, 1f);	//dark red ghost color for selecting an occupied square
	
	private bool ghostState;	//flag for the state of the ghosts
	
	private bool canPerformAction;	//flag for being able to perform the action that the button calls
	
	public virtual void OnEnable () {
		FindPartners(sceneControllerScript.indexG, towerInformation);	//finds the neighbor spots around the current square that could link with this tower
		
		if (canBuild) {	//prepares the ghost to build on the groundmark
			mainGhost.SetRangeColor (sceneControllerScript.CurrentTowerColor(towerInformation));	//sets the color of the ghost arrows
			mainGhost.SetTransform (sceneControllerScript.groundMarkTransform.position, Quaternion.identity);	//places the ghost on the groundmark and sets its rotation to 0
			
			mainGhost.SetGhostRangeActive (true, false);	//sets the body of the ghost to active, hides the range
		}
		
		// Slots above numGhosts may hold data from an earlier square and are skipped.
		for (int i = 0; i <= numGhosts; i++) {	//iterates through the list of neighbor tower ghosts
			if (rangeActive[i])	//only linked partners show a range
				ghostControls[i].SetRangeColor (rangeColors[i]);	//if so, then reference the ghostControl's script to update the color of that ghost's arrows
				
			ghostControls[i].SetTransform (ghostPositions[i], ghostRotations[i]);	//place the ghost at the neighbor location found in FindPartners(), facing the groundmark
			
			ghostControls[i].instanceColor = ghostColors[i];	//pass the ghost color for this spot to the ghost
			ghostControls[i].SetGhostRangeActive (!rangeActive[i], rangeActive[i]);	//shows the ghost body for unlinked spots, the range for linked partners
		}
		
		ghostState = false;
	}
	
	/// <summary>
	/// Rebuilds the partner list and ghost data for index; the tower is buildable only if the
	/// square holds melee and at least one spot across a path qualifies.
	/// </summary>
	static public void FindPartners (int index, towerInfo thisTowerInfo) {	//checks for partners in a neighborhood
		
		numGhosts = -1;
		
		NeighborhoodPartners.Clear ();
		
		canBuild = MazeGenerator.gridMelee[index];	//can build if the local reference to the grid has it set to melee
		
		if (canBuild) {	//the square itself is buildable
			canBuild = false;	//only buildable if at least one neighbor spot is found below
			
			//get current grid square coords
			int indX = MazeGenerator.GetX(index);	 
			int indZ = MazeGenerator.GetZ(index);
			
			//check in all four directions for a path square next to this one and a square beyond that path
			if (MazeGenerator.NorthInBounds(indZ + 2) && MazeGenerator.gridPath[MazeGenerator.Index(indX, indZ + 1)])
				InspectSquare (indX, indZ + 2, thisTowerInfo);
				
			if (MazeGenerator.EastInBounds(indX + 2) && MazeGenerator.gridPath[MazeGenerator.Index(indX + 1, indZ)])
				InspectSquare (indX + 2, indZ, thisTowerInfo);
				
			if (MazeGenerator.SouthInBounds(indZ - 2) && MazeGenerator.gridPath[MazeGenerator.Index(indX, indZ - 1)])
				InspectSquare (indX, indZ - 2, thisTowerInfo);
				
			if (MazeGenerator.WestInBounds(indX - 2) && MazeGenerator.gridPath[MazeGenerator.Index(indX - 1, indZ)])
				InspectSquare (indX - 2, indZ, thisTowerInfo);
		}
	}

	static public void InspectSquare (int indX, int indZ, towerInfo thisTowerInfo) {	//checks for neighborhood towers
		
		int index = MazeGenerator.Index(indX, indZ);	//reference the 2D coordinates to 1D array
		
		if (MazeGenerator.gridMelee[index]) {	//if the square can hold a melee tower
			sceneControllerScript.groundMarkHelperTransform.localPosition = MazeGenerator.LocalPositionXZ (indX, indZ);	//position the groundmark to its local position
			
			// At most four calls per FindPartners, so numGhosts stays within 0..3 and the arrays
			// of four hold.
			numGhosts ++;	//increment the ghost counter
			
			ghostPositions[numGhosts] = sceneControllerScript.groundMarkHelperTransform.position;	//save this ghost's world position from its "helper"
				
			//rotate the ghost to face the groundmark
			ghostRotations[numGhosts] = Quaternion.LookRotation(sceneControllerScript.groundMarkTransform.position - ghostPositions[numGhosts]);
			
			canBuild = true;	//at least one neighbor spot exists
			
			if (sceneControllerScript.gridOccupied[index]) {	//check to see if the current 1D index has an object there
				// gridTower must hold a towerInfo wherever gridOccupied is true, or this cast
				// fails.
				int partnerAttType = ((towerInfo)sceneControllerScript.gridTower[index]).attackNumber;	//reference the tower type of that square
								
				if (partnerAttType == Damage.electricA || partnerAttType == Damage.electricB || partnerAttType == Damage.electricC) {	//and it is also an electric tower
						
					ghostColors[numGhosts] = ghostColor;	//update the color 
					
					//get a reference to its electric tower script
					elecTowerScript partner = ((towerInfo)sceneControllerScript.gridTower[index]).GetComponent<elecTowerScript> ();
					if (partner) {	//make final checks on it to be a neighborhood tower
						NeighborhoodPartners.Add (partner);	//add the partner to the list
						rangeActive[numGhosts] = true;	//set an update condition for the ghosts
						//mix the coloring condition for the ghost based on the two towers combined
						rangeColors[numGhosts] = Color.Lerp (sceneControllerScript.CurrentTowerColor(thisTowerInfo), sceneControllerScript.CurrentTowerColor((towerInfo)sceneControllerScript.gridTower[index]), .5f);
					} else
						rangeActive[numGhosts] = false;	//if the object isn't an electric tower script, show no range
				} else {	//a non-electric tower can't link with this one
					ghostColors[numGhosts] = occupiedColor;	//warn you that its a currently occupied location
					rangeActive[numGhosts] = false;	//so don't display its electric ghost
				}
			} else {	//when the location is empty
				ghostColors[numGhosts] = ghostColor;	//a ghost will appear in the empty partner space
				rangeActive[numGhosts] = false;	//without a range
			}
		}
	}
	
	public virtual void PerformAction () {	//called by the button system -- performs the button's invoked action
		sceneControllerScript.BuildTower (tower);	//send the reference to the tower
	}
	
	public virtual bool CanPerformAction () {	// is this button able to be pressed or not -- called by button system
		// Cached for Select, which the button calls later.
		canPerformAction = (canBuild && sceneControllerScript.credit >= Damage.towerCost[towerInformation.attackNumber]);
		return canPerformAction;
	}
	
	public virtual void Select (bool state) {	//toggles ghost object state based on the button system
		if (canPerformAction)
			SetGhostState (state);
		else 
			SetGhostState (false);
	}
	
	public virtual void SetGhostState (bool state) {	//sets all appropriate groundmark and ghost objects to the appropriate state when possible
		// Calling again with the same state doesn't restart the ghost animations.
		if (ghostState != state) {	//only on a change of state, or else it would restart the ghosts' animations
			ghostState = state;
			for (int i = 0; i <= numGhosts; i++)
				ghostControls[i].StartCoroutine(ghostControls[i].ShowHideRoutine(state));	//calls the coroutine in ghostScript
				
			// The main ghost was only placed in OnEnable when canBuild held, so it is only shown
			// then.
			if (canBuild)
				mainGhost.StartCoroutine(mainGhost.ShowHideRoutine(state));	//similarly, calls the coroutine in ghostScript
			
		}
	}

}
