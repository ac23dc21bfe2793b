using UnityEngine;
using System.Collections;

// The dialog on secondary menu 17 (menuControllerScript.shareDialogIndex): names the user maze and
// shares it on the game's server.
[System.Serializable]
public class shareMapDialog : MonoBehaviour
{
    public GUISkin theSkin;
    public Color buttonColor = Color.white;
    public GUIStyle bkgGuiStyle;
    public GUIStyle textGuiStyle;
    public GUIStyle warningGuiStyle;
    public GUIStyle textFieldGuiStyle;
    public Vector2 bkgSize = new Vector2(300, 200);
    public float bkgSizePos;
    public Rect textFieldRect;
    public Rect shareButton;
    public Rect cancelButton;
    public string editorMessageText = "Name your maze and select 'Share'";
    public string playingMessageText = "Share this maze to post its high waves";
    public string sharedMessageText = "Your maze has been shared";
    public static string messageTitle = "Share maze";
    // Set by menuControllerScript: true after a game on the user maze, which shares the stored
    // maze that was played; false in the maze editor, which shares the maze being edited.
    public static bool playingMode;

    private string mazeName;
    private string trimMazeName;
    private string messageText;
    private string warningText;
    private string latestMessageText;
    private string latestWarningText;
    private string[] badWordWarnings;
    private bool resetBadWordResponse;
    private int badWordResponseIndex;
    private bool enableShareButton;
    private bool enableSubmit;
    private bool sharing;
    private bool setFocus;
    private int shareAttemptNumber;

    public virtual void Awake()
    {
        badWordWarnings = hiscoreDialog.badWordResponses.Split(",".ToCharArray());
    }

    public virtual void OnEnable()
    {
        // The trial shows the dialog but keeps sharing disabled.
        enableSubmit = !gameControllerScript.demo;
        sharing = false;
        if (gameControllerScript.demo) messageText = "Sharing mazes is only available in the full version of WidgetTD";
        else if (playingMode) messageText = playingMessageText;
        else messageText = editorMessageText;
        warningText = string.Empty;
        RecordLatestText();
        shareAttemptNumber = 0;
        resetBadWordResponse = true;
        badWordResponseIndex = 0;
        setFocus = true;
        mazeName = MazeGenerator.editorMazeName;
        CheckName();
    }

    public virtual void OnGUI()
    {
        Vector3 scaledPos = new Vector3(0.5f * Screen.width, menuControllerScript.menuScreenCenter * Screen.height, 0);
        Vector3 scaledSize = 0.5f * Screen.height * ScreenMethods.inverseNativeHeight * Vector3.one;
        GUI.matrix = Matrix4x4.TRS(scaledPos, Quaternion.identity, scaledSize);

        GUI.skin = theSkin;
        GUI.BeginGroup(new Rect(-0.5f * bkgSize.x, -0.5f * bkgSize.y + bkgSizePos, bkgSize.x, bkgSize.y));
            GUI.backgroundColor = Color.white;
            Rect bkgRect = new Rect(0, 0, bkgSize.x, bkgSize.y);
            GUI.Label(bkgRect, messageTitle, bkgGuiStyle);
            GUI.Label(bkgRect, messageText, textGuiStyle);
            GUI.Label(bkgRect, warningText, warningGuiStyle);

            GUI.enabled = enableSubmit;
            GUI.SetNextControlName("nameEntry");
            string newName = GUI.TextField(textFieldRect, mazeName, textFieldGuiStyle);
            if (setFocus && enableSubmit)
            {
                setFocus = false;
                GUI.FocusControl("nameEntry");
            }

            GUI.backgroundColor = buttonColor;
            GUI.enabled = enableShareButton && enableSubmit;
            GUI.SetNextControlName("shareButton");
            if (GUI.Button(shareButton, "Share")) StartCoroutine_Auto(ShareButtonPressed(trimMazeName));

            GUI.enabled = !sharing;
            GUI.SetNextControlName("cancelButton");
            if (GUI.Button(cancelButton, "Cancel")) CancelButtonPressed();
        GUI.enabled = true;
        GUI.EndGroup();

        // A button click also sets GUI.changed, so only a new text is checked.
        if (GUI.changed && newName != mazeName)
        {
            mazeName = newName;
            CheckName();
        }

        // Enter first moves focus to Share, then a second Enter on the focused button shares.
        if (Event.current.type == EventType.KeyUp && (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) && enableShareButton && enableSubmit)
        {
            if (GUI.GetNameOfFocusedControl() == "shareButton") StartCoroutine_Auto(ShareButtonPressed(trimMazeName));
            else GUI.FocusControl("shareButton");
        }
    }

    // The same clean-up the high-wave dialog gives a player name.
    public virtual void CheckName()
    {
        if (mazeName.Length > typewriterText.maxNameLength) mazeName = mazeName.Substring(0, typewriterText.maxNameLength);

        // A pasted block keeps only its first line.
        char[] lineBreaks = "\r\n".ToCharArray();
        if (mazeName.IndexOfAny(lineBreaks) != -1)
        {
            mazeName = mazeName.Trim();
            int newlineIndex = mazeName.IndexOfAny(lineBreaks);
            if (newlineIndex != -1) mazeName = mazeName.Substring(0, newlineIndex);
        }

        mazeName = stringHelper.MakeLegal(mazeName);
        trimMazeName = mazeName.Trim();

        if (trimMazeName.Length > 0 && stringHelper.ContainsBannedWords(trimMazeName))
        {
            enableShareButton = false;
            messageText = string.Empty;
            // One random warning per run of bad input, so it does not change on every keystroke.
            if (resetBadWordResponse)
            {
                resetBadWordResponse = false;
                badWordResponseIndex = Random.Range(0, badWordWarnings.Length);
            }
            warningText = badWordWarnings[badWordResponseIndex];
        }
        else
        {
            enableShareButton = trimMazeName.Length > 0;
            RestorePreviousText();
        }
    }

    public virtual void RecordLatestText()
    {
        latestMessageText = messageText;
        latestWarningText = warningText;
    }

    public virtual void RestorePreviousText()
    {
        messageText = latestMessageText;
        warningText = latestWarningText;
        resetBadWordResponse = true;
    }

    public virtual IEnumerator ShareButtonPressed(string theName)
    {
        // Blocks further shares while posting; ReportProblem re-enables it only on failure.
        enableSubmit = false;
        sharing = true;
        warningText = string.Empty;

        string shareName = stringHelper.MakeLegal(theName);
        // Registrant info is lowercased and cleaned as the high-wave dialog posts it.
        string legalRegistrantInfo = stringHelper.MakeLegal(licenseValidate.registrantInfo.ToLower());
        string map;
        if (playingMode) map = MazeGenerator.editorMazeString;
        else map = MazeGenerator.ConvertMazeToString(MazeGenerator.editorMazeData);

        yield return serverController.sc.StartCoroutine_Auto(serverController.sc.ShareMaze(shareName, map, MazeGenerator.editorMazeColor, legalRegistrantInfo));

        // An empty error and empty body mean the maze was shared; any body text is a refusal.
        if (serverController.errorMessage.Length == 0)
        {
            if (serverController.responseData.Length == 0)
            {
                MazeGenerator.mazeSharedActual = true;
                // Stores the user maze under its shared name; this calls
                // SaveEditorMazeSharedStatus(true).
                MazeGenerator.SaveLoadedMaze(map, shareName, MazeGenerator.editorMazeColor, true);
                // The edits so far are what was shared, so the save at the editor's end keeps the
                // name and shared flag; a later edit drops them again.
                MazeGenerator.mazeWasEdited = false;
                messageText = sharedMessageText;
                yield return new WaitForSeconds(menuControllerScript.messageDisplayTime);
                CancelButtonPressed();
            }
            else
            {
                ReportProblem("Error occured", "Server response: " + serverController.responseData);
            }
        }
        else
        {
            ReportProblem("Error occured. Please check internet connection", "Server error: " + serverController.errorMessage);
        }
        sharing = false;

        // Only after a failure: keep the error text while typing, and refocus the field.
        if (enableSubmit)
        {
            RecordLatestText();
            setFocus = true;
        }
    }

    public virtual void ReportProblem(string warnText, string logText)
    {
        enableSubmit = true;
        messageText = string.Empty;
        ++shareAttemptNumber;
        warningText = warnText + " (Attempt " + shareAttemptNumber + ")";

        if (Application.isEditor) Debug.Log(logText);
    }

    public virtual void CancelButtonPressed()
    {
        if (menuControllerScript.mc) menuControllerScript.mc.CancelDialog();
    }
}
