/*
 * Makes a GUI element behave as a menu button. Mouse events and an optional hotkey move it between
 * mouse-over, selected and prepped states. HighlightButton turns those states and buttonActive
 * into a tint and a fading highlight. A release while selected sends the action name, with its
 * integer argument, as a message to the menu controller. Other scripts switch it on and off with
 * ButtonActive and fill its labels and info box through the setters.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class menuButtonScript : MonoBehaviour
{
    public string action;
    public int argument;
    public string inputKeyName;
    public bool acceptKeyInput;
    public Color mainColor = Color.white;
    public GUIText textGraphics;
    public GUITexture textureGraphics;
    public GUITexture highlightTexture;
    public GUIText secondaryText;
    public GameObject displayBox;
    public generalBox boxControl;
    /// <summary>
    /// When true, hovering shows the info box even while the button is inactive.
    /// </summary>
    public bool displayWhenInactive = true;

    [HideInInspector] public bool buttonActive = false;
    [HideInInspector] public bool affectMouseOverMenu = true;

    /// <summary>
    /// Set when the button is pressed and the pointer then leaves it. Returning turns it back into
    /// a selection, and releasing elsewhere cancels it.
    /// </summary>
    private bool prepped;
    private bool selected;
    private bool mouseOver;
    /// <summary>
    /// Generation counter for highlight fades: each new fade, and each instant hide, increments it
    /// so older fade loops stop.
    /// </summary>
    private int shrIndex;

    /// <summary>
    /// All these tints are multiplied by mainColor in ElementSelectedColor.
    /// </summary>
    public static Color deselectedColor = new Color(1,1,1,1);
    public static Color selectedColor = new Color(0.25f,0.25f,0.25f,1);
    public static Color highlightedColor = new Color(0.4f,0.4f,0.4f,1);
    public static Color disabledColor = new Color(0.6f,0.6f,0.6f,1);
    public static float highlightFadeInRate = 9;
    public static float highlightFadeOutRate = 5;
    public static float hlMaxOpacity = 0.7f;

    public virtual void  Awake()
    {
        // An empty action is turned into null, so the button sends no message.
        if (action.Length == 0) action = null;
    }

    /// <summary>
    /// Enabling the object activates the button, and disabling it clears its hover state and the
    /// shared flags it had set.
    /// </summary>
    public virtual void OnEnable()
    {
        ButtonActiveDetails(true);
    }

    public virtual void OnDisable()
    {
        ButtonActiveDetails(false);
    }

    //================================================================
    //  buttonActive determination
    //================================================================
    public virtual void  ButtonActive(bool state)
    {
        // Activating an already active button does nothing, which keeps its hover and press state.
        // Deactivating always runs in full.
        if (state) {
            if (!buttonActive) ButtonActiveDetails(true);
        }
        else ButtonActiveDetails(false);
    }

    public virtual void  ButtonActiveDetails(bool state)
    {
        // Deactivating while hovered or prepped clears the shared mouseOverMenu flag and closes
        // any display box the hover opened.
        if (state) selected = false;
        else if (mouseOver || prepped) {
            if (affectMouseOverMenu) menuControllerScript.mouseOverMenu = false;
            if (displayBox) if (displayWhenInactive || buttonActive) sceneControllerScript.ButtonDisplayBox(null);
        }
        buttonActive = state;
        mouseOver = false;
        prepped = false;
        HighlightButton();
    }

    public virtual void  HighlightButton()
    {
        if (buttonActive) {
            // Tint rules: hovered with selected or prepped uses selectedColor; hovered only, or
            // prepped only, uses highlightedColor; otherwise deselectedColor. Inactive buttons use
            // disabledColor.
            ShowHighlightRenderer(mouseOver || prepped);
            if (mouseOver) {
                if (selected || prepped) ElementSelectedColor(selectedColor);
                else ElementSelectedColor(highlightedColor);
            }
            else if (prepped) {
                ElementSelectedColor(highlightedColor);
            }
            else {
                ElementSelectedColor(deselectedColor);
            }
        }
        else {
            ElementSelectedColor(disabledColor);
            ShowHighlightRenderer(false);
        }
    }

    public virtual void  ShowHighlightRenderer(bool state)
    {
        // The else pairs with the inner "if (buttonActive)". An inactive button that has a texture
        // therefore hides it at once, and a button with no texture does nothing.
        if (highlightTexture) if (buttonActive) StartCoroutine(FadeHighlightRenderer(state));
        else {
            shrIndex++;
            Color clr = highlightTexture.color;
            clr.a = 0;
            highlightTexture.color = clr;
            highlightTexture.enabled = false;
        }
    }

    public virtual IEnumerator  FadeHighlightRenderer(bool state)
    {
        int callIndex = 0;
        // Incrementing shrIndex stops any earlier fade, because that loop checks the index on
        // every frame.
        shrIndex++;
        callIndex = shrIndex;
        if (state) {
            highlightTexture.enabled = true;
            float alpha = highlightTexture.color.a;
            while (alpha < hlMaxOpacity && callIndex==shrIndex) {
                // Example: at a delta of 1/60 s, each frame adds 0.15, so fading in from zero
                // reaches 0.7 in five frames. Fading out at rate 5 takes nine frames.
                alpha += highlightFadeInRate * gameControllerScript.realTimeDelta;
                Color clr = highlightTexture.color;
                clr.a = Mathf.Clamp(alpha, 0, hlMaxOpacity);
                highlightTexture.color = clr;
                yield return null;
            }
            // The exact end value is set only if no newer fade has taken over.
            if (callIndex==shrIndex) {
                Color clr = highlightTexture.color;
                clr.a = hlMaxOpacity;
                highlightTexture.color = clr;
            }
        }
        else {
            float alpha = highlightTexture.color.a;
            while (alpha>0 && callIndex==shrIndex) {
                alpha -= highlightFadeOutRate * gameControllerScript.realTimeDelta;
                Color clr = highlightTexture.color;
                clr.a = Mathf.Clamp(alpha, 0, hlMaxOpacity);
                highlightTexture.color = clr;
                yield return null;
            }
            if (callIndex==shrIndex) {
                Color clr = highlightTexture.color;
                clr.a = 0;
                highlightTexture.color = clr;
                highlightTexture.enabled = false;
            }
        }
    }

    public virtual void Update()
    {
        // The hotkey acts as a whole click: it marks the button selected and then runs the release
        // logic that sends the action.
        if (buttonActive && acceptKeyInput && Input.GetKeyDown(inputKeyName)) {
            selected = true;
            OnMouseUp();
        }
    }

    //================================================================
    //  mouse input handling
    //================================================================
    public virtual void  OnMouseOver()
    {
        // Ignored when the cursor is hidden and while the pointer is already over the button. A
        // pointer arriving with Fire1 held counts only if this button was the one pressed.
        if (Screen.showCursor && Application.isPlaying && !mouseOver) {
            if (!Input.GetButton("Fire1") || selected || prepped) {
                // Coming back after dragging off restores the press without playing the enter
                // sound again.
                if (prepped) {
                    prepped = false;
                    selected = true;
                }
                else {
                    if (buttonActive && menuControllerScript.mc) menuControllerScript.mc.MouseEnterSound();
                    if (displayBox)
                        if (displayWhenInactive || buttonActive)
                            sceneControllerScript.ButtonDisplayBox(displayBox);
                }
                if (affectMouseOverMenu) menuControllerScript.mouseOverMenu = true;
                mouseOver = true;
                HighlightButton();
            }
        }
    }

    public virtual void  OnMouseExit()
    {
        if (Application.isPlaying && mouseOver) {
            mouseOver = false;
            // Leaving while pressed keeps the info box and the mouseOverMenu flag, and turns the
            // press into prepped.
            if (!selected) {
                if (affectMouseOverMenu) menuControllerScript.mouseOverMenu = false;
                if (displayBox)
                    if (displayWhenInactive || buttonActive)
                        sceneControllerScript.ButtonDisplayBox(null);
            }
            prepped = selected;
            selected = false;
            HighlightButton();
        }
    }

    public virtual void  OnMouseDown()
    {
        if (Screen.showCursor && Application.isPlaying) {
            selected = true;
            HighlightButton();
        }
    }

    public virtual void  OnMouseUp()
    {
        if (Application.isPlaying) {
            if (selected) {
                selected = false;
                // The message goes only from an active button and only when the controller exists.
                // SendMessage finds the method by name on that controller's object.
                if (!string.IsNullOrEmpty(action) && buttonActive && menuControllerScript.mc) {
                    menuControllerScript.mc.MouseUpSound(true);
                    menuControllerScript.mc.SendMessage(action, argument);
                }
            }
            else {
                // Releasing after dragging off cancels the press and clears what the hover had
                // set.
                if (prepped) {
                    prepped = false;
                    if (affectMouseOverMenu) menuControllerScript.mouseOverMenu = false;
                    if (displayBox)
                        if (displayWhenInactive || buttonActive)
                            sceneControllerScript.ButtonDisplayBox(null);
                }
            }
            HighlightButton();
        }
    }


    //================================================================
    //  appearence
    //================================================================
    public virtual void  ElementSelectedColor(Color currentColor)
    {
        if (textGraphics) textGraphics.material.color = currentColor * mainColor;
        // The texture tint is halved because 0.5 grey shows a GUITexture unchanged.
        if (textureGraphics) textureGraphics.color = 0.5f * currentColor * mainColor;
        if (secondaryText) secondaryText.material.color = currentColor * mainColor;
    }

    public virtual void  SetText(string str)
    {
        if (textGraphics) textGraphics.text = str;
    }

    public virtual void  SetSecondaryText(string str)
    {
        if (secondaryText) secondaryText.text = str;
    }

    public virtual void  SetBoxText(string l1,  string l2,  string l3)
    {
        if (boxControl){
            boxControl.description = l1;
            boxControl.line2 = l2;
            boxControl.line3 = l3;
        }
    }

    public virtual void  ShowTextureGraphics(bool show)
    {
        if (textureGraphics) textureGraphics.enabled = show;
    }


}
