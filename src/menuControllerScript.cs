/*
 * Runs the game's on-screen menus as one shared controller: the main menu, the numbered secondary
 * dialogs, the maze and difficulty selection windows, the tutorial and maze editor side panels,
 * the music, speed and pause buttons, and the fade-in win and lose screens. Any dialog is shown by
 * storing its slot in secondaryMenuIndex and then calling ShowSecondaryMenu. The first time a menu
 * opens, a coroutine starts that closes it when the player clicks outside it. ResetMenuController
 * is the common way to close a menu: it hides the open one, saves any settings the dialog changed,
 * re-enables the side windows and returns keyboard control. Modal dialogs run as coroutines that
 * wait each frame until CancelDialog clears dialogFocus, then restore the buttons they disabled.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Most state is static, so other scripts read it without a reference; mc holds the instance whose
/// Awake ran last.
/// </summary>
[System.Serializable] public class menuControllerScript : MonoBehaviour {
	
	//Is the menu currently in focus? Disables the game input
	public static bool menuFocus;
	
	//Is the mouse over an object on the menu?
	public static bool mouseOverMenu;
	
	//hold variables
	public static string quitDialogText = "Quit?";
	/// <summary>
	/// ShowMainMenu pairs these texts with the three labels below: Quit and quitDialogText when no
	/// game is running, End and endDialogText while playing, Save and saveDialogText in the maze
	/// editor.
	/// </summary>
	public static string endDialogText = "End game?";
	public static string saveDialogText = "Save?";
	public static string endGameLabelQuit = "Quit";
	public static string endGameLabelPlaying = "End";
	public static string endGameLabelEditor = "Save";
	
	//Menu object
	public GameObject menuObject;
	/// <summary>
	/// Indexed by secondaryMenuIndex; the slot numbers come from the dialog index constants below
	/// and from literal slots used in the code (1 for resolution, 3 for the end-game dialog, 5 for
	/// the version dialog).
	/// </summary>
	public GameObject[] secondaryMenuObjects;
	public GameObject mazeMenuObject;
	public menuButtonScript[] mazeMenus;
	public GUITexture mazeMenuShade;
	public GameObject customMenuObject;
	public menuButtonScript[] customMenus;
	public GUITexture customMenuShade;
	public GameObject gameTitleObject;
	
	//Buttons
	public menuButtonScript mainMenuButton;
	public menuButtonScript screenButton;
	public menuButtonScript gameButton;
	public menuButtonScript gameAcceptButton;
	public mouseOverMenuScript gameDialogBkg;
	public menuButtonScript gameDialogClose;
	public GUIText endGameDialogText;
	public GameObject endGameBox;
	public GameObject quitGameBox;
	public GameObject saveGameBox;
	
	public GUIText resolutionIndicator;
	public menuButtonScript acceptResButton;
	public menuButtonScript incrementResUpButton;
	public menuButtonScript incrementResDownButton;
	public menuButtonScript fullscreenButton;
	public menuButtonScript windowedButton;
	
	public menuButtonScript startButton;
	public startEffectScript startButtonEffect;
	
	public startEffectScript pauseButtonEffect;
	
	public menuButtonScript pauseButton;
	
	public menuButtonScript healthButton;
	
	public menuButtonScript viewButton;
	public startEffectScript viewButtonEffect;
	
	public startEffectScript speedButtonEffect;
	
	public menuButtonScript speedButton;
	
	public menuButtonScript currencyButton;
	
	public menuButtonScript[] musicButtons;
	public GUIText musicIndicator;
	
	public GameObject gameCompleteObject;
	public GameObject gameOverObject;
	public GameObject demoCompleteObject;
	public GameObject demoCompleteBkgObject;
	public GameObject demoObject;
	
	public menuButtonScript licenseDemoButton;
	
	//audio
	public GameObject buttonSourceObject;
	/// <summary>
	/// Shared by both PlayOneShotMenu overloads, so every menu click and hover sound plays at this
	/// volume.
	/// </summary>
	public float buttonSourceVolume = 0.75f;
	public AudioClip enterSound;
	public AudioClip upSound;
	public AudioClip inactiveSound;
	public AudioClip unlockSound;
	
	//Keep track of version indicator so we can update its messaging
	public GUIText[] versionIndicator;
	
	//quick access to my scripts
	public static menuControllerScript mc;
	
	//dialog boxes that need disabling but are not buttons
	public GameObject guideNavNext;
	public GameObject guideNavBack;
	public GameObject guideBackground;
	
	public GameObject modeSelectionBox;
	public GameObject customSelectionBox;
	public GameObject mazeBrowserBox;
	public GameObject mazeUnshareBox;
	
	public Material outlineMat;
	/// <summary>
	/// Set in Start to a new black material made from outlineMat, and shared statically with other
	/// scripts.
	/// </summary>
	public static Material outlineMaterial;
	
	//private variables
	private bool resMenuShowing = false;
	/// <summary>
	/// -1 means no secondary menu is open; any other value is an index into secondaryMenuObjects.
	/// </summary>
	private int secondaryMenuIndex;
	private bool newVolumeAccepted = false;
	private bool newSensitivityAccepted = false;
	
	/// <summary>
	/// Polled each frame by the modal dialog coroutines; CancelDialog clears it, and every
	/// coroutine waiting on it then resumes.
	/// </summary>
	private bool dialogFocus = false;
	
	/// <summary>
	/// Lets SelectTrack refresh the music buttons only when they are enabled, so a track change
	/// made while they are disabled does not switch them back on.
	/// </summary>
	private bool musicButtonsEnabled = false;
	
	//ID codes for different dialog boxes
	public static int mouseIndex = 2;
	/// <summary>
	/// These indices are slots in secondaryMenuObjects, one for each dialog.
	/// </summary>
	public static int licenseDialogIndex = 4;
	public static int hiscoreDialogIndex = 6;
	public static int unlimitedDialogIndex = 7;
	
	/// <summary>
	/// Guide pages fill the consecutive slots from firstGuidePage to lastGuidePage, and the page
	/// being shown is itself the secondary menu index.
	/// </summary>
	public static int firstGuidePage = 8;
	public static int lastGuidePage = 14;
	private int currentGuidePage;
	
	private int currentTutorialPage = 0;
	
	public static int tutorialDialogIndex = 15;
	
	public static int errorDialogIndex = 16;
	public static int shareDialogIndex = 17;
	public static int mazeBrowserIndex = 18;
	public static int resetEditorMazeDialogIndex = 19;
	public static int emptyEditorMazeDialogIndex = 20;
	public static int confirmShareDialogIndex = 21;
	
	/// <summary>
	/// Not assigned in this class, so it keeps the default value of 0 unless set from outside.
	/// </summary>
	public static int audioIndex;
	
	//Hide the menu if user clicks outside of it
	private int hideMenuOnMouseClickIndex = 0;
	
	//For fades time of the panels
	public static float menuFadeTime = 1.0f;
	
	//To auto-launch the unlimted menu
	public static int unlimitedModeIndex = 2;
	/// <summary>
	/// Wave modes passed to sceneControllerScript.LoadMaze: originalModeIndex for ordered waves,
	/// unlimitedModeIndex, and this one for the maze editor.
	/// </summary>
	public static int editorModeIndex = 3;
	
	//Where the menu button is always located on screen (i.e. PLAY/PAUSE button)
	public static float menuScreenCenter = 0.453125f;
	public static float buttonHeight = 50f;
	public static float textFieldHeight = 40f;
	public static float messageDisplayTime = 0.7f;
	public static float menuTransitionTime = 0.35f;
	private int numTutorialPages;
	
	public GameObject tutorialObject;
	public GameObject[] tutorialPages;
	public menuButtonScript[] tutorialNavigation;
	public GUITexture tutorialMenuShade;
	public GameObject tutorialBkgObj;
	public GameObject tutorialTowerView;
	
	public GameObject editorMaxObject;
	public GUITexture editorMaxMenuShade;
	public GameObject editorMaxBkgObj;
	public GUITexture editorMinMenuShade;
	public menuButtonScript[] editorMenuButtons;
	public GameObject editorCollapseObj;
	public menuButtonScript editorCollapseButton;
	public GUITexture[] editorCollapseGraphics;
	public static bool editorWindowCollapsed = false;
	
	public GameObject difficultyMaxObject;
	public GUITexture difficultyMaxMenuShade;
	public GameObject difficultyMaxBkgObj;
	public GUITexture difficultyMinMenuShade;
	public menuButtonScript[] difficultyMenuButtons;
	public GameObject difficultyCollapseObj;
	public menuButtonScript difficultyCollapseButton;
	public GUITexture[] difficultyCollapseGraphics;
	public static bool difficultyWindowCollapsed = false;
	public static int difficultyMode; //0 Normal, 1 Hard
	
	/// <summary>
	/// Written by RememberCurrentTrack and played again by SelectTrackFromMemory, so a temporary
	/// track change can be undone.
	/// </summary>
	private int previouslySelectedTrack;
	public static bool muteMusic;
	
	private bool madeSelection = false; //resets menu after the user has made a selection
	
//===================================================================================	
	
public void Awake () {
	// Publishes this instance as the static mc and returns every menu flag to its closed state, so
	// a newly loaded scene starts with no menu open.
	mc = this;
	menuFocus = false;
	secondaryMenuIndex = -1;
	
	//reset reference variant
	hideMenuOnMouseClickIndex = 0;
	
	//reset data copies on menu opening for use if cancel hit
	newVolumeAccepted = false;
	newSensitivityAccepted = false;
	
	// Reopens the guide at the last page saved by GuideNavigation, or at the first page if none
	// has been saved.
	currentGuidePage = PlayerPrefs.GetInt("guidePage",firstGuidePage);
	
	//update version
	UpdateVersionIndicator();
	
	numTutorialPages = tutorialPages.Length;
	
	madeSelection = false;
	
	// The mute flag is taken from the mute track's playing state, so it matches the music that is
	// already playing.
	muteMusic = gameControllerScript.IsTrackPlaying(gameControllerScript.muteTrack);
	
	editorWindowCollapsed = false;
	
	customMazeMenu = false;
	
	// Loads the saved difficulty and collapse state; the difficulty defaults to 1 when no
	// preference is stored.
	GetDifficultyParameters();
}

public void Start() {
	// Instantiating gives a separate material, so changing its colour here does not change the
	// outlineMat asset.
	outlineMaterial = (Material)Instantiate(outlineMat);
	outlineMaterial.color = Color.black;	
}

//=================================================================================
// GENERAL MENU

//Updates the version indicator for this game
public void UpdateVersionIndicator() {
	string vString = null;
	// Leaves the labels unchanged when no game controller exists yet; otherwise every indicator
	// gets the same text, prefixed with Trial in demo mode.
	if (gameControllerScript.gc) {
		if (gameControllerScript.demo) vString = "Trial Version "+gameControllerScript.gc.version;
		else vString = "Version "+gameControllerScript.gc.version;
		for (int i=0;i<versionIndicator.Length;i++) versionIndicator[i].text = vString;
	}
}

//Default mouseover sounds
public void MouseEnterSound()	{PlayOneShotMenu(enterSound);}
/// <summary>
/// Inactive buttons still respond to the click, but with a different sound.
/// </summary>
public void MouseUpSound(bool buttonActive) {
	if (buttonActive) PlayOneShotMenu(upSound);
	else PlayOneShotMenu(inactiveSound);
}

/// <summary>
/// Both overloads hand the clip to gameControllerScript.PlayOneShotDestroy with the shared button
/// volume and source object; the second also passes a pitch.
/// </summary>
public void PlayOneShotMenu(AudioClip theClip) {gameControllerScript.PlayOneShotDestroy(theClip,buttonSourceVolume,buttonSourceObject,1);}
public void PlayOneShotMenu(AudioClip theClip,float thePitch) {gameControllerScript.PlayOneShotDestroy(theClip,buttonSourceVolume,thePitch,buttonSourceObject,1);}

//Function called when closing the menu.
public void ResetMenuController() {
	// Clearing menuFocus first ends the HideMenuOnMouseClick loop. After that, whichever menu is
	// open (main or secondary) is hidden and the side windows that ShowMenuCheck disabled are
	// turned back on.
	menuFocus = false;
	if (secondaryMenuIndex==-1) ShowMainMenu(false);
	else ResetSecondaryMenu();
	UpdateOpenWindows(true);
	
	//Allow keyboard movements now that the menu is gone.
	sceneControllerScript.allowKeyboard = true;
}

//Objects that need to open and close with the menu
public void UpdateOpenWindows(bool state) {
	// During play only one side panel exists: the tutorial panel when notTutorial is false,
	// otherwise the editor panel in the maze editor. Before a game starts, the maze selection and
	// difficulty windows are the ones affected.
	if (sceneControllerScript.playing) {
		if (!sceneControllerScript.notTutorial) EnableTutorialMenu(state);
		else if (sceneControllerScript.mazeEditor) EnableEditorMenu(state);
	}
	else {EnableMazeMenu(state);EnableDifficultyMenu(state);}	
}

//Have to reset the various secondary menu types
public void ResetSecondaryMenu() {
	// Requires a secondary menu to be open, because ShowSecondaryMenu indexes secondaryMenuObjects
	// with secondaryMenuIndex and -1 would throw. The guide branch passes false twice, so
	// GuideNavigation hides the arrows without saving the page. Closing the audio or mouse dialog
	// saves its settings.
	ShowSecondaryMenu(false);
	if (secondaryMenuIndex==currentGuidePage) GuideNavigation(false,false);
	else if (secondaryMenuIndex==audioIndex) AcceptAudio();
	else if (secondaryMenuIndex==mouseIndex) AcceptMouse();
	
	// Reset only after the hide and the branch checks, because both need the old index.
	secondaryMenuIndex = -1;
}

//ACTIVATE/DEACTIVATE menu and other tower buttons
public void EnableMenuButton(bool state) {
	mainMenuButton.ButtonActive(state);
	// Disabling the menu button while a menu is open also closes that menu, so it cannot be left
	// open with no button to close it.
	if (state==false && menuFocus) ResetMenuController();
}

public void EnableViewButton(bool state) {
	// Skips the call when the button is already in the requested state.
	if (viewButton.buttonActive!=state) viewButton.ButtonActive(state);
}

public void EnableMazeMenu(bool state) {
	// Does nothing unless one of the two maze menus is visible. A shade texture covers the visible
	// menu while its buttons are disabled.
	if ((mazeMenuObject.active) || (customMenuObject.active)) {
		mazeMenuShade.enabled = !state && mazeMenuObject.active;
		customMenuShade.enabled = !state && customMenuObject.active;
		// Mouse-over tracking is switched on before the buttons activate and switched off only
		// after they deactivate, so it is never active on buttons that are disabled.
		if (state) ChangeMazeMenuMouseOver(true);
		
		// In demo mode only standard menu buttons 1, 4 and 5 follow the requested state, buttons
		// 0, 2 and 3 stay disabled, and the license button follows the state as well.
		if (gameControllerScript.demo) {
			if (mazeMenuObject.active) {
				mazeMenus[0].ButtonActive(false);
				mazeMenus[1].ButtonActive(state);
				mazeMenus[2].ButtonActive(false);
				mazeMenus[3].ButtonActive(false);
				mazeMenus[4].ButtonActive(state);
				mazeMenus[5].ButtonActive(state);
			}
			licenseDemoButton.ButtonActive(state);
		}
		else SetButtonsActiveState(mazeMenuObject,mazeMenus,state);
		
		SetButtonsActiveState(customMenuObject,customMenus,state);
		
		if (!state) ChangeMazeMenuMouseOver(false);
	}
}

public void SetButtonsActiveState(GameObject parentObject,menuButtonScript[] buttonList,bool state) {
	// Does nothing when the parent object is hidden, so hidden buttons are not changed.
	if (parentObject.active) for (int i=0;i<buttonList.Length;i++) buttonList[i].ButtonActive(state);
}

public void ChangeMazeMenuMouseOver(bool state) {
	// Only the visible menu's buttons change; the license button changes every time.
	if (mazeMenuObject.active) foreach (menuButtonScript item in mazeMenus) item.affectMouseOverMenu = state;
	if (customMenuObject.active) foreach (menuButtonScript item in customMenus) item.affectMouseOverMenu = state;
	licenseDemoButton.affectMouseOverMenu = state;
}

//Start button
public void EnableStartButton(bool state) {
	startButtonEffect.Activate(state);
	startButton.ButtonActive(state);
	// The countdown runs only outside the tutorial: enabling the start button starts
	// Countdown.cd's coroutine and disabling it stops the countdown.
	if (sceneControllerScript.notTutorial) {
		if (state) {
			Countdown.cd.StartCoroutine(Countdown.cd.CountDown());
		}
		else Countdown.cd.StopCountDown();
	}
}

public void EnableMusicButtons(bool state) {
	// The flag is stored first so that SelectTrack knows whether to refresh these buttons later.
	musicButtonsEnabled = state;
	if (state) {
		musicIndicator.material.color = menuButtonScript.deselectedColor;
		// Each track button is enabled only when its own track is not already playing. The easy
		// track is also blocked while the intro track plays, and the normal track while the
		// user-maze track plays.
		musicButtons[MazeGenerator.easyMazeIndex].ButtonActive(!gameControllerScript.IsTrackPlaying(MazeGenerator.easyMazeIndex) && !gameControllerScript.IsTrackPlaying(gameControllerScript.introTrack));
		musicButtons[MazeGenerator.normalMazeIndex].ButtonActive(!gameControllerScript.IsTrackPlaying(MazeGenerator.normalMazeIndex) && !gameControllerScript.IsTrackPlaying(MazeGenerator.userMazeIndex));
		// The hard and impossible tracks are never available in demo mode.
		musicButtons[MazeGenerator.hardMazeIndex].ButtonActive(!gameControllerScript.IsTrackPlaying(MazeGenerator.hardMazeIndex) && !gameControllerScript.demo);
		musicButtons[MazeGenerator.impossibleMazeIndex].ButtonActive(!gameControllerScript.IsTrackPlaying(MazeGenerator.impossibleMazeIndex) && !gameControllerScript.demo);
		
		// Slot 4 is the mute button; it is disabled while the mute track is the one playing.
		musicButtons[4].ButtonActive(!gameControllerScript.IsTrackPlaying(gameControllerScript.muteTrack));
		
			
	}
	else {
		// Disabling greys out the indicator and turns off every music button, whatever the track.
		musicIndicator.material.color = menuButtonScript.disabledColor;
		for (int i=0;i<musicButtons.Length;i++) musicButtons[i].ButtonActive(false);
	}
}

public void EnableCurrencyButton(bool state) {currencyButton.ButtonActive(state);}

public void EnableHealthAndPause(bool state) {
	// The speed button is switched together with the pause and health buttons.
	pauseButton.ButtonActive(state);
	healthButton.ButtonActive(state);
	speedButton.ButtonActive(state);
}

//Main Menu
public void ShowMainMenu(bool state) {
	menuObject.SetActiveRecursively(state);
	madeSelection = true; //don't let the hideMenuOnMouseClick function imediately 
	ShowMenuCheck(state);
	
	// The main menu's game button and its confirmation box depend on context: Save in the editor,
	// End during play, Quit before a game starts.
	if (state) {
		if (sceneControllerScript.playing) {
			if (sceneControllerScript.mazeEditor) SetGameButtonIndicators(endGameLabelEditor,saveGameBox,saveDialogText);
			else SetGameButtonIndicators(endGameLabelPlaying,endGameBox,endDialogText);
		}
		else SetGameButtonIndicators(endGameLabelQuit,quitGameBox,quitDialogText);
	}
}

public void SetGameButtonIndicators(string menuLabel,GameObject go,string bkgLabel) {
	// The menu button, the dialog background, the accept button and the close button are all
	// pointed at the same box, so any of them opens or closes that one confirmation.
	gameButton.SetText(menuLabel);
	gameButton.displayBox = go;
	
	gameDialogBkg.displayBox = go;
	gameAcceptButton.displayBox = go;
	gameDialogClose.displayBox = go;
	
	endGameDialogText.text = bkgLabel;
}

//Secondary graphical menu that mostly just gets it out of the main menu.
public void ShowSecondaryMenu(bool state) {
	// secondaryMenuIndex must already be set to the target slot before this is called.
	secondaryMenuObjects[secondaryMenuIndex].SetActiveRecursively(state);
	if (state) madeSelection = true; //don't let the hideMenuOnMouseClick function imediately 
	ShowMenuCheck(state);
}

public void ShowMenuCheck(bool state) {
	//If the menu is activating for the first time, start the system to allow quick exit on a mouse click
	if (state) {
		// Side windows are disabled while any menu is showing, so their buttons cannot be clicked
		// through the menu.
		UpdateOpenWindows(false);
		// Only the first opening starts the click-off watcher, because the watcher sets menuFocus
		// itself. Callers that set menuFocus before showing a dialog get a dialog that an outside
		// click does not close.
		if (!menuFocus) StartCoroutine(HideMenuOnMouseClick());
	}
}

public void ShowMazeSelectionMenu(bool state) {
	ActivateMazeMenu(state);
	ShowDifficultyWindow(state);
}

public void ActivateMazeMenu(bool state) {
	// customMazeMenu decides which of the two maze menus appears; the other one is always hidden.
	mazeMenuObject.SetActiveRecursively(!customMazeMenu && state);
	customMenuObject.SetActiveRecursively(customMazeMenu && state);
	gameTitleObject.SetActiveRecursively(state);
	demoObject.SetActiveRecursively(gameControllerScript.demo && state);
	if (mazeMenuObject.active) {
		// Showing the standard maze menu starts the credits box routine; in demo mode its buttons
		// are then re-enabled, because activating the objects does not apply the demo
		// restrictions.
		if (sceneControllerScript.sc) sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.CreditsBoxRoutine());
		if (gameControllerScript.demo) EnableMazeMenu(true);
	}
	// Switching to the custom menu stops the credits routine, passing the custom selection box.
	if (customMenuObject.active && sceneControllerScript.sc) sceneControllerScript.sc.StopCreditsBoxRoutine(customSelectionBox);
}

public static int originalModeIndex = 0;

//maze title menu swapping
public static bool customMazeMenu = false;

public void ShowCustomMenu() {
	// Both switches set the flag before calling ActivateMazeMenu, because that method reads it.
	customMazeMenu = true;
	ActivateMazeMenu(true);	
}

public void BackToMazeMenu() {
	customMazeMenu = false;
	ActivateMazeMenu(true);
}

//Hides the menu if the user clicks off of it
public IEnumerator HideMenuOnMouseClick() {
	// The mouse-over state from the frame before is also checked, so a click made just as the
	// pointer leaves the menu does not count as outside.
	bool mouseOverMenuLastFrame = mouseOverMenu;
	menuFocus = true;
	// Each run takes a new number; an older loop whose number no longer matches ends on its next
	// frame, so at most one watcher runs at a time.
	hideMenuOnMouseClickIndex++;
	int callIndex = hideMenuOnMouseClickIndex;
	while (menuFocus && hideMenuOnMouseClickIndex==callIndex) {
		// A release counts only when the pointer was off the menu this frame and the frame before,
		// when no selection was made this frame, and when it falls inside the main camera's pixel
		// rectangle but outside both the top and bottom GUI bars.
		if (Input.GetButtonUp("Fire1") && !mouseOverMenuLastFrame && !mouseOverMenu && !madeSelection) 
			if (sceneControllerScript.mainCamera.pixelRect.Contains(Input.mousePosition) &&
				!(sceneControllerScript.sc.topGUI.currentPixRect.Contains(Input.mousePosition)) &&
				!(sceneControllerScript.sc.bottomGUI.currentPixRect.Contains(Input.mousePosition))
				)
					ResetMenuController();
		// The flag set by ShowMainMenu or ShowSecondaryMenu lasts one frame, so the click that
		// opened the menu cannot close it straight away.
		madeSelection = false;
		mouseOverMenuLastFrame = mouseOverMenu;
		yield return null;
	}
}

//Return to Main Menu
public void MainMenu() {
	// The menu button works as a toggle: it closes the main menu, steps back from a secondary menu
	// to the main menu, or opens the main menu when nothing is showing.
	if (menuFocus) {
		if (secondaryMenuIndex==-1) ResetMenuController();
		else {
			ResetSecondaryMenu();
			ShowMainMenu(true);
		}
	}
	else ShowMainMenu(true);
}

public void ToggleHealth() {
	// Cycles through the three display modes, for example 2 becomes (2+1)%3 = 0, and then applies
	// the new mode to every enemy that is still alive.
	Healthbar.showing = ((Healthbar.showing + 1) % 3);
	
	foreach (object item in enemyListScript.enemyList) {
		Pathwalk pw = (Pathwalk)item;
		// Entries that are null or dead are skipped, because their health bars may no longer
		// exist.
		if (pw != null && pw.objectAlive) {
			pw.healthbar.ToggleHealth(Healthbar.showing);
		}
	}
}

public void UserPause() {sceneControllerScript.sc.UserPause();}

public void UpdatePauseButton(bool state) {
	pauseButtonEffect.Activate(state);
	// When the pause state is true the game is paused, so the button offers PLAY.
	if (state) pauseButton.SetText("PLAY");
	else pauseButton.SetText("PAUSE");
}

public void EndGameDialog() {
	ShowMainMenu(false);
	// Slot 3 holds the end-game confirmation, whose label and text were set earlier by
	// ShowMainMenu.
	secondaryMenuIndex = 3;
	ShowSecondaryMenu(true);
}

public void EndGame() {
	// The menu is closed before the game ends. An editor maze is repaired and saved before the end
	// routine starts, and outside a game this button quits the application.
	ResetMenuController();
	if (sceneControllerScript.playing) {
		if (sceneControllerScript.mazeEditor) {
			MazeGenerator.RepairMazeEnds();
			MazeGenerator.SaveEditorMaze();
		}
		if (sceneControllerScript.sc) sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.EndGame());
	}
	else {
		if (sceneControllerScript.sc) sceneControllerScript.sc.StopCreditsBoxRoutine(quitGameBox);
		if (gameControllerScript.gc) gameControllerScript.gc.QuitGame();
	}
}

//================================================
//Resolution functions
public void ResolutionSettings() {
	// ScreenMethods.Initialize must run before DisplayNewResolution, which reads the pending
	// next-resolution values it sets.
	ShowMainMenu(false);
	secondaryMenuIndex = 1;
	ShowSecondaryMenu(true);
	
	ScreenMethods.Initialize();

	DisplayNewResolution();
}

public void DisplayNewResolution() {
	// Redraws only while the resolution dialog (slot 1) is open, so calls from IncrementResolution
	// or ToggleFullScreen change nothing on screen otherwise.
	if (secondaryMenuIndex==1) {
		//reset fullscreen and windowed buttons
		fullscreenButton.ButtonActive(!ScreenMethods.nextFullScreen);
		// The button for the mode already chosen is disabled and shows its selected graphic; only
		// the other mode can be clicked.
		fullscreenButton.ShowTextureGraphics(ScreenMethods.nextFullScreen);
		
		windowedButton.ButtonActive(ScreenMethods.nextFullScreen);
		windowedButton.ShowTextureGraphics(!ScreenMethods.nextFullScreen);
		
		// The pending resolution is corrected before it is displayed or compared.
		ScreenMethods.ResolutionCorrection();
		
		// Fullscreen shows width over height; windowed shows only the vertical size, for example
		// "vert" followed by 768.
		if (ScreenMethods.nextFullScreen) resolutionIndicator.text = ScreenMethods.nextPixelRes.width +"\nx" + ScreenMethods.nextPixelRes.height;
		else resolutionIndicator.text = "vert\n"+ScreenMethods.nextPixelRes.height;
		
		// When the display mode stays the same, Accept is enabled only if the size changes; width
		// is compared only in fullscreen. For example, windowed 768 against a current 768 greys
		// out the indicator and disables Accept. A change of display mode always enables Accept.
		if (ScreenMethods.nextFullScreen==Screen.fullScreen) {
			bool condition = (ScreenMethods.nextPixelRes.height != ScreenMethods.pixelRes.height);
			if (ScreenMethods.nextFullScreen) condition = condition || (ScreenMethods.nextPixelRes.width != ScreenMethods.pixelRes.width);
			if (condition) resolutionIndicator.material.color = menuButtonScript.deselectedColor;
			else resolutionIndicator.material.color = menuButtonScript.disabledColor;
			acceptResButton.ButtonActive(condition);
		}
		else {
			resolutionIndicator.material.color = menuButtonScript.deselectedColor;
			acceptResButton.ButtonActive(true);
		}
		
		Resolution[] resolutions = ScreenMethods.GetAppropriateList();
		int closestIndex = ScreenMethods.GetClosestIndex(resolutions);
		
		// Up is disabled at index 0 of the resolution list and down at its last index.
		incrementResUpButton.ButtonActive(closestIndex!=0);
		incrementResDownButton.ButtonActive(closestIndex!=resolutions.Length-1);
	}
}

public void IncrementResolution(int increment) {
	ScreenMethods.IncrementResolution(increment);
	DisplayNewResolution();
}

public void ToggleFullScreen() {
	ScreenMethods.ToggleFullScreen();
	DisplayNewResolution();
}

//this function is called when the user hits the ACCEPT button
public void AcceptResolution() {
	//save prefs, change screen
	gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.WindowedCorrectionRoutine());
}

//for opening help files when necessary
public void OpenURLInBrowser(string pageURL) {
	ScreenMethods.Initialize();
	
	// A browser cannot open over a fullscreen game, so a pending fullscreen setting is switched to
	// windowed and applied before the URL opens.
	if (ScreenMethods.nextFullScreen) {
		ScreenMethods.nextFullScreen = false;
		gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.WindowedCorrectionRoutine());
	}
	
	Application.OpenURL(pageURL);
}

//====================================================================================
//Audio
public void AudioDialog() {
	ShowMainMenu(false);
	// The audio dialog has no literal slot and uses whatever audioIndex holds.
	secondaryMenuIndex = audioIndex;
	ShowSecondaryMenu(true);
}

public void AcceptAudio() {
	// Called when the audio dialog closes, so volume changes are saved to preferences only then.
	PlayerPrefs.SetFloat("volume",gameControllerScript.audioVolume);
	PlayerPrefs.SetFloat("music",gameControllerScript.musicVolume);
}

public void MouseDialog() {
	ShowMainMenu(false);
	secondaryMenuIndex = mouseIndex;
	ShowSecondaryMenu(true);
}

public void AcceptMouse() {
	// Called when the mouse dialog closes, and saves the current look sensitivity.
	PlayerPrefs.SetFloat("sensitivity",accelLookScript.sensitivity);
}

public void GuideDialog() {
	ShowMainMenu(false);
	// Opens at the remembered guide page, with the back and next arrows hidden on the first and
	// last pages.
	secondaryMenuIndex = currentGuidePage;
	ShowSecondaryMenu(true);
	
	//update navigation
	
	GuideNavigation(currentGuidePage!=firstGuidePage,currentGuidePage!=lastGuidePage);
	
}

public void GuideNavigation(bool back,bool next) {
	guideNavBack.SetActiveRecursively(back);
	guideNavNext.SetActiveRecursively(next);
	guideBackground.SetActiveRecursively(back || next);
	// The page is saved only while navigation is visible; the false, false call from
	// ResetSecondaryMenu hides the arrows without a save.
	if (back || next) PlayerPrefs.SetInt("guidePage",currentGuidePage);
}

public void GuidePage(int dir) {
	ShowSecondaryMenu(false);
	// The step is clamped to one page, so a dir of 3 still moves forward only one page; the range
	// is kept only because the arrows are hidden at both ends.
	currentGuidePage += Mathf.Clamp(dir,-1,1);
	secondaryMenuIndex = currentGuidePage;
	ShowSecondaryMenu(true);
	
	//update navigation
	GuideNavigation(currentGuidePage!=firstGuidePage,currentGuidePage!=lastGuidePage);
}
//==================================================================
//LOAD MAZE
public void LoadMaze() {
	// Menu, music and currency buttons are disabled, and menuFocus is set before any dialog opens,
	// so an outside click does not start or close anything while a maze loads.
	EnableMenuButton(false);
	EnableMusicButtons(false);
	EnableCurrencyButton(false);
	menuFocus = true;
	
	// The tutorial and user mazes skip the mode choice and always load in unlimited mode.
	if ((sceneControllerScript.currentMazeIndex==MazeGenerator.tutorialMazeIndex) || (sceneControllerScript.currentMazeIndex==MazeGenerator.userMazeIndex)) {
		ShowMazeSelectionMenu(false);
		if (sceneControllerScript.sc) sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.LoadMaze(unlimitedModeIndex));
	}
	else if ((highScoreScript.mazeComplete[sceneControllerScript.currentMazeIndex]) || (Input.GetKey("u") && Application.isEditor)) {
		highScoreScript.mazeComplete[sceneControllerScript.currentMazeIndex] = true;
	
		secondaryMenuIndex = unlimitedDialogIndex;
		sceneControllerScript.ButtonDisplayBox(modeSelectionBox);
		ShowSecondaryMenu(true);
	}
	else {
		// A maze not yet completed loads in ordered-wave mode with no dialog.
		ShowMazeSelectionMenu(false);
		if (sceneControllerScript.sc) sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.LoadMaze(originalModeIndex));
	}
}

public void LoadOrderedWaves() {LoadMazeFromDialog(originalModeIndex);}
public void LoadUnlimitedWaves() {LoadMazeFromDialog(unlimitedModeIndex);}

public void LoadMazeFromDialog(int waveMode) {
	// Closes the mode dialog before the load starts, and clears the display box that LoadMaze set.
	ResetSecondaryMenu();
	sceneControllerScript.ButtonDisplayBox(null);
	ShowMazeSelectionMenu(false);
	sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.LoadMaze(waveMode));
}

public void CloseModeDialog() {
	// Re-enables the buttons that LoadMaze disabled when the mode dialog is cancelled instead of
	// used.
	sceneControllerScript.ButtonDisplayBox(null);
	EnableMenuButton(true);
	EnableMusicButtons(true);
	EnableCurrencyButton(true);
	ResetMenuController();
}

//==================================================================
//MAZE BROWSER
public void BrowseMazeDialog() {
	// The browser replaces the maze selection windows; menuFocus is set first, so clicking off the
	// browser does not close it.
	ShowMazeSelectionMenu(false);
	sceneControllerScript.SwapDisplayBox(mazeBrowserBox);
	EnableMenuButton(false);
	EnableCurrencyButton(false);
	menuFocus = true;
	secondaryMenuIndex = mazeBrowserIndex;
	ShowSecondaryMenu(true);
}

//turn on main menu and disable secondary menu
public void CloseMazeBrowser() {
	// The opposite of BrowseMazeDialog: closes the browser and brings back the selection windows
	// and buttons.
	ResetMenuController();
	ShowMazeSelectionMenu(true);
	EnableMenuButton(true);
	EnableCurrencyButton(true);
}

public void IncrementBrowserPage(int dir) {if (mazeBrowser.mb) mazeBrowser.mb.IncrementBrowserPage(dir);}

public void PlayFromBrowser(int browserPos) {
	// Reads the map, name and colour lists at the same position, so these parallel lists must stay
	// aligned.
	if (sceneControllerScript.sc) sceneControllerScript.sc.LoadMazeInfo(mazeBrowser.mazeMapList[browserPos],mazeBrowser.mazeNameList[browserPos],mazeBrowser.mazeColorList[browserPos]);
	CloseMazeBrowser();
}

public void ToggleUserOnly() {if (mazeBrowser.mb) mazeBrowser.mb.ToggleUserOnly();}


public void UnshareFromBrowser(int browserPos) {
	// Starts the unshare in the browser and then shows the confirmation box; confirming or
	// cancelling below returns to the browser box.
	if (mazeBrowser.mb) mazeBrowser.mb.UnshareMaze(browserPos);
	sceneControllerScript.SwapDisplayBox(mazeUnshareBox);
}

public void ConfirmUnshareMaze() {
	if (mazeBrowser.mb) mazeBrowser.mb.StartCoroutine(mazeBrowser.mb.ConfirmUnshareMaze());
	sceneControllerScript.SwapDisplayBox(mazeBrowserBox);
}

public void CancelUnshareMaze() {
	if (mazeBrowser.mb) mazeBrowser.mb.CancelUnshareMaze();
	sceneControllerScript.SwapDisplayBox(mazeBrowserBox);
}

public void SortBrowserBy(int op) {if (mazeBrowser.mb) mazeBrowser.mb.ReloadBrowser(op);}



//==================================================================
//MAZE EDITOR
public void StartMazeEditor() {
	//Lost menu focus on this one - SCENE CONTROLLER
	ShowMazeSelectionMenu(false);
	sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.LoadMaze(editorModeIndex));
}

public void StartWave() {sceneControllerScript.startWave = false;}
//=====================================
//Music Selection
public void SelectTrackButton(int trackIndex) {
	// muteMusic becomes true only when the mute track is chosen; any other track clears it.
	muteMusic = trackIndex==gameControllerScript.muteTrack;
	SelectTrack(trackIndex);
}

public void SelectTrack(int trackIndex) {
	if (gameControllerScript.gc) gameControllerScript.gc.StartCoroutine(gameControllerScript.gc.SelectTrack(trackIndex));
	// Refreshes the buttons so the newly chosen track's button turns inactive.
	if (musicButtonsEnabled) EnableMusicButtons(true);
}

public void RememberCurrentTrack() {previouslySelectedTrack = gameControllerScript.currentMusicTrack;}
public void SelectTrackFromMemory() {SelectTrack(previouslySelectedTrack);}

public void ProgramMusicButton(int buttonIndex,int trackIndex) {
	// An index at or beyond the array length is ignored.
	if (buttonIndex<musicButtons.Length)
		musicButtons[buttonIndex].argument = trackIndex;
}

//Tower view
public void ResetView() {sceneControllerScript.sc.StartCoroutine(sceneControllerScript.sc.ResetPivot(true));}

//==================================================================
//WIN/LOSE SCRENNS
public IEnumerator GameCompleteScreen() {
	// The complete screen holds for two fade periods and fades out over five.
	yield return StartCoroutine(FadeScreenControl(gameCompleteObject,2,5));
}

public IEnumerator GameOverScreen() {
	yield return StartCoroutine(FadeScreenControl(gameOverObject,2,2));
}

public IEnumerator GameDemoCompleteScreen() {
	// The background fade is not waited on, so both objects fade together and the coroutine ends
	// with the foreground one.
	StartCoroutine(FadeScreenControl(demoCompleteBkgObject,10,3));
	yield return StartCoroutine(FadeScreenControl(demoCompleteObject,10,3));
}

public IEnumerator FadeScreenControl(GameObject fadeObject,float displayFactor,float fadeFactor) {
	fadeObject.active = true;
	GUITexture tex = fadeObject.guiTexture;
	if (tex) {
		yield return StartCoroutine(FadeScreen(tex,displayFactor,fadeFactor));
	}
	else yield return new WaitForSeconds(fadeFactor*menuFadeTime);
	// Without a GUITexture the object is simply shown for fadeFactor fade periods and then hidden.
	fadeObject.active = false;
	
	// An extra menuFadeTime pause follows before the caller's coroutine resumes. With menuFadeTime
	// at 1, GameOverScreen runs 1 s fade in, 2 s hold, 2 s fade out and then 1 s of wait.
	yield return new WaitForSeconds(menuFadeTime);
}

public IEnumerator FadeScreen(GUITexture tex,float displayFactor,float fadeFactor) {
	float t;
	float timer = 0;
	Color col;
	while (timer < menuFadeTime) {
		timer += Time.deltaTime;
		// Alpha rises over one menuFadeTime from t = 0 to 1, scaled to a maximum of 0.5 through
		// RenteRa.EaseOut.
		t = Mathf.InverseLerp(0,menuFadeTime,timer);
		
		//turn on and calm
		//alpha swings from 0 to .5
		col = tex.color;
		col.a = .5f*(RenteRa.EaseOut(t));
		tex.color = col;
		yield return null;
	}
	// The hold lasts displayFactor fade periods.
	yield return new WaitForSeconds(displayFactor*menuFadeTime);
	
	// The fade-out timer counts down over fadeFactor periods, so t falls from 1 toward 0;
	// InverseLerp clamps t to 0 when the timer goes below zero.
	timer = fadeFactor*menuFadeTime;
	while (timer > 0) {
		timer -= Time.deltaTime;
		t = Mathf.InverseLerp(0,fadeFactor*menuFadeTime,timer);
		
		//alpha swings from .5 back to 0
		col = tex.color;
		col.a = .5f*(RenteRa.EaseOut(t));
		tex.color = col;
		yield return null;
	}
}


//=====================================
//LICENSE FUNCTIONS

public void EnteredValidLicense(string lic) {
	// The license is stored and demo mode switched off before the version text updates, so the
	// text loses its Trial prefix. CancelDialog then ends the wait in EnableLicenseInput.
	PlayerPrefs.SetString("License",lic);
	gameControllerScript.demo = false;
	UpdateVersionIndicator();
	PlayOneShotMenu(unlockSound);
	CancelDialog();
}
public void EnterDemoMode() {CancelDialog();}

public IEnumerator EnableLicenseInput() {
	secondaryMenuIndex = licenseDialogIndex;
	ShowSecondaryMenu(true);
	dialogFocus = true;
	while (dialogFocus) yield return null;
	// Uses a full reset because this dialog runs on its own and not from an open main menu.
	ResetMenuController();
}

public IEnumerator UserLicenseDialog() {
	// Disables the main buttons around the license dialog and restores them after the dialog
	// coroutine finishes.
	EnableMenuButton(false);
	EnableMusicButtons(false);
	EnableCurrencyButton(false);
	menuFocus = true;
	yield return StartCoroutine(EnableLicenseInput());
	EnableMenuButton(true);
	EnableMusicButtons(true);
	EnableCurrencyButton(true);
}

public void RemindLater() {
	gameControllerScript.remindLater = true;
	CancelDialog();
}

public void SkipThisVersion() {
	// The latest version is stored before the reminder flag is set, and the dialog then closes
	// through RemindLater.
	PlayerPrefs.SetString("Version",gameControllerScript.latestVersion);
	RemindLater();
}

public IEnumerator EnableVersionDialog() {
	// Slot 5 holds the version notice dialog.
	secondaryMenuIndex = 5;
	ShowSecondaryMenu(true);
	
	dialogFocus = true;
	while (dialogFocus) yield return null;
	// Unlike ResetMenuController this leaves menuFocus, the side windows and keyboard control as
	// they are.
	ResetSecondaryMenu();
}

//tutorial
public IEnumerator TutorialDialog() {
	secondaryMenuIndex = tutorialDialogIndex;
	ShowSecondaryMenu(true);
	
	dialogFocus = true;
	while (dialogFocus) yield return null;
	ResetSecondaryMenu();
}

public void SkipTutorial() {
	// Clears the first-launch flag and closes the tutorial dialog by ending its wait.
	gameControllerScript.firstLaunch = false;
	CancelDialog();
}

public void ToggleTimeScale() {
	// The flag is flipped before the label and time scale update, so both use the new value.
	gameControllerScript.mouseDoubleTime = !gameControllerScript.mouseDoubleTime;
	UpdateSpeedButtonText(gameControllerScript.mouseDoubleTime);
	gameControllerScript.AdjustTimeScale(gameControllerScript.timeScaleFactor);
}

public void UpdateSpeedButtonText(bool speedOrSlow) {
	speedButtonEffect.Activate(speedOrSlow);
	// The label offers the opposite speed: when double speed is on, it reads SLOW.
	if (speedOrSlow) speedButton.SetText("SLOW");
	else speedButton.SetText("SPEED");
}

public void NextCurrencySymbol() {
	currencyScript.cs.NextCurrencySymbol();
}

//==================================================================
//tutorial things
public void ShowTutorial(bool state) {
	// Showing the tutorial restores the page it was last on.
	tutorialObject.SetActiveRecursively(state);
	if (state) TutorialPage(currentTutorialPage);
}

public void EnableTutorialMenu(bool state) {
		int i;
		// The shade covers the panel while it is disabled; the background object is shown only
		// while it is enabled.
		tutorialMenuShade.enabled = !state;
		tutorialBkgObj.active = state;
	if (state) {
		foreach (menuButtonScript item in tutorialNavigation) {
			item.displayWhenInactive = true;
			item.affectMouseOverMenu = true;
		}
		
		//startup settings for the page icons
		for (i=0;i<numTutorialPages;i++)
			tutorialNavigation[i+1].ButtonActive(i!=currentTutorialPage);
		// tutorialNavigation is laid out as back at 0, one icon per page from 1 to
		// numTutorialPages, next at numTutorialPages+1, then any extra buttons. With 4 pages on
		// page 0, back and icon 1 are off, icons 2 to 4 and next (index 5) are on, and extras
		// start at 6.
		tutorialNavigation[0].ButtonActive(currentTutorialPage!=0);
		tutorialNavigation[numTutorialPages+1].ButtonActive(currentTutorialPage!=numTutorialPages-1);
		
		//anything else active?
		for (i=numTutorialPages+2;i<tutorialNavigation.Length;i++) if (tutorialNavigation[i].gameObject.active) tutorialNavigation[i].ButtonActive(true);
	}
	else {
		foreach (menuButtonScript item in tutorialNavigation) {
			item.ButtonActive(false);
			item.displayWhenInactive = false;
			item.affectMouseOverMenu = false;
		}
	}
}

public void TutorialPage(int page) {
	// Out-of-range pages are clamped: with 4 pages, -1 becomes 0 and 5 becomes 3.
	currentTutorialPage = Mathf.Clamp(page,0,numTutorialPages-1);
	for (int i=0;i<numTutorialPages;i++) tutorialPages[i].SetActiveRecursively(i==currentTutorialPage);
	EnableTutorialMenu(true);
}

public void IncrementTutorialPage(int step) {TutorialPage(currentTutorialPage+step);}

public void ShowFPSTutorial(bool state) {tutorialTowerView.SetActiveRecursively(state);}

public void ResetTutorialPage() {currentTutorialPage = 0;}

public void SetDifficultyParameters() {
	// Saved whenever the difficulty window hides, so the choice and the collapse state carry over
	// to the next session.
	PlayerPrefs.SetInt("difficultyMode",difficultyMode);
	PlayerPrefsX.SetBoolean("difficultyCollapsed",difficultyWindowCollapsed);
}

public void GetDifficultyParameters() {
	difficultyMode = PlayerPrefs.GetInt("difficultyMode",1);
	difficultyWindowCollapsed = PlayerPrefsX.GetBoolean("difficultyCollapsed",false);
}

public void ChangeDifficulty(int theDiff) {
	// Expects exactly two buttons, at 0 and 1; the selected mode's button is disabled and shows
	// its selected graphic.
	difficultyMode = theDiff;
	difficultyMenuButtons[0].ButtonActive(difficultyMode!=0);
	difficultyMenuButtons[1].ButtonActive(difficultyMode!=1);
	
	difficultyMenuButtons[0].ShowTextureGraphics(difficultyMode==0);
	difficultyMenuButtons[1].ShowTextureGraphics(difficultyMode==1);

}

public void ShowDifficultyWindow(bool state) {
	// A collapsed window keeps its full panel hidden; only the collapse tab follows the state.
	if (!difficultyWindowCollapsed) difficultyMaxObject.SetActiveRecursively(state);
	difficultyCollapseObj.SetActiveRecursively(state);
	UpdateDifficultyCollapse();
	if (state) {
		// While the main menu is open the difficulty buttons start disabled, as ShowMenuCheck does
		// for the other side windows.
		if (menuObject.active) EnableDifficultyMenu(false);
	}
	else SetDifficultyParameters();
}

public void CollapseDifficultyWindow() {
	// Toggles between the full panel and the collapsed tab.
	difficultyWindowCollapsed = !difficultyWindowCollapsed;
	difficultyMaxObject.SetActiveRecursively(!difficultyWindowCollapsed);
	UpdateDifficultyCollapse();	
}

public void UpdateDifficultyCollapse() {
	difficultyCollapseButton.ShowTextureGraphics(false);
	// Graphic 0 is used while collapsed and graphic 1 while expanded; the old graphics are hidden
	// before the swap so they do not stay on screen.
	difficultyCollapseButton.textureGraphics = difficultyCollapseGraphics[difficultyWindowCollapsed?0:1];
	difficultyCollapseButton.ShowTextureGraphics(true);
	difficultyCollapseButton.HighlightButton();
	
	if (!difficultyWindowCollapsed) {
		difficultyMenuButtons[difficultyMode].ButtonActive(false);
		difficultyMenuButtons[0].ShowTextureGraphics(difficultyMode==0);
		difficultyMenuButtons[1].ShowTextureGraphics(difficultyMode==1);
	}
}

public void EnableDifficultyMenu(bool state) {
	if (difficultyCollapseObj.active) {
		// The full panel's shade shows whenever the buttons are disabled, and the small shade also
		// shows while collapsed, so the collapsed tab is always covered.
		difficultyMaxMenuShade.enabled = !state;
		difficultyMaxBkgObj.SetActiveRecursively(state && !difficultyWindowCollapsed);
		difficultyMinMenuShade.enabled = !state || difficultyWindowCollapsed;
		if (state) {
			for (int i=0;i<difficultyMenuButtons.Length;i++) if (difficultyMenuButtons[i].gameObject.active) {
				difficultyMenuButtons[i].displayWhenInactive = true;
				difficultyMenuButtons[i].affectMouseOverMenu = true;
				difficultyMenuButtons[i].ButtonActive(true);
			}
			// After enabling every visible button, the selected mode's button is disabled again so
			// it cannot be chosen twice.
			difficultyMenuButtons[difficultyMode].ButtonActive(false);
		}
		else {
			for (int i=0;i<difficultyMenuButtons.Length;i++) if (difficultyMenuButtons[i].gameObject.active) {
				difficultyMenuButtons[i].ButtonActive(false);
				difficultyMenuButtons[i].displayWhenInactive = false;
				difficultyMenuButtons[i].affectMouseOverMenu = false;
			}
		}

	}
}

public void ShowEditorWindow(bool state) {
	// Works like ShowDifficultyWindow, but without saving preferences.
	if (!editorWindowCollapsed) editorMaxObject.SetActiveRecursively(state);
	editorCollapseObj.SetActiveRecursively(state);
	UpdateEditorCollapse();
}

public void CollapseEditorWindow() {
	editorWindowCollapsed = !editorWindowCollapsed;
	editorMaxObject.SetActiveRecursively(!editorWindowCollapsed);
	UpdateEditorCollapse();	
}

public void UpdateEditorCollapse() {
	editorCollapseButton.ShowTextureGraphics(false);
	// Graphic 0 is used while collapsed and graphic 1 while expanded. When the window expands, the
	// colour buttons for the current colours are disabled again.
	editorCollapseButton.textureGraphics = editorCollapseGraphics[editorWindowCollapsed?0:1];
	editorCollapseButton.ShowTextureGraphics(true);
	editorCollapseButton.HighlightButton();
	
	if (!editorWindowCollapsed) {
		MazeGenerator.mg.DisablePathColorButton();
		MazeGenerator.mg.DisableBuildColorButton();
	}
}

public void EnableEditorMenu(bool state) {
	// The shading follows the same rules as EnableDifficultyMenu; enabling also disables the
	// colour buttons for the colours currently chosen.
	editorMaxMenuShade.enabled = !state;
	editorMaxBkgObj.SetActiveRecursively(state && !editorWindowCollapsed);
	editorMinMenuShade.enabled = !state || editorWindowCollapsed;
	if (state) {
		for (int i=0;i<editorMenuButtons.Length;i++) if (editorMenuButtons[i].gameObject.active) {
			editorMenuButtons[i].displayWhenInactive = true;
			editorMenuButtons[i].affectMouseOverMenu = true;
			editorMenuButtons[i].ButtonActive(true);
		}
		MazeGenerator.mg.DisablePathColorButton();
		MazeGenerator.mg.DisableBuildColorButton();
	}
	else {
		for (int i=0;i<editorMenuButtons.Length;i++) if (editorMenuButtons[i].gameObject.active) {
			editorMenuButtons[i].ButtonActive(false);
			editorMenuButtons[i].displayWhenInactive = false;
			editorMenuButtons[i].affectMouseOverMenu = false;
		}
	}

}

public void ResetEditorMaze() {
	// Reset and empty each take two steps: this opens the confirmation dialog and the matching
	// Confirm method changes the maze.
	secondaryMenuIndex = resetEditorMazeDialogIndex;
	ShowSecondaryMenu(true);
}

public void ResetEditorMazeConfirm() {
	// Resets the editor maze to MazeGenerator.mazeMelee and closes the dialog.
	MazeGenerator.EditorResetMaze(MazeGenerator.mazeMelee);
	ResetMenuController();
}

public void EmptyEditorMaze() {
	secondaryMenuIndex = emptyEditorMazeDialogIndex;
	ShowSecondaryMenu(true);
}

public void EmptyEditorMazeConfirm() {
	// Resets the editor maze to MazeGenerator.mazeEmpty and closes the dialog.
	MazeGenerator.EditorResetMaze(MazeGenerator.mazeEmpty);
	ResetMenuController();
}

public void ToggleEditorGrid() {sceneControllerScript.sc.ShowEditorGrid(!sceneControllerScript.showGrid);}

public void EditorPathColor(int colCode) {
	string oldSuffix = null;
	// editorMazeColor holds the path colour at position 0 and the build colour at position 1. A
	// missing character falls back to "a".
	if (MazeGenerator.editorMazeColor.Length>1) oldSuffix = MazeGenerator.editorMazeColor.Substring(1,1);
	else oldSuffix = "a";
	// Only the path character changes, for example a code of "bc" keeps its "c" and takes the new
	// path character from ColorCodeIntToStr.
	string newCol = MazeGenerator.ColorCodeIntToStr(colCode)+oldSuffix;
	MazeGenerator.EditorApplyColor(newCol);
	MazeGenerator.mg.DisablePathColorButton();
}

public void EditorBuildColor(int colCode) {
	string oldPrefix = null;
	if (MazeGenerator.editorMazeColor.Length>0) oldPrefix = MazeGenerator.editorMazeColor.Substring(0,1);
	else oldPrefix = "a";
	// Only the build character changes; the path character is kept, or taken as "a" when the code
	// is empty.
	string newCol = oldPrefix+MazeGenerator.ColorCodeIntToStr(colCode);
	MazeGenerator.EditorApplyColor(newCol);
	MazeGenerator.mg.DisableBuildColorButton();
}

public void InitializeMazeError() {
	// menuFocus is set first, so no click-off watcher starts and the error dialog stays open until
	// closed on purpose.
	menuFocus = true;
	secondaryMenuIndex = errorDialogIndex;
	ShowSecondaryMenu(true);
}

public IEnumerator ShareEditorMaze() {
	// Maze ends are repaired and the grid is hidden before sharing; the buttons and keyboard input
	// are disabled for as long as the dialog is open.
	MazeGenerator.RepairMazeEnds();
	if (sceneControllerScript.showGrid) ToggleEditorGrid();
	EnableMenuButton(false);
	EnableMusicButtons(false);
	EnableCurrencyButton(false);
	EnableViewButton(false);
	sceneControllerScript.allowKeyboard = false;
	shareMapDialog.playingMode = false;
	menuFocus = true;
	secondaryMenuIndex = shareDialogIndex;
	ShowSecondaryMenu(true);
	dialogFocus = true;
	while (dialogFocus) yield return null;
	// ResetMenuController turns keyboard input back on. The view button comes back only when the
	// camera is rotated.
	ResetMenuController();
	EnableMenuButton(true);
	EnableMusicButtons(true);
	EnableCurrencyButton(true);
	EnableViewButton(sceneControllerScript.cameraIsRotated);
}

public IEnumerator ConfirmMazeShared() {
	// The cursor is shown during the dialog and hidden again afterwards; the same holds for
	// ShareUserMaze and HiscoreDialog.
	Screen.showCursor=true;
	menuFocus = true;
	secondaryMenuIndex = confirmShareDialogIndex;
	ShowSecondaryMenu(true);
	dialogFocus = true;
	while (dialogFocus) yield return null;
	ResetMenuController();
	Screen.showCursor=false;
}

public IEnumerator ShareUserMaze() {
	Screen.showCursor=true;
	// playingMode tells the share dialog it was opened during play, not from the editor.
	shareMapDialog.playingMode = true;
	menuFocus = true;
	secondaryMenuIndex = shareDialogIndex;
	ShowSecondaryMenu(true);
	dialogFocus = true;
	while (dialogFocus) yield return null;
	ResetMenuController();
	Screen.showCursor=false;
}


public IEnumerator HiscoreDialog() {
	// Blocks until CancelDialog is called, then closes the high score dialog with a full reset.
	Screen.showCursor=true;
	menuFocus = true;
	secondaryMenuIndex = hiscoreDialogIndex;
	ShowSecondaryMenu(true);
	dialogFocus = true;
	while (dialogFocus) yield return null;
	ResetMenuController();
	Screen.showCursor=false;
}

/// <summary>
/// Ends every dialog coroutine that is waiting on dialogFocus.
/// </summary>
public void CancelDialog() {dialogFocus = false;}
}
