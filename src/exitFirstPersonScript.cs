using UnityEngine;

/// <summary>
/// Changes the first-person window frame colour on hover.
/// </summary>
public class exitFirstPersonScript : MonoBehaviour {

	public Color originalColor;	//reference to original color of the frame around the First Person Window
	public Color highlightColor;	//reference to the hover color of the frame around the First Person Window
	
	public virtual void Start () {
		renderer.material.color = originalColor;	//reference to the original frame color around the First Person Window
	}
	
	public virtual void OnMouseOver () {	//is the mouse over the button object?
		// Guards the material writes so they happen only while playing.
		if (Application.isPlaying)	//is the game running?
			renderer.material.color = highlightColor;	//change the frame color around the first person window

	}
	
	public virtual void OnMouseExit () {	//has the mouse cursor exited the button object?
		if (Application.isPlaying)	//is the game running?
			renderer.material.color = originalColor;	//then save the frame color back to its original value
	}
	
}
