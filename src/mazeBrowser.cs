/*
 * Runs a paged browser of shared mazes that are fetched from a server. ReloadBrowser and
 * IncrementBrowserPage set the page and sort order, then start the LoadMazeBrowser coroutine. That
 * coroutine disables the controls, requests one page and passes the parsed rows to
 * PopulateBrowser, which fills up to maxPerPage slots with button text and maze models placed
 * under markers. Page, sort order and per-slot maze strings are kept in static fields. Unsharing
 * takes two steps: UnshareMaze records the slot and opens a confirm dialog, and ConfirmUnshareMaze
 * or CancelUnshareMaze closes the dialog and reloads.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class mazeBrowser : MonoBehaviour
{
    public GUIText statusText;
    public GUIText messageText;
    public GameObject[] mazeButtons;
    public menuButtonScript[] mazeButtonScripts;
    public GameObject[] unshareButtons;
    public menuButtonScript[] unshareButtonScripts;
    public menuButtonScript nextButton;
    public menuButtonScript prevButton;
    public menuButtonScript nextTenButton;
    public menuButtonScript prevTenButton;
    public menuButtonScript cancelButton;
    public int maxMessageLength = 20;
    public Transform[] mazeGraphicsObj;
    public Transform[] markerList;
    public Light[] lightList;
    public Light browserLight;
    public float browserLightVelocity = 180;
    public menuButtonScript[] sortingButtons;
    public menuButtonScript userOnlyButton;
    public GUITexture userOnlyCheck;
    public GameObject unshareConfirmDialog;
    public startEffectScript mazeHighlight;
    public string noMazesText = "No mazes found";
    public string noPlayerMazesText = "(Try unchecking Player Mazes)";

    /// <summary>
    /// Set to this instance in Awake, so the browser that wakes last is the one it refers to.
    /// </summary>
    public static mazeBrowser mb;
    /// <summary>
    /// Page numbers are 1-based, both here and in the server request.
    /// </summary>
    public static int pageNum;
    /// <summary>
    /// Awake sizes the per-slot arrays from this value, so it must be set before Awake runs.
    /// </summary>
    public static int maxPerPage = 6;
    public static int maxNameLength = 14;
    public static string[] mazeMapList;
    public static string[] mazeNameList;
    public static string[] mazeColorList;
    /// <summary>
    /// Index used by OrderColumnName. A failed load sets it to -1, which maps to "id" and matches
    /// no sorting button.
    /// </summary>
    public static int orderParameter;
    /// <summary>
    /// Slot index of the maze waiting for unshare confirmation; ShowUnshareConfirmDialog uses it
    /// only when it is inside the button range.
    /// </summary>
    public static int mazeToDelete;

    /// <summary>
    /// The page to return to when a load fails, so the display stays on a page that did load.
    /// </summary>
    private int previousPageNum;
    private int totalPages;
    private Transform[] mazeObjectList;
    private int[] loadStatsIndex;
    private Transform browserLightTrans;
    private Quaternion browserLightInitRot;
    private float browserLightMaxIntensity;
    /// <summary>
    /// Generation counter: each SpinBrowserLight call increments it, and an older sweep stops once
    /// the counter no longer matches its own copy.
    /// </summary>
    private int spinBrowserLightIndex;

    public virtual void  Awake()
    {
        // Static handle to the live browser.
        mb = this;

        //make arrays
        mazeMapList = new string[maxPerPage];
        mazeNameList = new string[maxPerPage];
        mazeColorList = new string[maxPerPage];
        mazeObjectList = new Transform[maxPerPage];
        loadStatsIndex = new int[maxPerPage];
        for (int q=0; q<maxPerPage; q++) {
            loadStatsIndex[q] = 0;
        }

        //set marker positions to the default one
        for (int fx=1; fx<markerList.Length; fx++) {
            markerList[fx].localPosition = markerList[0].localPosition;
            markerList[fx].localRotation = markerList[0].localRotation;
            markerList[fx].localScale = markerList[0].localScale;
        }

        //set light position to the default one
        for (int fx=1; fx<lightList.Length; fx++) {
            lightList[fx].transform.localPosition = lightList[0].transform.localPosition;
            lightList[fx].transform.localRotation = lightList[0].transform.localRotation;
            lightList[fx].transform.localScale = lightList[0].transform.localScale;
            lightList[fx].intensity = lightList[0].intensity;
            lightList[fx].range = lightList[0].range;
        }

        //init display
        userOnlyCheck.enabled = false;

        //browser light
        browserLightTrans = browserLight.transform;
        // The light is turned half a turn before its rotation is stored, so angle 0 in
        // SpinBrowserLight starts from this turned pose.
        browserLightTrans.Rotate(Vector3.up * 180);
        browserLightInitRot = browserLightTrans.localRotation;
        // The inspector intensity becomes the peak that the spin scales from.
        browserLightMaxIntensity = browserLight.intensity;
        spinBrowserLightIndex = 0;
    }

    /// <summary>
    /// Every time the browser is shown, it goes back to page 1 in id order. The coroutine runs up
    /// to its server request first, and then DeactivateMazeButtons hides slots left over from the
    /// last visit.
    /// </summary>
    public virtual void  OnEnable()
    {
        browserLight.enabled = false;
        messageText.text = "Loading...";
        ShowUnshareConfirmDialog(false);
        ReloadBrowser(0);
        DeactivateMazeButtons();
    }

    public virtual void  OnDisable()
    {
        // Destroys the instantiated maze models so none stay in the scene while the browser is
        // hidden.
        RemoveAllMazes();
    }

    public virtual void  Update()
    {
        // The light stays enabled for the whole sweep, so holding the key does not restart a sweep
        // that is already running.
        if (Input.GetKey("s") && !browserLight.enabled) {
            StartCoroutine(SpinBrowserLight());
        }
    }


    //================================================================
    //  Load browser mazes functions
    //================================================================
    public virtual void  ReloadBrowser(int op)
    {
        // A negative order is clamped to 0. Both page fields go back to 1, so a failed first load
        // falls back to page 1.
        orderParameter = Mathf.Max(op, 0);
        previousPageNum = 1;
        pageNum = 1;
        StartCoroutine(LoadMazeBrowser());
    }

    public virtual void  IncrementBrowserPage(int dir)
    {
        previousPageNum = pageNum;
        // A step of any size stays within 1..totalPages; for example, page 3 of 5 with dir 10
        // gives page 5.
        pageNum = Mathf.Clamp(pageNum + dir, 1, totalPages);
        StartCoroutine(LoadMazeBrowser());
    }

    public virtual IEnumerator  LoadMazeBrowser()
    {
        // Stays 0 when the request fails. With the user-only filter on, that keeps sorting
        // disabled in the final UpdateOrderButtons call.
        int totalCount = 0;
        // Every control that could start another load or unshare is disabled while the request is
        // pending.
        TurnOffMazeButtons();
        UpdateOrderButtons(false, true);
        nextButton.ButtonActive(false);
        prevButton.ButtonActive(false);
        nextTenButton.ButtonActive(false);
        prevTenButton.ButtonActive(false);
        StatusMessage("Loading...", "loading maze browser");
        
        string userStr = null;
        // The registrant string is lowercased and put through MakeLegal, the same steps
        // PopulateBrowser uses to compare maze owners.
        if (userOnlyCheck.enabled) {
            userStr = stringHelper.MakeLegal(licenseValidate.registrantInfo.ToLower());
        }

        // get maps
        yield return serverController.sc.StartCoroutine(serverController.sc.GetMaps(
            pageNum, maxPerPage, OrderColumnName(), userOnlyCheck.enabled, userStr, 
            menuControllerScript.difficultyMode
        ));

        //display mazes
        messageText.text = string.Empty;
        if (serverController.errorMessage.Length == 0)
        {
            // The first line of the reply holds the total match count. Each later line describes
            // one maze.
            string[] returnValues = serverController.responseData.Split("\n"[0]);
            totalCount = stringHelper.TryParseInt(returnValues[0]);
            // A negative parse result is treated as a reply that is not a count.
            if (totalCount > -1)
            {
                if (totalCount == 0)
                {
                    if (userOnlyCheck.enabled) messageText.text = noMazesText + "\n" + noPlayerMazesText;
                    else messageText.text = noMazesText;
                    StatusMessage(string.Empty, "No mazes found. Server response: " + serverController.responseData);
                    pageNum = 1;
                    totalPages = 1;
                    // Called with zero rows so that slots and models from the previous page are
                    // still cleared.
                    PopulateBrowser(returnValues, 0);
                }
                else
                {
                    // For example, 14 mazes at 6 per page gives ceil(14/6) = 3 pages.
                    totalPages = Mathf.CeilToInt(totalCount * (1f/maxPerPage));
                    StatusMessage(pageNum + " of " + totalPages, "mazes found, browser should populate");
                    int numToShow;
                    if (pageNum < totalPages) {
                        numToShow = totalCount;
                    }
                    else {
                        // On the last page, only the remainder is shown: with 14 mazes on page 3,
                        // that is 14 - 6*2 = 2.
                        numToShow = totalCount - maxPerPage*(totalPages-1);
                    }
                    // Earlier pages are capped at a full page. Every page is also capped by the
                    // number of rows actually received after the count line.
                    numToShow = Mathf.Min(numToShow, maxPerPage);
                    numToShow = Mathf.Min(numToShow, returnValues.Length-1);
                    PopulateBrowser(returnValues, numToShow);
                }
            }
            else
            {
                StatusMessage("An error has occured", "Server response: " + serverController.responseData);
                // Going back to the previous page and making it the last page disables Next, so
                // the user can only move back.
                pageNum = previousPageNum;
                totalPages = pageNum;
                orderParameter = -1;
            }
        }
        else
        {
            StatusMessage("Error occurred. Please check internet connection", "Server error: " + serverController.errorMessage);
            pageNum = previousPageNum;
            totalPages = pageNum;
            orderParameter = -1;
        }

        // Both the one-step and the ten-step buttons use the same bounds, because
        // IncrementBrowserPage clamps any step.
        prevButton.ButtonActive(pageNum > 1);
        nextButton.ButtonActive(pageNum < totalPages);
        prevTenButton.ButtonActive(pageNum > 1);
        nextTenButton.ButtonActive(pageNum < totalPages);
        // When the user-only filter finds nothing, sorting stays off, but the user-only button is
        // enabled again so the filter can be unchecked.
        UpdateOrderButtons(true, !(userOnlyCheck.enabled && totalCount==0));
    }

    /// <summary>
    /// Maps orderParameter to the column name sent to the server; any value outside 0..3, including
    /// -1, gives "id".
    /// </summary>
    public static string OrderColumnName()
    {
        string returnStr = null;
        switch (orderParameter)
        {
            case 0: returnStr = "id"; break;
            case 1: returnStr = "total"; break;
            case 2: returnStr = "wave"; break;
            case 3: returnStr = "name"; break;
            default: returnStr = "id"; break;
        }
        return returnStr;
    }

    public virtual void  StatusMessage(string str,  string logText)
    {
        // Example: with maxMessageLength 20, a 25-character message keeps 18 characters and adds
        // "...".
        if (str.Length > maxMessageLength) statusText.text = str.Substring(0,maxMessageLength-2) + "...";
        else statusText.text = str;
        // The log text is written only when running in the editor.
        if (Application.isEditor) Debug.Log(logText);
    }

    public virtual void  PopulateBrowser(string[] nameMazeList,  int numElements)
    {
        //get my registrant name
        string myRegistrant = null;
        // In demo mode this stays null, and unshare buttons are hidden regardless.
        if (!gameControllerScript.demo) {
            myRegistrant = licenseValidate.registrantInfo.ToLower();
            myRegistrant = stringHelper.MakeLegal(myRegistrant);
        }

        //prepare browser
        DeactivateMazeButtons();
        RemoveAllMazes();

        // Row fields in order: name, map string, colour, record count, top player, high wave,
        // registrant. The first array is replaced on each pass.
        string[] addressBook = new string[7];
        for (int fx=0; fx<numElements; fx++)
        {
            // The index is offset by one to skip the count line.
            addressBook = nameMazeList[fx+1].Split("\t"[0]);
            // A row without exactly seven fields is skipped, and its slot stays hidden from
            // DeactivateMazeButtons.
            if (addressBook.Length == 7)
            {
                mazeNameList[fx] = addressBook[0];
                mazeMapList[fx] = addressBook[1];
                mazeColorList[fx] = addressBook[2];
                LoadStats(fx,  addressBook[3],  addressBook[4],  addressBook[5]);
                mazeButtons[fx].SetActiveRecursively(true);
                //attach unshare button if this maze is from this user
                string mazeRegistrant = addressBook[6].ToLower();
                mazeRegistrant = stringHelper.MakeLegal(mazeRegistrant);
                // The unshare button appears only outside demo mode and only when the normalized
                // registrant matches this player's.
                unshareButtons[fx].SetActiveRecursively(!gameControllerScript.demo && mazeRegistrant==myRegistrant);
                //attach maze model
                mazeObjectList[fx] = (Transform) GameObject.Instantiate(mazeGraphicsObj[fx], Vector3.zero, Quaternion.identity);
                mazeGraphicsScript mgScript = (mazeGraphicsScript) mazeObjectList[fx].GetComponent(typeof(mazeGraphicsScript));
                mgScript.Initialize(MazeGenerator.ConvertStringToMaze(addressBook[1]), addressBook[2]);
                // The select coroutine runs on the model's own script, so destroying the model in
                // RemoveAllMazes also stops it.
                mgScript.StartCoroutine(mgScript.Select(true));
                mazeObjectList[fx].parent = markerList[fx];
                mazeObjectList[fx].localPosition = Vector3.zero;
                mazeObjectList[fx].localRotation = Quaternion.identity;
                mazeObjectList[fx].localScale = Vector3.one;

            }
        }

    }

    public virtual void  ToggleUserOnly()
    {
        // The checkbox texture's enabled flag is itself the filter state read by LoadMazeBrowser.
        userOnlyCheck.enabled = !userOnlyCheck.enabled;
        ReloadBrowser(orderParameter);
    }

    public virtual void  UnshareMaze(int browserPos)
    {
        // All controls stay disabled until the dialog is closed by confirming or cancelling.
        mazeToDelete = browserPos;
        TurnOffMazeButtons();
        UpdateOrderButtons(false, true);
        nextButton.ButtonActive(false);
        prevButton.ButtonActive(false);
        nextTenButton.ButtonActive(false);
        prevTenButton.ButtonActive(false);
        StatusMessage(string.Empty, "opening unshare dialog");
        ShowUnshareConfirmDialog(true);
    }

    public virtual IEnumerator  ConfirmUnshareMaze()
    {
        ShowUnshareConfirmDialog(false);
        StatusMessage("Deleting maze...", "confirmed unshare maze");

        // The server identifies the maze by the map string stored for that slot.
        yield return serverController.sc.StartCoroutine(serverController.sc.UnshareMaze(mazeMapList[mazeToDelete]));

        if (serverController.errorMessage.Length == 0)
        {
            // Success means no error and an empty reply; any reply text is shown as a failure.
            if (serverController.responseData.Length == 0) {
                // If the removed maze is the one held in the editor, its saved shared status is
                // cleared.
                if (mazeMapList[mazeToDelete] == MazeGenerator.editorMazeString) MazeGenerator.SaveEditorMazeSharedStatus(false);
                StatusMessage("Maze successfully removed", "maze successfully removed with no response from server");
            }
            else StatusMessage("An error has occured", "Server response: " + serverController.responseData);
        }
        else StatusMessage("An error has occured", "Server error: " + serverController.errorMessage);

        // The wait keeps the result on screen, because the reload that follows replaces the status
        // with "Loading...".
        yield return new WaitForSeconds(menuControllerScript.messageDisplayTime);

        ReloadBrowser(orderParameter);
    }

    /// <summary>
    /// The reload re-enables the controls that UnshareMaze turned off.
    /// </summary>
    public virtual void  CancelUnshareMaze()
    {
        ShowUnshareConfirmDialog(false);
        ReloadBrowser(orderParameter);
    }

    /// <summary>
    /// Cancel is disabled while the dialog is open. The slot's unshare graphic is hidden while the
    /// highlight marks that slot.
    /// </summary>
    public virtual void  ShowUnshareConfirmDialog(bool showHide)
    {
        unshareConfirmDialog.SetActiveRecursively(showHide);
        cancelButton.ButtonActive(!showHide);
        if (mazeToDelete > -1 && mazeToDelete < mazeButtonScripts.Length) {
            mazeHighlight.transform.localPosition = mazeButtonScripts[mazeToDelete].transform.localPosition;
            if (unshareButtonScripts[mazeToDelete].textureGraphics) unshareButtonScripts[mazeToDelete].textureGraphics.enabled = !showHide;
        }
        mazeHighlight.Activate(showHide);
    }

    //================================================================
    //  Support functions
    //================================================================
    public virtual void  LoadStats(int n,  string totalRecStr,  string leader,  string highWave)
    {
        //truncate maze name if necessary
        string buttonName = null;
        // Example: with maxNameLength 14, a 20-character name shows 12 characters plus "...". The
        // info box still gets the full name.
        if (mazeNameList[n].Length > maxNameLength) buttonName = mazeNameList[n].Substring(0,maxNameLength-2) + "...";
        else buttonName = mazeNameList[n];
        mazeButtonScripts[n].SetText(buttonName);

        // A negative count is shown as an error, 0 as no records, and anything else with the
        // leader and the high wave.
        int totalRecords = stringHelper.TryParseInt(totalRecStr);
        if (totalRecords > -1)
        {
            if (totalRecords == 0) {
                mazeButtonScripts[n].SetSecondaryText("no records");
                mazeButtonScripts[n].SetBoxText(mazeNameList[n], "No records have been submitted\nfor this maze yet","");
            }
            else
            {
                string countStr = totalRecords + " record";
                // Gives "1 record found…" but "3 records found…".
                if (totalRecords != 1) countStr += "s";
                countStr += " found for this maze";
                mazeButtonScripts[n].SetSecondaryText("High Wave: " + highWave);
                string scores = "Top player:  " + leader;
                mazeButtonScripts[n].SetBoxText(mazeNameList[n], scores, countStr);
            }
        }
        else {
            mazeButtonScripts[n].SetSecondaryText("High Wave: --");
            mazeButtonScripts[n].SetBoxText(mazeNameList[n], "An error occured","");
        }
    }

    /// <summary>
    /// Hides the slot objects entirely. TurnOffMazeButtons, by contrast, leaves them visible but
    /// inactive.
    /// </summary>
    public virtual void  DeactivateMazeButtons()
    {
        for (int fx=0; fx<mazeButtons.Length; fx++)
        {
            mazeButtons[fx].SetActiveRecursively(false);
        }
        for (int fx=0; fx<unshareButtons.Length; fx++)
        {
            unshareButtons[fx].SetActiveRecursively(false);
        }
    }

    public virtual void  TurnOffMazeButtons()
    {
        for (int fx=0; fx<mazeButtonScripts.Length; fx++)
        {
            mazeButtonScripts[fx].ButtonActive(false);
        }
        for (int fx=0; fx<unshareButtonScripts.Length; fx++)
        {
            unshareButtonScripts[fx].ButtonActive(false);
        }
    }

    public virtual void  UpdateOrderButtons(bool state,  bool enableSorting)
    {
        int q=0;
        for (int fx=0; fx<sortingButtons.Length; fx++)
        {
            // q tracks fx, so the button whose index equals the current order stays disabled. For
            // example, with orderParameter 2, buttons 0, 1 and 3 are enabled.
            sortingButtons[fx].ButtonActive(state && enableSorting && q!= orderParameter);
            q++;
        }
        // The user-only filter is never offered in demo mode.
        userOnlyButton.ButtonActive(state && !gameControllerScript.demo);
    }

    public virtual void  RemoveAllMazes()
    {
        for (int fx=0; fx<mazeObjectList.Length; fx++)
        {
            // Destroyed entries and entries never filled test false, so they are skipped without
            // clearing the array.
            if (mazeObjectList[fx]) Destroy(mazeObjectList[fx].gameObject);
        }
    }

    /// <summary>
    /// Each frame the light turns by rotAngle. Its intensity follows the eased distance from the
    /// start, which is greatest at 180 degrees, and the step speed grows with that same factor.
    /// </summary>
    public virtual IEnumerator  SpinBrowserLight()
    {
        float angleAbs = 0;
        browserLight.enabled = true;
        spinBrowserLightIndex++;
        int callIndex = spinBrowserLightIndex;
        float rotAngle = 0;
        // The loop ends after one full turn or when a newer call has incremented the counter.
        while (callIndex==spinBrowserLightIndex && rotAngle<360) {
            browserLightTrans.localRotation = browserLightInitRot * Quaternion.AngleAxis(rotAngle, -Vector3.up);
            if (rotAngle<=180) angleAbs = rotAngle;
            else angleAbs = 360-rotAngle;
            float rateFactor = RenteRa.EasyEase(angleAbs/180);
            browserLight.intensity = browserLightMaxIntensity * rateFactor;
            // Example: with velocity 180 and a factor of 1, the light turns (0.5 + 1) * 180 = 270
            // degrees per second; with a factor of 0, it turns 90.
            rotAngle += (0.5f + rateFactor) * browserLightVelocity * Time.deltaTime;
            yield return null;
        }
        // Only the newest sweep turns the light off, so an interrupted one cannot switch off a
        // running one.
        if (callIndex==spinBrowserLightIndex) browserLight.enabled = false;
    }
}
