using UnityEngine;
using System.Collections;

/// <summary>
/// Generic menu button: drives hover/press highlight state and calls CanPerformAction, Select and
/// PerformAction on the host's build script by name through reflection.
/// </summary>
public class buttonScript : MonoBehaviour {
	
	public int number;	//reference to static variable in Menu Object that indicates this buttons number in the array
	
	public string buttonType = "genButtonScript";	//reference to each buttons unique build script attached to its host game object
	
	public GameObject displayBox;	//reference to object that shows the tower graphic when its hovered over
	public GameObject invalidBox;	//reference to object that shows the near invalid graphic
	
	public GUITexture buttonGraphics;	//reference to GUITexture that shows the button itself (light blue circle for available, gray circle when not)
	public GUITexture highlight;	//reference to GUITexture that highlights the hovered-over button
	
	static public float deselectedAlpha;	//alpha value of the button when it is neither hovered over nor prepped
	static public float selectedAlpha = .15f;	//alpha value of the button when pressed down, or prepped and hovered over
	static public float maxAlpha;	//multiplier applied to every alpha value of the button and its highlight
	static public float highlightedAlpha = .05f;	//alpha value of the button when hovered over or prepped
	static public float disabledAlpha = .35f;	//alpha value of button when its not an available action (disabled)
	
	private Component behaviorScript;	//the host object's build script, called by its member names
	
	[HideInInspector]
	public bool buttonActive;	//indicates whether the button can perform its "build" action or not
	
	private bool prepped;	//indicates if the button has been highlighted or pressed prior to moving the mouse off of it
	
	private bool selected;	//flag for when the button is currently pressed down
	
	private bool mouseOver;	//flag for when the button is currently hovered over
	
	private int fhrIndex;	//index to help layout fade order should requests come in out of order
	
	private float curHighlightAlpha;	//current alpha value of the highlight when fading it in or out going in or out of hover state
	
	private bool fadingHighlightIn, fadingHighlightOut;	//flags for opposite directions in the high light's fade animation
			
	private GameObject thisObject;	//reference to this buttons host game object
	
	public virtual void Awake () {
		// The build script is looked up by type name, so buttonType must match a component on this
		// object or every reflected call below fails.
		behaviorScript = GetComponent(buttonType);	//attaches the host object's build script as an object to this script
		thisObject = gameObject;	//attaches this script's host game object as an object for this script
	}
	
	public virtual void OnEnable () {
		buttonGraphics.enabled = true;
		ButtonActive(true);
	}
	
	public virtual void OnDisable () {
		ButtonActive (false);
		buttonGraphics.enabled = false;
	}
	
	public virtual void ButtonActive (bool state) {		//checks on whether the button can perform its action
		buttonActive = state;

		if (state) {	//if button is available, indicate that the button is not selected
			selected = false;
		} else if (mouseOver || prepped) {	//if button is unavailable, check to see if the mouse is hovering over it or if its prepped
			// Losing availability while hovered or prepped releases the scene selection and
			// menu-hover flags so they don't stay pointed at a dead button.
			sceneControllerScript.selectedButton = -1;
			menuControllerScript.mouseOverMenu = false;
		}
		
		mouseOver = false;
		prepped = false;
		
		HighlightButton ();
	}
	
	public virtual void Update () {
		// Polled every frame through reflection; ButtonActive only runs on a change of
		// availability, because it resets hover and prepped state.
		if ((bool)behaviorScript.GetType().GetMethod("CanPerformAction").Invoke(behaviorScript, null)) {
			if (!buttonActive) {
				ButtonActive(true);
			}
		} else {
			if (buttonActive) {
				ButtonActive(false);
			}
		}
	}
	
	public virtual void HighlightButton () {
		if (buttonActive) {	//if the button is available, i.e., not grayed out
			ShowHighlightRenderer(mouseOver || prepped);	//show the highlight while hovered over or prepped
			
			if (mouseOver) {
				if (selected || prepped) {
					
					// Every button alpha is scaled by maxAlpha, so a maxAlpha of zero hides the
					// button in every state.
					float curAlpha = maxAlpha * selectedAlpha;
					Color newColor = buttonGraphics.color;
					newColor.a = curAlpha;
					buttonGraphics.color = newColor;
					
				} else {
					
					float curAlpha = maxAlpha * highlightedAlpha;
					Color newColor = buttonGraphics.color;
					newColor.a = curAlpha;
					buttonGraphics.color = newColor;
					
				}
			} else if (prepped) {
				
				float curAlpha = maxAlpha * highlightedAlpha;
				Color newColor = buttonGraphics.color;
				newColor.a = curAlpha;
				buttonGraphics.color = newColor;

			} else {
				
				float curAlpha = maxAlpha * deselectedAlpha;
				Color newColor = buttonGraphics.color;
				newColor.a = curAlpha;
				buttonGraphics.color = newColor;
				
			}
		
		} else {
			
			ShowHighlightRenderer (false);	//if the button is unavailable, make sure the highlight is disabled
			
			float curAlpha = maxAlpha * disabledAlpha;
			Color newColor = buttonGraphics.color;
			newColor.a = curAlpha;
			buttonGraphics.color = newColor;
			
		}
	}
	
	public virtual void ShowHighlightRenderer (bool state) {
		if (buttonActive) {	//if the button is currently available, fade animation for highlight in or out
			
			if (state) {
				
				// A running fade-out is overridden by starting a fade-in, which bumps fhrIndex and
				// ends the old coroutine on its next step.
				if (!highlight.enabled || fadingHighlightOut) {	//if the highlight renderer is off (infact, disabled) OR the fade animation is checking for an opposite state (fade out)
					StartCoroutine(FadeHighlightRenderer(true));	//check for opposite state of fade animation, then fade highlight in
				} else if (highlight.enabled && !fadingHighlightIn && !fadingHighlightOut) {	//skip the coroutine if the highlight is on already, and not currently fading in or out
					
					float curAlpha = maxAlpha * curHighlightAlpha;
					Color newColor = highlight.color;
					newColor.a = curAlpha;
					highlight.color = newColor;

				}
				
			} else if (highlight.enabled) {	//highlight is enabled and is not trying to fade in
				if (fadingHighlightIn || !fadingHighlightOut)	//if it is going for a fade out animation
					StartCoroutine(FadeHighlightRenderer(false));	//start fade animation
			}
		} else {	//call when deactivated
			// Bumping the index ends any running fade coroutine at its next loop check, so it
			// cannot re-enable the highlight after it is hidden here.
			fhrIndex ++;	//ends the fade in|out animation for the highlight (if available)
			fadingHighlightIn = false;
			fadingHighlightOut = false;
			
			curHighlightAlpha = 0;
			
			float curAlpha = 0;
			Color newColor = highlight.color;
			newColor.a = curAlpha;
			highlight.color = newColor;
			
			highlight.enabled = false;
		}
		
		//notify the button to do things with its highlight state
		if (behaviorScript) {	//calls the build script's select function directly
			// The build script must expose a public Select(bool) method and a public canBuild
			// field, or these reflected lookups return null and throw.
			behaviorScript.GetType().GetMethod("Select").Invoke(behaviorScript, new object[] { state });
			if (sceneControllerScript.selectedButton == number)
				sceneControllerScript.gridCanBuild = (bool)behaviorScript.GetType().GetField("canBuild").GetValue(behaviorScript);	//pass the new canBuild flag to grid controller
		}
	}
	
	public virtual IEnumerator FadeHighlightRenderer (bool state) {	//fade highlight in or out
		
		// Each fade records the fhrIndex it was started with; a later call or a deactivation
		// changes fhrIndex and this loop exits without finishing.
		int callIndex = 0;

		fhrIndex ++;	//a newer fade call cancels any fade still running
		callIndex = fhrIndex;
		
		fadingHighlightOut = !state;
		fadingHighlightIn = state;
		
		if (state) {	//fading in
			highlight.enabled = true;	//turn on highlight 
		
			// Starts from the current alpha so a reversed fade resumes where the last one stopped
			// instead of jumping.
			float alpha = curHighlightAlpha;
			while (!(alpha >= menuButtonScript.hlMaxOpacity) && callIndex == fhrIndex) {	//either reached the max alpha of the highlight OR was called to fade again
				// Uses realTimeDelta so the fade keeps running when the game is paused.
				alpha += menuButtonScript.highlightFadeInRate * gameControllerScript.realTimeDelta;	//increment the current alpha value of the highlight renderer
				curHighlightAlpha = Mathf.Clamp(alpha, 0, menuButtonScript.hlMaxOpacity);	//reference the current alpha value for highlight renderer
				
				float curAlpha = maxAlpha * curHighlightAlpha;	//alpha of the renderer scaled by the maximum alpha
				Color newColor = highlight.color;	//references the host game objects color
				newColor.a = curAlpha;	//change its alpha value to the newly selected alpha value
				highlight.color = newColor;	//and send it to the renderer color
				
				yield return null;	//waits for next Update()
			}
			
			// Only the coroutine that still owns fhrIndex clears its flag; a cancelled one leaves
			// the newer fade's flags alone.
			if (callIndex == fhrIndex)	//if it iterated through the WHILE loop successfully (alpha reached maxAlpha)
				fadingHighlightIn = false;	//fading no longer taking place
			
		} else {	//highlight is fading out
			
			float alpha = curHighlightAlpha;
			while (!(alpha <= 0) && callIndex == fhrIndex) {	//either reached alpha value of 0 OR been called to fade again
				alpha -= menuButtonScript.highlightFadeOutRate * gameControllerScript.realTimeDelta;	//decrement the current alpha value of the highlight renderer
				curHighlightAlpha = Mathf.Clamp(alpha, 0, menuButtonScript.hlMaxOpacity);	//reference the current alpha value for highlight renderer
				
				float curAlpha = maxAlpha * curHighlightAlpha;	//alpha of the renderer scaled by the maximum alpha
				Color newColor = highlight.color;	//references the host game objects color
				newColor.a = curAlpha;	//change its alpha value to the newly selected alpha value
				highlight.color = newColor;	//and send it to the renderer color
				
				yield return null;
			}
			
			if (callIndex == fhrIndex) {	//if it iterated through the WHILE loop successfully (alpha reached 0)
				fadingHighlightOut = false;	//stop fading out
				highlight.enabled = false;	//disable highlight renderer
			}
		}
	}
	
	public virtual void OnMouseOver() {		//build script equivalent OnMouseOver

		// Ignores hover entered with the fire button already held, unless this button was the one
		// pressed or prepped.
		if (!mouseOver && (!Input.GetButton("Fire1") || selected || prepped)) {
			// Returning to a button that was pressed before the mouse left restores the pressed
			// state.
			if (prepped) {
				prepped = false;
				selected = true;
			} else if (buttonActive && !mouseOver) {
				if (menuControllerScript.mc)
					menuControllerScript.mc.MouseEnterSound();
			}
			
			sceneControllerScript.selectedButton = number;	//references which TowerMenu button is selected
			menuControllerScript.mouseOverMenu = true;

			mouseOver = true;	

			HighlightButton ();	//send to button highlighter
		}
	}
	
	public virtual void OnMouseExit() {	//build script equivalent OnMouseExit
		
		if (mouseOver) {
			mouseOver = false;

			if (!selected) {
				sceneControllerScript.selectedButton = -1;
				menuControllerScript.mouseOverMenu = false;
			}
			
			// Leaving while pressed keeps the button prepped, so the selection stays and a release
			// can still be handled.
			prepped = selected;
			selected = false;
			
			HighlightButton ();
		}
	}
	
	public virtual void OnMouseDown() {	//build script equivalent OnMouseDown
		selected = true;	
		HighlightButton ();
	}
	
	public virtual void OnMouseUp() {	//build script equivalent OnMouseUp
		
		if (selected) {
			
			selected = false;
			
			// A release on an unavailable button only plays the refusal sound.
			if (!buttonActive) {
				if (menuControllerScript.mc)
					menuControllerScript.mc.MouseUpSound(false);
			}
			
			if (buttonActive) {
				if (sceneControllerScript.sc)
					sceneControllerScript.sc.HideButtons(false);
				
				// The build script must expose PerformAction(); the button then disables its own
				// object, so OnDisable runs ButtonActive(false).
				behaviorScript.GetType().GetMethod("PerformAction").Invoke(behaviorScript, null);	//call the build action in the host's build script
				
				thisObject.active = false;	//disable menu item
				
			}
			
		} else if (prepped) {		//left over from prepped / not prepped option, doesn't really follow game logic
			prepped = false;
			sceneControllerScript.selectedButton = -1;
			menuControllerScript.mouseOverMenu = false;
		}
		
		HighlightButton ();	//send to highlight controller
	}
	

}
