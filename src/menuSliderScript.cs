using UnityEngine;

/// <summary>
/// Drives a horizontal slider whose behaviour component, looked up by the sliderType name, must
/// expose GetParameterValue and SetParameterValue.
/// </summary>
[System.Serializable]
public class menuSliderScript : MonoBehaviour
{
	public string sliderType = "menuSliderMouse";
	public float relRange = 0.1f;			//slider center will never exceed this range in either direction from the relative screen coordinate value
	public float relOriginalCenter = 0.85f;
	public float minSensitivity = 1f;		//minimum value of what's represented by the slider (0.0)
	public float maxSensitivity = 20f;		//maximum value of what's represented by the slider (1.0)
	public GUITexture textureGraphics;
	
	public Transform thisTransform;
	public Color mainColor = Color.white;			//what value to use for multiplying colors when changing UI effects
	public GameObject displayBox;			//what text to display when the mouse hovers over this button in the menu
	
	private buttonScreenAspect aspectScript;
	
	private object behaviorScript;
	private float slideRange;
	private float centerPos;
	
	private bool prepped = false;
	private bool selected = false;
	private bool mouseOver = false;
	
	private float xOffset;
	
	public virtual void Awake ()
	{
		aspectScript = (buttonScreenAspect)GetComponent(typeof(buttonScreenAspect));
		
		// A string lookup returns null if no component of that name is attached, and every later
		// reflection call would then fail.
		behaviorScript = GetComponent(sliderType);
	}
	
	public virtual void OnEnable()
	{
		UpdateCoordinates();
		
		//determine normalized value and set position
		float normalValue = ((float)behaviorScript.GetType().GetMethod("GetParameterValue").Invoke(behaviorScript, null) - minSensitivity)/(maxSensitivity - minSensitivity);
		// Lerp clamps, so a stored value outside the range pins the slider to an end.
		float xPos = Mathf.Lerp(centerPos - slideRange, centerPos + slideRange, normalValue);
		
		Vector3 position = thisTransform.position;
		position.x = xPos;
		thisTransform.position = position;
		
		ButtonActive(true);
	}
	
	public virtual void OnDisable()
	{
		ButtonActive(false);
	}
	
	public virtual void ButtonActive(bool state)
	{
		if(state)
		{
			// Only the selected flag is reset on enable; the shared hover state and info box are
			// cleared on disable, and only if this slider held them.
			selected = false;		//reset selected flag
		}
		else if(mouseOver || prepped)
		{
			menuControllerScript.mouseOverMenu = false;
			if(displayBox)
				sceneControllerScript.ButtonDisplayBox(null);
		}
		
		mouseOver = false;		//mouse can't be over anything in menu if not active
		prepped = false;	//reset selection preparation flag
		HighlightButton();
		
	}
	
	public virtual void OnMouseDrag()
	{
		// Dragging only acts while the cursor is shown, so a locked cursor cannot move the slider.
		if(Screen.showCursor)
		{
			//compute values
			UpdateCoordinates();
			
			//compute and set new position
			float xPos = Input.mousePosition.x/Screen.width - xOffset;
			// Keeps the slider within centerPos plus or minus slideRange, e.g. center 0.85 and
			// range 0.1 on a full-width rect gives 0.75 to 0.95.
			float xClamp = Mathf.Clamp(xPos, centerPos - slideRange, centerPos + slideRange);
			
			Vector3 position = thisTransform.position;
			position.x = xClamp;
			thisTransform.position = position;
			
			//compute normalized value
			float xValue = Mathf.InverseLerp(centerPos - slideRange, centerPos + slideRange, thisTransform.position.x);
			
			//set attached behavior value
			xValue *= maxSensitivity - minSensitivity;
			// Rescales 0..1 back to the represented range, e.g. 0.5 with 1..20 gives 10.5.
			xValue += minSensitivity;
			behaviorScript.GetType().GetMethod("SetParameterValue").Invoke(behaviorScript, new object[] { xValue });
			
			//adjust returning position
			if(gameControllerScript.newRect.width > float.Epsilon)
				aspectScript.originalPosition.x = (thisTransform.position.x - gameControllerScript.newRect.x)/gameControllerScript.newRect.width;
		}		
	}
	
	/// <summary>
	/// Recomputed before every use because newRect can change with screen size; both values are in
	/// screen-relative units.
	/// </summary>
	public virtual void UpdateCoordinates()
	{
		//compute values using current screen size information
		slideRange = relRange * gameControllerScript.newRect.width;
		float centerOffset = relOriginalCenter * gameControllerScript.newRect.width;
		centerPos = gameControllerScript.newRect.x + centerOffset;
	}
	
	public virtual void HighlightButton()
	{
		//use color images or the setup image method to highlight this button		
		if(mouseOver)
		{
			if(selected || prepped)
				ElementSelectedColor(menuButtonScript.selectedColor);
			else
				ElementSelectedColor(menuButtonScript.highlightedColor);
		}
		else if(prepped)		//selected but not mousedOver, must be off it to change it
		{
			ElementSelectedColor(menuButtonScript.selectedColor);
		}
		else
		{
			ElementSelectedColor(menuButtonScript.deselectedColor);
		}
		
	}
	
	public virtual void OnMouseOver()
	{
		//show cursor is only possible on Windows, resulting in false when True
		if(Screen.showCursor && Application.isPlaying && !mouseOver)
		{
			
			//don't do anything if the mouse button is down and this button wasn't last pressed or moved over
			if(!Input.GetButton("Fire1") || selected || prepped)
			{
				
				// Mouse left and came back while still held, so selection is restored without a
				// new press.
				if(prepped)		//button was sellected before, now turn it back on (mousedown) without exit first (quick mouse movement on selection)	
				{
					prepped = false;
					selected = true;
				}
				else if(!mouseOver)
				{
					//play hover sound
					menuControllerScript.mc.MouseEnterSound();
					if(displayBox)
						sceneControllerScript.ButtonDisplayBox(displayBox);
				}
				
				mouseOver = true;
				menuControllerScript.mouseOverMenu = true;
				HighlightButton();
				
			}
		}
	}
	
	public virtual void OnMouseExit()
	{
		if(Application.isPlaying && mouseOver)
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
			
			HighlightButton();
		}
	}
	
	public virtual void OnMouseDown()
	{
		if(Screen.showCursor && Application.isPlaying)
		{
			
			//compute the offset, the x difference from the mouse position to the center of the slider (normalized)
			xOffset = (Input.mousePosition.x/Screen.width) - thisTransform.position.x;
			
			//is offset within the collider range (0.5 either direction of center)? if not, make it zero
			if(!(Mathf.Abs(xOffset) <= 0.5f * thisTransform.localScale.x))
				xOffset = 0;
			
			selected = true;
			HighlightButton();
	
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
			HighlightButton();	//always need to change button appearance
			
		}
	}
	
	public virtual void ElementSelectedColor(Color currentColor)
	{
		//adjust texture, slider or gui text colors, whichever are attached and active	
		if(textureGraphics)
			textureGraphics.color = currentColor*mainColor;
	}
}
