using UnityEngine;

/// <summary>
/// Map-editor button that writes the tile type in buildTypeChar at the selected grid index.
/// </summary>
public class customButtonScript : MonoBehaviour {

	public string buildTypeChar;	//character reference to a section of the array (passing it to the build function from the maze gen)
	
	[HideInInspector]
	public bool canBuild;	//flag for determining if the current grid unit can build or remove something
	
	public virtual void OnEnable () {
		// Only the first character is used, so buildTypeChar must be non-empty.
		char buildType = buildTypeChar[0];	//the tile type this button places
		char currentType = MazeGenerator.editorMazeData[sceneControllerScript.indexG];	//look up the char from the master array at the current location
		
		// Placing the same tile again, or overwriting a start tile, is always refused.
		if (currentType == buildType || currentType == MazeGenerator.pathStart) {	//can't put the same thing in the same place... can't put a new path in the start locations...
			canBuild = false;	//mark the current location as noBuild
		
		} else {
			
			if (buildType == MazeGenerator.mazeMelee) {	//melee tower tiles
				canBuild = true;	//mark the current location as canBuild
				
			} else if (buildType == MazeGenerator.pathPath) {	//paths must connect to the existing path
				canBuild = MazeGenerator.CanBuildPath(sceneControllerScript.indexG);
						
			} else if (buildType == MazeGenerator.mazeEmpty) {	//empty tiles
				canBuild = true;	//remove towers, "build" empty spaces
					
			} else if (buildType == MazeGenerator.pathStart) {	//start tiles go on an end tile, a path tile or a buildable path spot
				// A start tile may replace an end tile or a path tile, or go where a new path
				// could join the existing one.
				canBuild = (currentType == MazeGenerator.pathEnd || currentType == MazeGenerator.pathPath || MazeGenerator.CanBuildPath(sceneControllerScript.indexG));
					
			} else if (buildType == MazeGenerator.pathEnd) {	//end tiles go on a path tile or a buildable path spot
				canBuild = (currentType == MazeGenerator.pathPath || MazeGenerator.CanBuildPath(sceneControllerScript.indexG));
					
			} else {
				canBuild = false;
			}
		}
	}
	
	public virtual void PerformAction () {	//applies the tile change to the maze
		if (menuControllerScript.mc)
			menuControllerScript.mc.MouseUpSound(true);
	
		MazeGenerator.EditorApplyChange(sceneControllerScript.indexG, buildTypeChar[0]);	//submits the new tile type at the selected spot
	}
	
	public virtual bool CanPerformAction () {	//button accessor -- is this button able to be pressed or not?
		return canBuild;
	}
	
	public virtual void Select (bool state) {	//no effect on world when selected
		
	} 
}
