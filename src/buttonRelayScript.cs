using UnityEngine;

/// <summary>
/// Forwards Unity's mouse events to a buttonScript, so theButton must be assigned in the Inspector
/// or every event throws.
/// </summary>
public class buttonRelayScript : MonoBehaviour {
	
	public buttonScript theButton;
	
	//script can't find a reference to the buttonScript since the object is not initially turned on -- this script attached to each of the buttons
	//  in the Pause Menu is used to relay messages from Unity about hovering/clicking from the Menu to the buttonScripts
	//these scripts are attached to the MenuButton game objects themselves in the Pause Overlay Canvas
	
	void OnMouseOver() {
		theButton.OnMouseOver();
	}
	void OnMouseExit() {
		theButton.OnMouseExit();
	}
	void OnMouseDown() {
		theButton.OnMouseDown();
	}
	void OnMouseUp() {
		theButton.OnMouseUp();
	}
	

}
