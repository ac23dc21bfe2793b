/*
 * Shows a high-wave leaderboard dialog with Unity's immediate-mode GUI, lets the player type a
 * name and post the current wave, and pages through results fetched from serverController.
 * OnEnable resets state, copies the layout rects into animated cur* fields and starts
 * LoadHighWaves, which requests one page, parses the reply and passes it to FormatLeaderboard.
 * OnGUI draws the three column strings that FormatLeaderboard builds. While the player types,
 * OnGUI cleans the name, enables or disables Submit, and swaps banned-word warnings in and out
 * through RecordLatestText and RestorePreviousText. SendButtonPressed posts the score, collapses
 * the submit area with HideSubmitWave and reloads page one with stats, while a load counter
 * discards replies to superseded page requests.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable, ExecuteInEditMode] public class hiscoreDialog : MonoBehaviour {
	public GUISkin theSkin;
	public Color buttonColor;
	public GUIStyle bkgGuiStyle;
	public GUIStyle mazeNameGUIStyle;
	public GUIStyle textGuiStyle;
	public GUIStyle scoreGuiStyle;
	/// <summary>
	/// Top padding of the score columns when expanded; UpdateContentPosition adds the collapse
	/// offset to it.
	/// </summary>
	public int scoreTopPad = 85;
	public GUIStyle warningGuiStyle;
	public GUIStyle textFieldGuiStyle;
	public GUIStyle waveGUIStyle;
	public GUIStyle pageGuiStyle;
	public float pageVertOffset = 357;
	public static string messageTitle = "High Waves for maze:";
	public GUIStyle logoGuiStyle;
	public Texture logoTexture;
	/// <summary>
	/// Expanded size and vertical position of the background; bkgCollapse and bkgCollapsePos are
	/// the collapsed ones, e.g. height 400 shrinking to 314 at the defaults.
	/// </summary>
	public Vector2 bkgSize = new Vector2(300, 400);
	public float  bkgSizePos;
	public Vector2 bkgCollapse = new Vector2(300, 314);
	public float  bkgCollapsePos = -37;
	public Rect okButton;
	public Rect submitButton;
	public Rect textFieldRect;
	public Rect rightButton;
	public Rect leftButton;
	public Texture rightImage;
	public Texture leftImage;
	public GUIStyle line1GuiStyle;
	public GUIStyle line2GuiStyle;
	public Rect lineRect1;
	public Rect lineRect2;
	public float nameHSpacing = 20;
	public float waveHSpacing = 60;
	public string defaultMessageText = "Enter name and select 'Submit'";
	/// <summary>
	/// Comma-separated list that Awake splits into badWordWarnings, so a single response cannot
	/// itself contain a comma.
	/// </summary>
	public static string badWordResponses = "Please keep your display name clean.,I don't know about that kind of language...,Use a nice name please.,Please keep WidgetTD rated 'G'.,How about trying a cleaner sounding name?";
	public static string scoreText = "first name\t1\nsecond name\t2\nthird name\t3\nnext name\t#\nnext name\t#\nnext name\t#\nnext name\t#\nnext name\t#\nnext name\t#\nnext name\t#";
	public string mazeNameText = "current maze name";
	/// <summary>
	/// Static and 1-based, so it is shared by every instance of the dialog.
	/// </summary>
	public static int pageNum;
	public static int maxPerPage = 10;
	private string warningText;
	private string messageText;
	private string submitName;
	private string trimSubmitName;
	private string[] badWordWarnings;
	private bool enableSendButton;
	private bool enableSubmit;
	private bool firstChange;
	private bool setFocus;
	private int shareAttemptNumber;
	/// <summary>
	/// Snapshot of messageText and warningText that RestorePreviousText puts back once the name is
	/// clean or empty again.
	/// </summary>
	private string latestMessageText;
	private string latestWarningText;
	private string scoreRankText;
	private string scoreNameText;
	private string scoreWaveText;
	private string pageNumText;
	/// <summary>
	/// When true, the next banned-word hit picks a new random response; it then stays false so the
	/// same response remains while the player keeps typing.
	/// </summary>
	private bool resetBadWordResponse;
	private int badWordResponseIndex;	
	private bool isReservedMap;
	private string mapString;
	private string waveStr;
	public static float animationTime = 0.6f;
	/// <summary>
	/// Raised by each LoadHighWaves call; a load applies its reply only if its own number is still
	/// the latest.
	/// </summary>
	private int loadHighWavesIndex;
	private bool prevButtonActive;
	private bool nextButtonActive;
	private int previousPageNum;
		
	/// <summary>
	/// Animated copies of the inspector layout, so bkgSize, okButton and the other originals stay
	/// fixed as the endpoints that UpdateContentPosition lerps between.
	/// </summary>
	private Vector2 curBkgSize;
	private float curBkgPos;
	private Rect curOkButton;
	private Rect curPrevButton;
	private Rect curNextButton;
	private Rect curLine2;
	private bool showSubmitWave;
	private bool animating;
	/// <summary>
	/// bkgCollapse.y - bkgSize.y, e.g. 314 - 400 = -86, so collapsing moves the lower controls up.
	/// </summary>
	private float collapseDistance;
	
	public virtual void Awake (){
		badWordWarnings = badWordResponses.Split(",".ToCharArray());
	}     
   
	public virtual void OnEnable (){
		submitName = string.Empty;
		trimSubmitName = string.Empty;
		enableSendButton = false;
		// The demo build can view scores but never post them.
		enableSubmit = !(gameControllerScript.demo);
		
		// Maze data is read only in play mode; in edit mode the inspector text for mazeNameText
		// stays.
		if(Application.isPlaying){
			mapString = MazeGenerator.GetMazeString(sceneControllerScript.currentMazeIndex);
			mazeNameText = MazeGenerator.GetMazeName(sceneControllerScript.currentMazeIndex) + " (" + sceneControllerScript.GetDifficulty() + ")";
		}
		
		firstChange = true;
		setFocus = true;
		animating = false;
		
		if(gameControllerScript.demo){
			messageText = "Posting High Waves is only available in the full version of WidgetTD";
			warningText = string.Empty;
		}else{			
			messageText = defaultMessageText;
			warningText = string.Empty;
		}
		
		// This starting text becomes the text restored after a banned-word warning clears.
		RecordLatestText();

		shareAttemptNumber = 0;
		resetBadWordResponse = true;
		badWordResponseIndex = 0;
		loadHighWavesIndex = 0;
		
		// Shows "Loading..." under the Rank header until the first page arrives.
		StatusMessage("Loading...");
		
		waveStr = sceneControllerScript.waveNum.ToString();
		
		curBkgSize = new Vector2(bkgSize.x, bkgSize.y);
		curBkgPos = bkgSizePos;
		curOkButton = new Rect(okButton.x, okButton.y, okButton.width, okButton.height);
		curPrevButton = new Rect(leftButton.x, leftButton.y, leftButton.width, leftButton.height);
		curNextButton = new Rect(rightButton.x, rightButton.y, rightButton.width, rightButton.height);
		curLine2 = new Rect(lineRect2.x, lineRect2.y, lineRect2.width, lineRect2.height);
		
		// Resets the style values that UpdateContentPosition shifts, so a collapse from an earlier
		// opening does not carry over.
		scoreGuiStyle.padding.top = scoreTopPad;
		Vector2 pageOffset = pageGuiStyle.contentOffset;
		pageGuiStyle.contentOffset = pageOffset = new Vector2(pageOffset.x, pageVertOffset);
		
		collapseDistance = bkgCollapse.y - bkgSize.y;
		
		previousPageNum = 1;
		pageNum = 1;
		
		pageNumText = string.Empty;
		
		if(Application.isPlaying){
			// No wave is offered at wave 1, so the dialog opens already collapsed and without
			// animation.
			showSubmitWave = sceneControllerScript.waveNum > 1;
			
			if(!showSubmitWave) StartCoroutine_Auto(HideSubmitWave(false));
			StartCoroutine_Auto(LoadHighWaves(false));
		}else{
			showSubmitWave = true;
		}
	}

	/// <summary>
	/// Builds three column strings, each starting with a header and a blank line. lines[0] holds
	/// the total count, so entries are read from lines[1] onward and numLines must not exceed
	/// lines.Length - 1; null is fine only with 0. Each entry is split on a tab, and lines without
	/// exactly two parts are skipped without taking a rank. On page 1 the rank changes only when
	/// the score differs, so scores 9, 9, 7 get ranks 1, 1, 3. On later pages every row shows "-".
	/// </summary>
	public virtual void FormatLeaderboard ( string[] lines ,  int numLines  ){
		//displays the current scoreboard
		scoreRankText = "Rank" + "\n" + "\n";
		scoreNameText = "Name" + "\n" + "\n";
		scoreWaveText = "Wave" + "\n" + "\n";
		
		var rankString = "-";
		var entryCount = 0;
		var previousScore = string.Empty;
       
		for( int i = 0; i < numLines; i++ ) {
			// convert incoming score strings into manageable format
			var scoreArray = lines[i+1].Split("\t"[0]);
			if(scoreArray.Length == 2){
				entryCount++;
				if(pageNum == 1 && scoreArray[1] != previousScore){
					previousScore = scoreArray[1];
					rankString = entryCount.ToString();
				}
				
				scoreRankText += "    " + rankString + "\n";
				scoreNameText += scoreArray[0] + "\n";
				scoreWaveText += "    " + scoreArray[1] + "\n";
			}
		}
	}

	public virtual void OnGUI (){
		// Scales the GUI to screen height relative to the native height and puts the origin at the
		// horizontal centre and at menuScreenCenter of the height, so every rect below is in
		// native units.
		Vector3 scaledPos = new Vector3(0.5f * Screen.width, menuControllerScript.menuScreenCenter * Screen.height, 0);
		Vector3 scaledSize = 0.5f * Screen.height * ScreenMethods.inverseNativeHeight * Vector3.one;
		GUI.matrix = Matrix4x4.TRS(scaledPos, Quaternion.identity, scaledSize);
		
		GUI.skin = theSkin;
		// Centres the group on that origin, shifted by curBkgPos; rects inside are relative to the
		// group's top-left corner.
		GUI.BeginGroup(new Rect(-0.5f * curBkgSize.x, -0.5f * curBkgSize.y + curBkgPos, curBkgSize.x, curBkgSize.y));
			GUI.backgroundColor = Color.white;
			Rect bkgRect = new Rect(0, 0, curBkgSize.x, curBkgSize.y);
		
			GUI.Label(bkgRect, messageTitle, bkgGuiStyle);
			GUI.Label(bkgRect, mazeNameText, mazeNameGUIStyle);

			if(showSubmitWave){
				GUI.Label(bkgRect, messageText, textGuiStyle);
				GUI.Label(bkgRect, warningText, warningGuiStyle);
				
				GUI.Label(lineRect1, string.Empty, line1GuiStyle);
				
				// Dims the wave label in the demo and while a post is in progress.
				GUI.enabled = enableSubmit;
				GUI.Label(bkgRect, "Wave " + waveStr, waveGUIStyle);
			}
			
			GUI.enabled = true;
			GUI.Label(bkgRect, logoTexture, logoGuiStyle);
			
			GUI.Label(curLine2, string.Empty, line2GuiStyle);
		
			GUI.Label(bkgRect, scoreRankText, scoreGuiStyle);
			GUI.Label(bkgRect, pageNumText, pageGuiStyle);
			// The name column sits nameHSpacing to the right and the wave column a further
			// waveHSpacing to the right, all sharing bkgRect.
			bkgRect.x += nameHSpacing;
			GUI.Label(bkgRect, scoreNameText, scoreGuiStyle);
			bkgRect.x += waveHSpacing;
			GUI.Label(bkgRect, scoreWaveText, scoreGuiStyle);
		
			if(showSubmitWave){
				GUI.enabled = enableSubmit;
				// A placeholder button stands in for the field until it is clicked or Tab is
				// pressed; the real field then gets focus once through setFocus.
				if(firstChange){
					if(GUI.Button(textFieldRect, "Enter name", textFieldGuiStyle) || Event.current.Equals(Event.KeyboardEvent("tab"))) firstChange = false;
				}else{
					GUI.SetNextControlName("textEntry");
					submitName = GUI.TextField(textFieldRect, submitName, textFieldGuiStyle);
					
					if(setFocus){
						setFocus = false;
						GUI.FocusControl("textEntry");
					}
				}
			}
			
			GUI.backgroundColor = buttonColor;

			//increment / next
			GUI.enabled = nextButtonActive && !animating;
			if(GUI.Button(curNextButton, rightImage)) IncrementPressed(1);	
			
			//decrement / back
			GUI.enabled = prevButtonActive && !animating;
			if(GUI.Button(curPrevButton, leftImage)) IncrementPressed(-1);	
      
			//send / submit
			if(showSubmitWave){
				GUI.enabled = enableSendButton && enableSubmit;
				GUI.SetNextControlName("sendButton");
				if(GUI.Button(submitButton, "Submit")) StartCoroutine_Auto(SendButtonPressed(trimSubmitName));
			}
			
			//close
			GUI.enabled = !animating && (!(enableSendButton && enableSubmit));
			GUI.SetNextControlName("cancelButton");
			if(GUI.Button(curOkButton, "OK")) CancelButtonPressed();
			
			// With the submit area hidden, focus stays on OK so Enter closes the dialog.
			if(GUI.enabled && !showSubmitWave) GUI.FocusControl("cancelButton");
      
		GUI.enabled = true;
		GUI.EndGroup();
		
		// GUI.changed is set by any control changed during this pass, the text field included.
		if(showSubmitWave && GUI.changed){
			//confine to fix size
			if(submitName.Length > typewriterText.maxNameLength) submitName = submitName.Substring(0, typewriterText.maxNameLength);
      
			//string cleanup ( deal with pasted newline chars )
			if(submitName.Contains(Environment.NewLine)){
				submitName = submitName.Trim();
				//kill any embedded newlines
				var newlineIndex = submitName.IndexOf(Environment.NewLine);
				if(newlineIndex != -1) submitName = submitName.Substring(0, newlineIndex);
			}
				
			//final string cleanup
			submitName = stringHelper.MakeLegal(submitName);
			trimSubmitName = submitName.Trim();
			
			// An empty or whitespace-only name disables Submit and removes any warning.
			if(trimSubmitName.Length > 0){
				if(stringHelper.ContainsBannedWords(trimSubmitName)){
					enableSendButton = false;
					messageText = string.Empty;
					// A new random response is chosen once per run of banned input, not on every
					// keystroke.
					if(resetBadWordResponse){
						resetBadWordResponse = false;
						badWordResponseIndex = UnityEngine.Random.Range(0, badWordWarnings.Length);
					}
					warningText = badWordWarnings[badWordResponseIndex];
				}else{
					enableSendButton = true;
					RestorePreviousText();
				}
			}else{
				enableSendButton = false;
				RestorePreviousText();
			}
		}
    
	// On Enter key-up with the submit area showing, the first press moves focus to Submit when the
	// name is valid and a second press there posts. Without the submit area, Enter closes the
	// dialog only when OK has focus.
	if(Event.current.type == EventType.KeyUp) if(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) if(showSubmitWave){
		if(GUI.GetNameOfFocusedControl() == "sendButton" && enableSendButton && enableSubmit) StartCoroutine_Auto(SendButtonPressed(trimSubmitName));
		else if(enableSendButton) GUI.FocusControl("sendButton");
		} else if(GUI.GetNameOfFocusedControl() == "cancelButton") CancelButtonPressed();
	}
	
	public virtual void RecordLatestText (){
		latestMessageText = messageText;
		latestWarningText = warningText;
	}
	
	public virtual void RestorePreviousText (){
		messageText = latestMessageText;
		warningText = latestWarningText;
		resetBadWordResponse = true;
	}
	
	/// <summary>
	/// Submit stays disabled during the post. The coroutine waits for PostScore, then reads the
	/// static errorMessage and responseData. An empty response means success: the submit area
	/// collapses with animation and page one reloads with stats. Only ReportProblem re-enables
	/// submit, so only after a failure is the text snapshot retaken and the field refocused.
	/// </summary>
	public virtual System.Collections.IEnumerator SendButtonPressed ( string theName  ){
		enableSubmit = false;
		warningText = string.Empty;
	
		var scoreName = stringHelper.MakeLegal(theName);
		// The registrant info is lowercased and cleaned the same way as the name before posting.
		var legalRegistrantInfo = licenseValidate.registrantInfo.ToLower();
		legalRegistrantInfo = stringHelper.MakeLegal(legalRegistrantInfo);
		
		yield return serverController.sc.StartCoroutine_Auto(serverController.sc.PostScore(scoreName, mapString, waveStr, legalRegistrantInfo, menuControllerScript.difficultyMode));
	
		if(serverController.errorMessage.Length == 0){
			if(serverController.responseData.Length == 0){
				//check for new highest
				yield return StartCoroutine_Auto(HideSubmitWave(true));
				StartCoroutine_Auto(LoadHighWaves(true));
			}else{
				ReportProblem("Error occured", "Server response: " + serverController.responseData);
			}
		}else{
			ReportProblem("Error occured. Please check internet connection", "Server error: " + serverController.errorMessage);
		}
	
		if(enableSubmit){
			RecordLatestText();
			setFocus = true;
		}
	}
	
	/// <summary>
	/// The counter grows with each failure, so the second failure shows "(Attempt 2)".
	/// </summary>
	public virtual void ReportProblem ( string warnText ,  string logText  ){
		enableSubmit = true;
		//update warnings to user saying what went wrong
		messageText = string.Empty;
		++shareAttemptNumber;
		warningText = warnText + " (Attempt " + shareAttemptNumber + ")";
		
		if(Application.isEditor) Debug.Log(logText);
	}
	
	public virtual void CancelButtonPressed (){
		if(menuControllerScript.mc) menuControllerScript.mc.CancelDialog();
	}

	/// <summary>
	/// Steps at most one page; previousPageNum is kept so a failed load can revert to it.
	/// </summary>
	public virtual void IncrementPressed ( int dir  ){	
		previousPageNum = pageNum;
		pageNum += Mathf.Clamp(dir, -1, 1);
		StartCoroutine_Auto(LoadHighWaves(false));
	}
	
	/// <summary>
	/// showSubmitWave drops first, so the submit controls vanish at once while the background
	/// shrinks; animating blocks navigation and OK. InverseLerp clamps t to 1 on the last frame, so
	/// the layout always ends fully collapsed.
	/// </summary>
	public virtual System.Collections.IEnumerator HideSubmitWave ( bool withAnimation  ){
		showSubmitWave = false;
		
		if(withAnimation){
			animating = true;
			float timer = default(float);
			while (timer < animationTime) {
				timer += Time.deltaTime;
				var t = Mathf.InverseLerp(0, animationTime, timer);
				var easyT = RenteRa.EasyEase(t);
				UpdateContentPosition(easyT);
				yield return null;
			}
			animating = false;
		}else{
			UpdateContentPosition(1);
		}
	}
	
	/// <summary>
	/// t = 0 is expanded and 1 is collapsed. At t = 0.5 with the defaults the offset is -43 and the
	/// height is 357, and every lower control moves by that same offset.
	/// </summary>
	public virtual void UpdateContentPosition ( float t  ){
		curBkgSize.y = Mathf.Lerp(bkgSize.y, bkgCollapse.y, t);
		curBkgPos = Mathf.Lerp(bkgSizePos, bkgCollapsePos, t);
		
		var collapseOffset = Mathf.Lerp(0, collapseDistance, t);
      
		//reposition buttons
		curOkButton.y = okButton.y + collapseOffset;
		curPrevButton.y = leftButton.y + collapseOffset;
		curNextButton.y = rightButton.y + collapseOffset;
		curLine2.y = lineRect2.y + collapseOffset;
		
		scoreGuiStyle.padding.top = (int)(scoreTopPad + collapseOffset);
		Vector2 pageOffset = pageGuiStyle.contentOffset;
		pageGuiStyle.contentOffset = pageOffset = new Vector2(pageOffset.x, pageVertOffset + collapseOffset);
	}
	
	/// <summary>
	/// Both navigation buttons stay disabled until the reply arrives; updateStats forces page one.
	/// </summary>
	public virtual System.Collections.IEnumerator LoadHighWaves ( bool updateStats  ){
		//don't allow nav while load is in progress
		var loadIndex = ++loadHighWavesIndex;
		prevButtonActive = false;
		nextButtonActive = false;
		
		var totalEntries = -1;
		var numPages = 0;
		var numEntries = 0;
		var wipePageNumText = true;
		if(updateStats) pageNum = 1;
      
		yield return serverController.sc.StartCoroutine_Auto(serverController.sc.GetHighWaves(pageNum, maxPerPage, mapString, menuControllerScript.difficultyMode));
    
		if(loadIndex == loadHighWavesIndex){
			if(serverController.errorMessage.Length == 0){
				var lines = serverController.responseData.Split("\n"[0]);
				// The first reply line is the total count; a negative result is treated as a bad
				// reply.
				totalEntries = stringHelper.TryParseInt(lines[0]);
				
				if(totalEntries > -1){
					if(totalEntries == 0){
						ReportProblemWaves("No entries found for this maze", "Server response: " + serverController.responseData);
						pageNum = 1;
						numPages = 1;
					}else{
						// For example, 23 entries at 10 per page make 3 pages, and the last page
						// holds 23 - 20 = 3 entries.
						numPages = Mathf.CeilToInt(totalEntries * (1f/maxPerPage));
					
						pageNumText = pageNum.ToString() + " of " + numPages;
						wipePageNumText = false;
					
						if(pageNum < numPages) numEntries = totalEntries;
						else numEntries = totalEntries - (maxPerPage * (numPages - 1));
					
						numEntries = Mathf.Min(numEntries, maxPerPage);
						// The row count never exceeds the entry lines actually received.
						numEntries = Mathf.Min(numEntries, lines.Length - 1);
					
						FormatLeaderboard(lines, numEntries);
						
						// The top entry, lines[1], is passed to UpdateStats together with the
						// total.
						if(updateStats && lines.Length > 1){
							var firstPlaceNameAndScore = lines[1].Split("\t"[0]);
							
							if(firstPlaceNameAndScore.Length == 2){
								serverController.sc.UpdateStats(totalEntries, firstPlaceNameAndScore[0], firstPlaceNameAndScore[1], mapString, menuControllerScript.difficultyMode);
							}
						}
					}
				}else{
					ReportProblemWaves("Error occured", "Server response: " + serverController.responseData);
					// On failure the page number reverts, and numPages equals it, so Next stays
					// disabled.
					pageNum = previousPageNum;
					numPages = pageNum;
				}
			}else{
				ReportProblemWaves("Error occured. Please check internet connection", "Server error: " + serverController.errorMessage);
				pageNum = previousPageNum;
				numPages = pageNum;
			}
   
			prevButtonActive = pageNum > 1;
			nextButtonActive = pageNum < numPages;
			
			// The page label is cleared unless a successful reply set it.
			if(wipePageNumText) pageNumText = string.Empty;
		}
	}
	
	public virtual void ReportProblemWaves ( string warnText ,  string logText  ){
		StatusMessage(warnText);
		
		if(Application.isEditor) Debug.Log(logText);
	}
	
	/// <summary>
	/// Resets the columns to their headers only and appends the message to the Rank column.
	/// </summary>
	public virtual void StatusMessage ( string message  ){
		FormatLeaderboard(null, 0);
		scoreRankText += message;
	}

	public virtual void Main (){}
}
