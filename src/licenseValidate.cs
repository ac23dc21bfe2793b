/*
 * Shows a centred registration-key dialog through Unity's immediate-mode GUI and checks each typed
 * key by rebuilding it from its own contents. Whenever the GUI changes, OnGUI cleans the entered
 * text, removes spaces, upper-cases it and calls ValidateLicense, whose result enables the Unlock
 * button and moves focus to it. ValidateLicense gets the bracketed text and the first character
 * from RetrieveUserInfo, then GenerateLicense hashes them with the salt into digit groups, and the
 * rebuilt key is compared with the typed one. Initialize counts launches in PlayerPrefs and sets
 * the static bonus fields that the dialog draws. Button presses are passed on to the menu and game
 * controllers.
 */
using UnityEngine;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Result of parsing a key; when valid is false the brackets were missing or out of order and info
/// and productCode stay null.
/// </summary>
[System.Serializable]
public class userInformation
{
	public string info;
	public string productCode;
	public bool valid;
}

[System.Serializable]
[ExecuteInEditMode]
public class licenseValidate : MonoBehaviour
{
	public GUISkin theSkin;
	public Color buttonColor;
	public GUIStyle bkgGuiStyle;
	public GUIStyle textGuiStyle;
	public GUIStyle bonusGuiStyle;
	public GUIStyle textFieldGuiStyle;
	public GUIStyle logoGuiStyle;
	public GUIStyle benefitsGuiStyle;
	public GUIStyle benefitTextGuiStyle;
	public Texture logoTexture;
	public Vector2 bkgSize = new Vector2(384,306);
	public float textFieldHeight = 30;
	public float textFieldMargin = 30;
	public float buttonHeight = 60;
	public float buttonMargin = 30;
	public float buttonWidth = 90;
	public string messageText = "Select Get Now... to visit the web to obtain a registration key\nor select Play Demo to play the trial version of WidgetTD.";
	public string benefitsText = "Unlockable random and unlimited play modes infinitely extend the gameplay\nEasy, Hard, and Impossible mazes for 4x the fun\nOver 25 new types of enemy invaders including 6 all new species\n4 additional original music tracks\nFree product updates (Auto-notification requires active internet connection)";
	public AudioClip unlockActivate;
	/// <summary>
	/// These characters mark where the registrant text starts and ends inside a key, both when
	/// parsing and when generating.
	/// </summary>
	public static char leftSquareBracket = "["[0];
	public static char rightSquareBracket = "]"[0];
	public static string salt = "SALT_PLACEHOLDER";
	public static string messageTitle = "Registration Key Entry";
	public static string benefitsTitle = "Benefits of registration include:";
	public static bool bonus;
	public static string bonusText;
	/// <summary>
	/// Set by ValidateLicense whenever the brackets parse, even if the rebuilt key then fails to
	/// match.
	/// </summary>
	public static string registrantInfo;
	private string license;
	private string trimLicense;
	/// <summary>
	/// True only while the current trimmed text validates; it enables Unlock and disables Get Now.
	/// </summary>
	private bool enableValidateButton;
	/// <summary>
	/// While true, a placeholder button is drawn in place of the text field.
	/// </summary>
	private bool firstChange;
	/// <summary>
	/// Makes the text field take focus just once after it appears, rather than on every repaint.
	/// </summary>
	private bool setFocus;
	
	public static void Initialize()
	{
		// Starts at 1 when nothing is stored. The bonus shows for stored counts 10 to 49, for
		// example a stored 10 shows "10 times" and saves 11.
		int launches = PlayerPrefs.GetInt("numberOfLaunches",1);
		
		bonus = launches > 9 && launches < 50;
		if(bonus) 
		{
			bonusText = "You played the Trial Version " + launches + " times in total. If you would like to get the Full Version, please select Get Now...";
			// messageTitle is static, so the blank title remains for every later drawing in this
			// run unless it is reassigned.
			messageTitle = String.Empty;
		}
		++launches;
		PlayerPrefs.SetInt("numberOfLaunches",launches);
	}

	public void OnEnable()
	{
		// Each re-enable starts again with the placeholder and an empty key.
		license = String.Empty;
		trimLicense = String.Empty;
		enableValidateButton = false;
		firstChange = true;
		setFocus = true;	
	}
	
	public void OnGUI()
	{		
		// Puts the GUI origin at the screen centre and scales with screen height against the
		// native height, so the group drawn at minus half its size sits centred.
		Vector3 matrixPosition = new Vector3(0.5f*Screen.width,0.5f*Screen.height,0);
		Vector3 matrixScale = 0.5f*Screen.height*ScreenMethods.inverseNativeHeight*Vector3.one;
		GUI.matrix=Matrix4x4.TRS(matrixPosition,Quaternion.identity,matrixScale);
		
		GUI.skin = theSkin;
		
		GUI.BeginGroup(new Rect(-0.5f*bkgSize.x,-0.5f*bkgSize.y,bkgSize.x,bkgSize.y));
			GUI.backgroundColor = Color.white;
			GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),messageTitle,bkgGuiStyle);
			GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),messageText,textGuiStyle);
			GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),logoTexture,logoGuiStyle);
			if(bonus) GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),bonusText,bonusGuiStyle);
			if(firstChange)
			{
				// Clicking the placeholder or pressing Tab swaps it for the real text field.
				if(GUI.Button(new Rect(textFieldMargin,textFieldHeight,bkgSize.x - 2 * textFieldMargin,menuControllerScript.textFieldHeight),"Type or paste registration key here",textFieldGuiStyle) || Event.current.Equals(Event.KeyboardEvent("tab"))) firstChange = false;
			} else
			{
				GUI.SetNextControlName("textEntry");
				license = GUI.TextField(new Rect(textFieldMargin,textFieldHeight,bkgSize.x - 2 * textFieldMargin,menuControllerScript.textFieldHeight),license,textFieldGuiStyle);
				if(setFocus)
				{
					setFocus = false;
					GUI.FocusControl("textEntry");
				}
			}
			
			GUI.backgroundColor = buttonColor;
			
			GUI.enabled = enableValidateButton; 
			GUI.SetNextControlName("okButton");
			if(GUI.Button(new Rect(bkgSize.x - buttonWidth - buttonMargin,buttonHeight,buttonWidth,menuControllerScript.buttonHeight),"Unlock!")) OKButtonPressed(trimLicense.ToUpper());
			
			GUI.enabled = true;
			if(GUI.Button(new Rect(buttonMargin,buttonHeight,buttonWidth,menuControllerScript.buttonHeight),"Play Demo")) DemoButtonPressed();
			
			GUI.enabled = !enableValidateButton;
			GUI.SetNextControlName("getButton");
			if(GUI.Button(new Rect(0.5f*(bkgSize.x - buttonWidth),buttonHeight,buttonWidth,menuControllerScript.buttonHeight),"Get Now...")) BuyButtonPressed();
			GUI.enabled = true;
			
			GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),benefitsTitle,benefitsGuiStyle);
			GUI.Box(new Rect(0,0,bkgSize.x,bkgSize.y),benefitsText,benefitTextGuiStyle);
			
		GUI.EndGroup();
		
		// While the placeholder shows, Get Now keeps focus, so Enter opens the purchase page.
		if(firstChange) GUI.FocusControl("getButton");
		if(GUI.changed)
		{
			// Trim drops leading and trailing line breaks, then the text is cut at the first
			// remaining break, so only the first line of pasted multi-line text is kept.
			if(license.Contains(System.Environment.NewLine)) 
			{
				license = license.Trim();
				int lengthBeforeNewline = license.IndexOf(System.Environment.NewLine);
				if(lengthBeforeNewline != -1) license = license.Substring(0,lengthBeforeNewline);
			}
			// Only spaces are removed; the validated and submitted key is upper-cased.
			trimLicense = license.Replace(" ",String.Empty);
			if(trimLicense.Length > 0) enableValidateButton = ValidateLicense(trimLicense.ToUpper());
			else
			{
				enableValidateButton = false;
				GUI.FocusControl("getButton");
			}
			if(enableValidateButton)
			{
				OKButtonBecameActive();
			}
		}
		
		if(Event.current.type == EventType.KeyUp)
		{
			// Enter acts on whichever named button has focus; otherwise, with a valid key, it
			// refocuses Unlock and replays the sound.
			if(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter)
			{
				if(GUI.GetNameOfFocusedControl() == "getButton") BuyButtonPressed();
				else if(GUI.GetNameOfFocusedControl() == "okButton") OKButtonPressed(trimLicense.ToUpper());
			else if(enableValidateButton) OKButtonBecameActive();
			}
		}
	}
	
	public void OKButtonBecameActive()
	{
		GUI.FocusControl("okButton");
		// The sound plays only when a menu controller instance exists.
		if(menuControllerScript.mc) menuControllerScript.mc.PlayOneShotMenu(unlockActivate);
	}
	
	public void OKButtonPressed(string l)
	{
		// Pass the entered license on to the main menu controller script
		if(menuControllerScript.mc)
		{
			menuControllerScript.mc.EnteredValidLicense(l);
		}
	}
	
	public void DemoButtonPressed()
	{
		if(menuControllerScript.mc)
		{
			menuControllerScript.mc.EnterDemoMode();
		}
	}
		
	public void BuyButtonPressed()
	{
		if(gameControllerScript.gc)
		{
			gameControllerScript.gc.OpenPurchaseURL();
		}
	}
	
	public static bool ValidateLicense(string lic)
	{
		// Accepts a license string and extracts the user information enclosed in square
		// brackets and the product code from the first character.  The license key is then
		// regenerated from this information to create a second license string.  
		// If this second string matches the license string provided as a parameter, the license
		// is considered valid and TRUE is returned.  This routine is independant of user interface
		// object methods.
		userInformation ui = new userInformation();
		// The object created just above is replaced by the parsed result.
		ui = RetrieveUserInfo(lic);
		string genstr;
		if(ui.valid)
		{
			registrantInfo = ui.info;
			genstr = GenerateLicense(ui.info,ui.productCode);
		}
		else return false;
		// The comparison ignores case, and the embedded text comes back unchanged, so only a key
		// whose digits match the hash of its own product code and name passes.
		return String.Compare(genstr,lic,true) == 0;
	}
		
	public static userInformation RetrieveUserInfo( string lic )
	{
		// Extract person's name enclosed in square brackets from the serial number
		userInformation ui = new userInformation();
		ui.valid = false;
		// The first bracket of each kind is used; "]x[" is rejected by rsb < lsb, while "[]"
		// passes with empty info.
		int lsb = lic.IndexOf(leftSquareBracket);
		int rsb = lic.IndexOf(rightSquareBracket);
		if(lsb == -1 || rsb == -1 || rsb < lsb) return ui;
		ui.info = lic.Substring(lsb+1,rsb-lsb-1);
		// A found bracket means lic is not empty, so the first character always exists.
		ui.productCode = lic.Substring(0,1);
		ui.valid = true;

		return ui;
	}
	
    public static string GenerateLicense( string to_enc, string productCode)
    {	
    	// Hash and format a user's name into a serial number with embedded opening and closing
    	// square brackets around the user's name
        MD5 md5Hasher = MD5.Create();
        byte[] hashed = md5Hasher.ComputeHash(Encoding.Default.GetBytes(salt + productCode + to_enc));
        int[] intHashed = new int[16];
        int i;
        for (i = 0; i < 16; ++i)
        {
            intHashed[i] = hashed[i];
            // Each hash byte becomes a digit from 0 to 9, for example 200 gives 0 and 37 gives 7.
            intHashed[i] = intHashed[i] % 10;			
        }
        StringBuilder sB = new StringBuilder();
        sB.Append(productCode);
        sB.Append(intHashed[0]);
        sB.Append(intHashed[1]);
        sB.Append(intHashed[2]);
		sB.Append("-");
        sB.Append(intHashed[3]);
        sB.Append(intHashed[4]);
        sB.Append(intHashed[5]);
        sB.Append(intHashed[6]);
        sB.Append(leftSquareBracket);
        sB.Append(to_enc);
        sB.Append(rightSquareBracket);
        sB.Append(intHashed[7]);
        // Bytes 8 and 9 share one digit, for example 7 and 5 give 2, so the key has the form code,
        // three digits, dash, four digits, [name], four digits, dash, four digits.
        sB.Append((intHashed[8] + intHashed[9]) % 10);
        sB.Append(intHashed[10]);
        sB.Append(intHashed[11]);
        sB.Append("-");
        sB.Append(intHashed[12]);
        sB.Append(intHashed[13]);
        sB.Append(intHashed[14]);
        sB.Append(intHashed[15]);
        
        return sB.ToString();
    }
	
}
