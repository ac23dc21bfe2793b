using UnityEngine;

/// <summary>
/// Hover and click tracking for a plain area with no highlight; keeps the shared mouseOverMenu flag
/// and info box in step with the same prepped and selected rules as the slider.
/// </summary>
[System.Serializable]
public class mouseOverMenuScript : MonoBehaviour
{
	public GameObject displayBox;
	private bool prepped = false;
	private bool selected = false;
	private bool mouseOver = false;
	
	public virtual void OnEnable()
	{
		selected = false;
		mouseOver = false;
		prepped = false;
	}

	public virtual void OnDisable()
	{
		// Clears the shared flag only if this object set it, so disabling does not wipe another
		// element's hover state.
		if(mouseOver || prepped)
		{
			menuControllerScript.mouseOverMenu = false;
			if(displayBox)
				sceneControllerScript.ButtonDisplayBox(null);
		}
		
		mouseOver = false;
		prepped = false;
	}
	
	
	public virtual void OnMouseOver()
	{
		//show cursor is only possible on Windows, resulting in false when True
		if(Screen.showCursor && Application.isPlaying && !mouseOver)
		{
			
			//don't do anything if the mouse button is down and this button wasn't last pressed or moved over
			if(!Input.GetButton("Fire1") || selected || prepped)
			{
				
				if(prepped)		//button was sellected before, now turn it back on (mousedown) without exit first (quick mouse movement on selection)	
				{
					prepped = false;
					selected = true;
				}
				else if(!mouseOver && displayBox)		//display box logic
				{
					sceneControllerScript.ButtonDisplayBox(displayBox);
				}
				
				mouseOver = true;
				menuControllerScript.mouseOverMenu = true;
				
			}
		}
		
	}
	
	public virtual void OnMouseExit()
	{
		// Unlike the slider, exit is ignored while the cursor is hidden, so mouseOver can stay
		// true until the next disable.
		if(Screen.showCursor && Application.isPlaying && mouseOver)
		{
			mouseOver = false;
			
			if(!selected)
			{
				//reset this static member	to avoid resetting cursor lock function
				menuControllerScript.mouseOverMenu = false;
				if(displayBox)
					sceneControllerScript.ButtonDisplayBox(null);
				
			}
			
			//be selected until mouse button is released (avoids deselection from quick mouse movement off)
			prepped = selected;
			selected = false;
			
		}
	}
	
	public virtual void OnMouseDown()
	{
		if(Screen.showCursor && Application.isPlaying)
		{
			selected = true;
			//nothing more, totally black area that doesn't need highlighting or unhighlighting, deselect will do that
		}
	}
	
	public virtual void OnMouseUp()
	{
		if(Application.isPlaying)
		{
			if(selected)
			{
				selected = false;	//can no longer be selected after mouse up, can be highlighted though
			}
			else if(prepped)
			{
				//make mouseOver static variable be false
				prepped = false;
				menuControllerScript.mouseOverMenu = false;
				if(displayBox)
					sceneControllerScript.ButtonDisplayBox(null);
			}
			//nothing more, totally black area that doesn't need highlighting or unhighlighting, deselect will do that			
		}
	}
	
}
