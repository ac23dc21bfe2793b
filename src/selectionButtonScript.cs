/*
 * Selects this maze on hover, unless a menu has focus or the fire button is held.
 */
using UnityEngine;

[System.Serializable]
public class selectionButtonScript : MonoBehaviour
{
	public int mazeNumber;
	
	public virtual void OnMouseOver()
	{
		if(Application.isPlaying && !menuControllerScript.menuFocus && !Input.GetButton("Fire1"))
			sceneControllerScript.sc.MazeSelect(mazeNumber);
	}
}
