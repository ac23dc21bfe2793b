// High waves, maze browser, sharing the user maze: against the server stand-in, as the trial.
using System;
using System.Collections;
using StandIns;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>
    /// The high-waves dialog is the component on the secondary panel at hiscoreDialogIndex.
    /// </summary>
    static hiscoreDialog Hiscore() { return (hiscoreDialog)Panel(menuControllerScript.hiscoreDialogIndex).GetComponent(typeof(hiscoreDialog)); }
    static GameObject Panel(int index) { return menuControllerScript.mc.secondaryMenuObjects[index]; }
    /// <summary>
    /// True only if some label drawn so far is exactly this text; the tests compare whole label
    /// strings.
    /// </summary>
    static bool Drawn(string text) { return EngineHost.labels.Contains(text); }

    // Runs one of serverController's requests to its end, as the dialogs wait for them.
    static void Send(IEnumerator request)
    {
        // The request is wrapped so that a flag is set after it ends; if it has not ended within
        // the limit, the assertion fails the test.
        bool done = false;
        serverController.sc.StartCoroutine(Then(request, () => done = true));
        Assert.True(EngineHost.RunUntil(() => done, 5));
    }

    static IEnumerator Then(IEnumerator request, Action after)
    {
        // Yielding the inner enumerator makes Unity run it as a nested coroutine to its end before
        // the callback runs.
        yield return request;
        after();
    }

    // The address of a server that has stopped: connections to it are refused.
    static string StoppedServerURL()
    {
        // The server is created and then disposed, so its address refuses connections, and any
        // request sent there fails.
        GameServer stopped = new GameServer();
        stopped.Dispose();
        return stopped.url;
    }

    static void PostScores(int maze, params string[] nameAndWave)
    {
        // The strings come in name-and-wave pairs, so the count must be even. Each score is posted
        // for the given maze at the current difficulty and finishes before the next is sent.
        for (int i = 0; i < nameAndWave.Length; i += 2)
            Send(serverController.sc.PostScore(nameAndWave[i], MazeGenerator.GetMazeString(maze), nameAndWave[i + 1], "", menuControllerScript.difficultyMode));
    }

    // The dialog as the end of an unlimited game opens it, with its arrow images as the scene has them.
    static hiscoreDialog OpenHighWaves(int maze, int waveNum)
    {
        // Names the arrow textures next and prev, so the tests can click the arrows by those
        // names.
        hiscoreDialog dialog = Hiscore();
        dialog.rightImage = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "next" };
        dialog.leftImage = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "prev" };
        sceneControllerScript.sc.MazeSelect(maze);
        sceneControllerScript.waveNum = waveNum;
        // Starts the coroutine that an ended game would run, with the maze and wave set
        // beforehand, then waits until the scores have loaded.
        menuControllerScript.mc.StartCoroutine(menuControllerScript.mc.HiscoreDialog());
        Assert.True(EngineHost.RunUntil(Loaded, 5));
        return dialog;
    }

    /// <summary>
    /// Loaded when the title is drawn and the rank column no longer shows its loading message.
    /// </summary>
    static bool Loaded() { return EngineHost.labels.Contains(hiscoreDialog.messageTitle) && !EngineHost.labels.Contains(Column("Rank") + "Loading..."); }

    /// <summary>
    /// Worked: Column("Rank", "    1") gives "Rank\n\n    1\n"; with no lines it gives "Rank\n\n",
    /// to which the tests append a single message.
    /// </summary>
    static string Column(string title, params string[] lines) { return title + "\n\n" + string.Concat(Array.ConvertAll(lines, l => l + "\n")); }

    // The browser's rows, previews, markers and sorting buttons, as the scene links them.
    static mazeBrowser Browser()
    {
        mazeBrowser mb = (mazeBrowser)Panel(menuControllerScript.mazeBrowserIndex).GetComponent(typeof(mazeBrowser));
        // One slot per row on a page; the tests expect six.
        int n = mazeBrowser.maxPerPage;
        mb.mazeButtonScripts = new menuButtonScript[n];
        mb.unshareButtonScripts = new menuButtonScript[n];
        mb.mazeButtons = new GameObject[n];
        mb.unshareButtons = new GameObject[n];
        mb.markerList = new Transform[n];
        mb.mazeGraphicsObj = new Transform[n];
        for (int i = 0; i < n; i++)
        {
            mb.mazeButtons[i] = (mb.mazeButtonScripts[i] = BrowserButton(mb, "PlayFromBrowser", i)).gameObject;
            mb.unshareButtons[i] = (mb.unshareButtonScripts[i] = BrowserButton(mb, "UnshareFromBrowser", i)).gameObject;
            mb.markerList[i] = new GameObject("Marker " + i).transform;
            mb.markerList[i].parent = mb.transform;
            // Each row's preview is taken from the user maze's graphics, which the browser is
            // expected to place on the row's marker.
            mb.mazeGraphicsObj[i] = sceneControllerScript.sc.mazeGraphics[MazeGenerator.userMazeIndex].transform;
        }
        mb.sortingButtons = new menuButtonScript[4];
        // Each of the four sorting buttons sends SortBrowserBy with its own column number, 0 to 3.
        for (int q = 0; q < 4; q++) mb.sortingButtons[q] = BrowserButton(mb, "SortBrowserBy", q);
        return mb;
    }

    static menuButtonScript BrowserButton(mazeBrowser mb, string action, int argument)
    {
        // Starts inactive, so the browser decides which rows and buttons to show.
        GameObject go = new GameObject(action + " " + argument) { active = false };
        go.transform.parent = mb.transform;
        menuButtonScript button = (menuButtonScript)go.AddComponent(typeof(menuButtonScript));
        button.action = action;
        button.argument = argument;
        // The row's info box, hidden until the row is hovered.
        button.displayBox = new GameObject("Box") { active = false };
        button.boxControl = (generalBox)button.displayBox.AddComponent(typeof(generalBox));
        return Link(button);
    }

    /// <summary>
    /// Snapshots of which buttons are enabled and which rows are shown, for comparison with bool
    /// arrays.
    /// </summary>
    static bool[] Active(menuButtonScript[] buttons) { return Array.ConvertAll(buttons, b => b.buttonActive); }
    static bool[] Shown(GameObject[] rows) { return Array.ConvertAll(rows, r => r.active); }
    /// <summary>
    /// The box's three lines in order: the maze name, the top player, and the record count.
    /// </summary>
    static string[] BoxText(menuButtonScript row) { return new[] { row.boxControl.description, row.boxControl.line2, row.boxControl.line3 }; }

    // A shared maze's layout: the normal maze with one border cell emptied.
    static string Map(int i)
    {
        char[] map = MazeGenerator.GetMazeString(MazeGenerator.normalMazeIndex).ToCharArray();
        // Index i picks which character of the maze string becomes 'n'; the tests use 0 to 7 for
        // their different shared mazes.
        map[i] = 'n';
        return new string(map);
    }

    // The user maze's editor, from the custom maze menu's button.
    static void StartEditor()
    {
        // The user maze is selected first, so the editor opens on it; the wait ends when the
        // editor's collapse object appears.
        sceneControllerScript.sc.MazeSelect(MazeGenerator.userMazeIndex);
        menuControllerScript.mc.SendMessage("StartMazeEditor", 0);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.mazeEditor && menuControllerScript.mc.editorCollapseObj.active, 10));
    }

    // The game's statics these tests read, as a fresh start has them.
    public OnlineTests()
    {
        // xUnit builds a new instance for each test, so these statics are reset before every test,
        // whatever an earlier test left in them.
        sceneControllerScript.waveNum = 0;
        sceneControllerScript.playing = sceneControllerScript.mazeEditor = false;
    }

    /// <summary>
    /// An unlimited trial game ends by opening high waves for its own maze and difficulty only. The
    /// name field and Submit are drawn, but nothing is posted.
    /// </summary>
    [Fact]
    public void UnlimitedTrialGameEndsWithTheHighWavesOfItsMazeAndDifficultyAndNoSubmitting()
    {
        StartGame();
        int maze = MazeGenerator.normalMazeIndex;
        // Bob and Cy tie on 9 and Ann has 7; the easy maze's score and Dee's score at another
        // difficulty must not appear.
        PostScores(maze, "Ann", "7", "Bob", "9", "Cy", "9");
        PostScores(MazeGenerator.easyMazeIndex, "Eve", "20");
        Send(serverController.sc.PostScore("Dee", MazeGenerator.GetMazeString(maze), "12", "", menuControllerScript.difficultyMode + 1));
        // Marking the maze complete is what lets unlimited waves be loaded for it.
        highScoreScript.mazeComplete[maze] = true;
        LoadMaze(maze);
        menuControllerScript.mc.SendMessage("LoadUnlimitedWaves", 0);
        Assert.True(EngineHost.RunUntil(Loaded, 120));

        // The game ends at wave 3, and that wave is shown in the dialog.
        Assert.Equal(3, sceneControllerScript.waveNum);
        Assert.True(Drawn(MazeGenerator.GetMazeName(maze) + " (" + sceneControllerScript.GetDifficulty() + ")"));
        Assert.True(Drawn("Posting High Waves is only available in the full version of WidgetTD"));
        Assert.True(Drawn("Wave 3"));
        // Tied waves share a rank, so two 9s are both rank 1 and the 7 is rank 3, not 2.
        Assert.True(Drawn(Column("Rank", "    1", "    1", "    3")));
        Assert.True(Drawn(Column("Name", "Bob", "Cy", "Ann")));
        Assert.True(Drawn(Column("Wave", "    9", "    9", "    7")));
        Assert.True(Drawn("1 of 1"));
        // With entries to show, the score text keeps its base top padding; the no-entries test
        // checks the collapsed offset.
        Assert.Equal(Hiscore().scoreTopPad, Hiscore().scoreGuiStyle.padding.top);

        // The trial shows the name field (Tab brings it up) and Submit, but takes no name and posts nothing.
        EngineHost.SendKeyEvent("tab", EventType.KeyDown);
        EngineHost.Frame();
        EngineHost.TypeText("textEntry", "Zed");
        EngineHost.Click("Submit");
        EngineHost.Frame();
        Assert.False(Drawn("Zed"));
        // Worked reply: a count line, then one name-tab-wave line per score, best first. Zed's
        // name is absent, so nothing was posted.
        Send(serverController.sc.GetHighWaves(1, 10, MazeGenerator.GetMazeString(maze), menuControllerScript.difficultyMode));
        Assert.Equal("3\nBob\t9\nCy\t9\nAnn\t7", serverController.responseData);

        EngineHost.Click("OK");
        Assert.True(EngineHost.RunUntil(() => !Hiscore().gameObject.active, 2));
        // Back at the maze menu, where the trial's licence dialog follows a finished trial game.
        Assert.True(EngineHost.RunUntil(() => LicenceDialog() != null, 30));
        Assert.False(sceneControllerScript.playing);
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// Ranks are shown only on page 1, and tied waves share a rank there. Paging stays within the
    /// count, except through a direct call past the end.
    /// </summary>
    [Fact]
    public void HighWavePagesRankOnPageOneOnlyWithTiesSharingARankAndEndWithTheRemainder()
    {
        StartGame();
        // 23 entries, waves 25, 25, 24, 24, ... : three pages, the last holding 3.
        string[] scores = new string[46];
        // Worked: i/2 uses integer division, so i = 0 and 1 give 25, i = 2 and 3 give 24, and so
        // on down to 14 for i = 22. That makes 23 entries over pages of 10, so 3 pages with 3 on
        // the last.
        for (int i = 0; i < 23; i++) { scores[2 * i] = "P" + i; scores[2 * i + 1] = (25 - i / 2).ToString(); }
        PostScores(MazeGenerator.normalMazeIndex, scores);
        OpenHighWaves(MazeGenerator.normalMazeIndex, 2);
        Assert.True(Drawn(Column("Rank", "    1", "    1", "    3", "    3", "    5", "    5", "    7", "    7", "    9", "    9")));
        Assert.True(Drawn("1 of 3"));

        // Prev does nothing on page 1, so only Next moves to page 2.
        EngineHost.Click("prev");
        EngineHost.Click("next");
        EngineHost.Frame();
        Assert.True(EngineHost.RunUntil(() => Drawn("2 of 3"), 2));
        // Off page 1 every rank shows as "-".
        Assert.True(Drawn(Column("Rank", "    -", "    -", "    -", "    -", "    -", "    -", "    -", "    -", "    -", "    -")));
        Assert.True(Drawn(Column("Name", "P10", "P11", "P12", "P13", "P14", "P15", "P16", "P17", "P18", "P19")));

        EngineHost.Click("next");
        Assert.True(EngineHost.RunUntil(() => Drawn("3 of 3"), 2));
        Assert.True(Drawn(Column("Name", "P20", "P21", "P22")));
        // Next on the last page leaves the count at 3 of 3.
        EngineHost.Click("next");
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.True(Drawn("3 of 3"));

        // A page past the end gets the count and no lines: only the lines received are read.
        Hiscore().IncrementPressed(1);
        Assert.True(EngineHost.RunUntil(() => Drawn("4 of 3"), 2));
        Assert.True(Drawn(Column("Name")));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void HighWaveLoadsRollBackOnAnErrorOrARefusalAndStaleRepliesAreDropped()
    {
        StartGame();
        string[] scores = new string[30];
        // Worked: waves 20 down to 6 give 15 entries, 10 on page 1 and 5 on page 2.
        for (int i = 0; i < 15; i++) { scores[2 * i] = "P" + i; scores[2 * i + 1] = (20 - i).ToString(); }
        PostScores(MazeGenerator.normalMazeIndex, scores);
        hiscoreDialog dialog = OpenHighWaves(MazeGenerator.normalMazeIndex, 2);
        string live = serverController.serverURL, stopped = StoppedServerURL();

        // Next fails and Back follows before the failure is read: only the later load may touch
        // the dialog.
        serverController.serverURL = stopped;
        // The Next request is started against the stopped server. After one frame the address is
        // switched back, so the following Back load is sent to the live server.
        dialog.IncrementPressed(1);
        EngineHost.Frame();
        serverController.serverURL = live;
        dialog.IncrementPressed(-1);
        EngineHost.Run(0.2f);
        // Page 1 is drawn again from the later load, and the stale failure does not replace it.
        Assert.True(Drawn("1 of 2") && Drawn(Column("Wave", "    20", "    19", "    18", "    17", "    16", "    15", "    14", "    13", "    12", "    11")));

        serverController.serverURL = stopped;
        EngineHost.Click("next");
        // A failed load shows the error in the rank column, keeps pageNum at 1, and stops drawing
        // the page count.
        Assert.True(EngineHost.RunUntil(() => Drawn(Column("Rank") + "Error occured. Please check internet connection"), 2));
        Assert.Equal(1, hiscoreDialog.pageNum);
        Assert.False(Drawn("1 of 2"));

        // Page 0 is refused by the server; both arrows stay off after it.
        serverController.serverURL = live;
        dialog.IncrementPressed(-1);
        // A request for page 0 is refused with reply text, and the dialog shows the refusal as an
        // error.
        Assert.True(EngineHost.RunUntil(() => Drawn(Column("Rank") + "Error occured"), 2));
        Assert.Equal(1, hiscoreDialog.pageNum);
        // After the refusal both arrows are off, so Next leaves the page at 1.
        EngineHost.Click("next");
        EngineHost.Run(0.2f);
        Assert.Equal(1, hiscoreDialog.pageNum);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void NoEntriesAndAGameEndedByWaveOneShowACollapsedDialogThatReturnCloses()
    {
        StartGame();
        // Wave 1 with no scores for the maze: the dialog shows the no-entries message and no wave
        // line.
        hiscoreDialog dialog = OpenHighWaves(MazeGenerator.normalMazeIndex, 1);
        Assert.True(Drawn(Column("Rank") + "No entries found for this maze"));
        Assert.False(Drawn("Wave 1"));
        // Collapsing shifts the score padding and the page label by bkgCollapse.y − bkgSize.y, the
        // difference of the two backgrounds' y sizes.
        Assert.Equal(dialog.scoreTopPad + (int)(dialog.bkgCollapse.y - dialog.bkgSize.y), dialog.scoreGuiStyle.padding.top);
        Assert.Equal(dialog.pageVertOffset + dialog.bkgCollapse.y - dialog.bkgSize.y, dialog.pageGuiStyle.contentOffset.y);

        // Return's key-up closes the dialog, as OK does.
        EngineHost.SendKeyEvent("return", EventType.KeyUp);
        Assert.True(EngineHost.RunUntil(() => !dialog.gameObject.active, 2));
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// The browser lists shared mazes newest first, with stats for the current difficulty and a
    /// preview on each row's marker. Playing one copies it into the user maze and returns to the
    /// maze menu.
    /// </summary>
    [Fact]
    public void BrowserShowsSharedMazesWithStatsAndPlaysOneAsTheUserMaze()
    {
        sceneControllerScript sc = StartGame();
        int difficulty = menuControllerScript.difficultyMode;
        Send(serverController.sc.ShareMaze("First maze", Map(0), "bc", "ann"));
        Send(serverController.sc.ShareMaze("Second maze", Map(1), "de", "bob"));
        // Ann's score is at the current difficulty; Cy's 30 is at another difficulty and must not
        // become the high wave.
        serverController.sc.UpdateStats(2, "Ann", "12", Map(1), difficulty);
        serverController.sc.UpdateStats(5, "Cy", "30", Map(1), difficulty + 1);
        // UpdateStats is not awaited, so a short run gives both updates time to reach the server
        // before the browser loads.
        EngineHost.Run(0.1f);
        mazeBrowser mb = Browser();
        menuControllerScript.mc.SendMessage("BrowseMazeDialog", 0);
        Assert.True(EngineHost.RunUntil(() => mb.statusText.text == "1 of 1", 5));

        // Newest first, each with its stats for the current difficulty and its preview on its marker.
        Assert.Equal(new[] { true, true, false, false, false, false }, Shown(mb.mazeButtons));
        Assert.Equal(new[] { "Second maze", "First maze" }, new[] { mb.mazeButtonScripts[0].textGraphics.text, mb.mazeButtonScripts[1].textGraphics.text });
        // The second maze's row shows Ann's 12; the first maze has no stats and reads "no
        // records".
        Assert.Equal("High Wave: 12", mb.mazeButtonScripts[0].secondaryText.text);
        Assert.Equal(new[] { "Second maze", "Top player:  Ann", "2 records found for this maze" }, BoxText(mb.mazeButtonScripts[0]));
        Assert.Equal("no records", mb.mazeButtonScripts[1].secondaryText.text);
        mazeGraphicsScript preview = (mazeGraphicsScript)mb.markerList[0].GetComponentInChildren(typeof(mazeGraphicsScript));
        // The preview is moved onto the row's marker.
        Assert.Equal(mb.markerList[0].position, preview.transform.position);
        Assert.Equal(string.Empty, mb.messageText.text);
        // The current order's button, the player-only filter and unsharing are off in the trial.
        Assert.Equal(new[] { false, true, true, true }, Active(mb.sortingButtons));
        Assert.False(mb.userOnlyButton.buttonActive);
        Assert.Equal(new bool[6], Shown(mb.unshareButtons));

        // Argument 1 is the second row, which is First maze because the list is newest first.
        menuControllerScript.mc.SendMessage("PlayFromBrowser", 1);
        EngineHost.Frame();
        // The shared maze's layout, name and colour become the user maze, marked as shared, and
        // the layout is saved under userMazeNameKey.
        Assert.Equal(new[] { Map(0), "First maze", "bc" }, new[] { MazeGenerator.editorMazeString, MazeGenerator.editorMazeName, MazeGenerator.editorMazeColor });
        Assert.True(MazeGenerator.editorMazeShared);
        Assert.Equal(Map(0), PlayerPrefs.GetString(MazeGenerator.userMazeNameKey));
        // The preview counts as false once it has been destroyed, so this checks that it was
        // removed when the browser closed.
        Assert.False(mb.gameObject.active || preview);
        Assert.True(menuControllerScript.mc.mazeMenuObject.active);
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// Sorting by a column re-enables the other buttons, Next by ten stops at the last page, long
    /// names are cut in the row but kept in full in the box, and a reply row with the wrong field
    /// count leaves its slot empty.
    /// </summary>
    [Fact]
    public void BrowserPagesAndSortsByColumnCutsLongNamesAndSkipsRowsWithoutSevenFields()
    {
        StartGame();
        string[] names = { "Hedge", "Labyrinthine passages", "Tab\tmaze", "Fork", "Alley", "Gauntlet", "Corner", "Bend" };
        for (int i = 0; i < names.Length; i++) Send(serverController.sc.ShareMaze(names[i], Map(i), "aa", "ann"));
        // Map(4) is Alley's layout, so Bo's stats show up on Alley's row.
        serverController.sc.UpdateStats(1, "Bo", "9", Map(4), menuControllerScript.difficultyMode);
        EngineHost.Run(0.1f);
        mazeBrowser mb = Browser();
        menuControllerScript.mc.SendMessage("BrowseMazeDialog", 0);
        Assert.True(EngineHost.RunUntil(() => mb.statusText.text == "1 of 2", 5));
        // Newest first; the row whose name holds a tab has eight fields and leaves its slot empty.
        Assert.Equal(new[] { true, true, true, true, true, false }, Shown(mb.mazeButtons));
        Assert.True(mb.nextButton.buttonActive && mb.nextTenButton.buttonActive);
        Assert.False(mb.prevButton.buttonActive);

        // Argument 3 sorts by name, so button 3 goes off and button 0 comes back on.
        menuControllerScript.mc.SendMessage("SortBrowserBy", 3);
        Assert.True(EngineHost.RunUntil(() => mb.sortingButtons[0].buttonActive, 5));
        Assert.Equal("name", mazeBrowser.OrderColumnName());
        Assert.Equal(new[] { true, true, true, false }, Active(mb.sortingButtons));
        Assert.Equal(new[] { "Alley", "Bend", "Corner", "Fork", "Gauntlet", "Hedge" }, Array.ConvertAll(mb.mazeButtonScripts, b => b.textGraphics.text));
        Assert.Equal(new[] { "Alley", "Top player:  Bo", "1 record found for this maze" }, BoxText(mb.mazeButtonScripts[0]));

        // A step of 10 is held at the last page, page 2, where only Labyrinthine passages shows;
        // the tab name sorts after it and is skipped.
        menuControllerScript.mc.SendMessage("IncrementBrowserPage", 10);
        Assert.True(EngineHost.RunUntil(() => mb.statusText.text == "2 of 2", 5));
        Assert.Equal(new[] { true, false, false, false, false, false }, Shown(mb.mazeButtons));
        // Worked: the row shows the first 12 characters of the 21-character name followed by
        // "...", and the box keeps the full name.
        Assert.Equal("Labyrinthine...", mb.mazeButtonScripts[0].textGraphics.text);
        Assert.Equal("Labyrinthine passages", mb.mazeButtonScripts[0].boxControl.description);
        Assert.False(mb.nextButton.buttonActive);
        Assert.True(mb.prevButton.buttonActive);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void BrowserTellsOfAnEmptyListAndOfAFailedLoadAfterWhichEveryOrderIsOffered()
    {
        StartGame();
        mazeBrowser mb = Browser();
        menuControllerScript.mc.SendMessage("BrowseMazeDialog", 0);
        // An empty list shows noMazesText, no page status and no rows.
        Assert.True(EngineHost.RunUntil(() => mb.messageText.text == mb.noMazesText, 5));
        Assert.Equal(string.Empty, mb.statusText.text);
        Assert.Equal(new bool[6], Shown(mb.mazeButtons));
        Assert.Equal(new[] { false, true, true, true }, Active(mb.sortingButtons));

        serverController.serverURL = StoppedServerURL();
        menuControllerScript.mc.SendMessage("SortBrowserBy", 2);
        Assert.True(EngineHost.RunUntil(() => mb.statusText.text != "Loading...", 5));
        // After a failed load the error text is cut to its first 17 characters plus "...", and all
        // four sorting buttons are offered.
        Assert.Equal("Error occurred. Pl...", mb.statusText.text);
        Assert.Equal(new[] { true, true, true, true }, Active(mb.sortingButtons));
        Assert.Equal(1, mazeBrowser.pageNum);
        // Page stays 1, and with no list both page arrows are off.
        Assert.False(mb.nextButton.buttonActive || mb.prevButton.buttonActive);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void BrowserOpenedAgainstAStoppedServerShowsNoRowWhileLoadingOrAfter()
    {
        StartGame();
        serverController.serverURL = StoppedServerURL();
        mazeBrowser mb = Browser();
        menuControllerScript.mc.SendMessage("BrowseMazeDialog", 0);
        // The loading status is set during the same SendMessage call, before any reply, and no
        // rows or unshare buttons show while loading or after the failure.
        Assert.Equal("Loading...", mb.statusText.text);
        Assert.Equal(new bool[6], Shown(mb.mazeButtons));
        Assert.Equal(new bool[6], Shown(mb.unshareButtons));
        Assert.False(mb.unshareConfirmDialog.active);
        Assert.True(EngineHost.RunUntil(() => mb.statusText.text != "Loading...", 5));
        Assert.Equal("Error occurred. Pl...", mb.statusText.text);
        Assert.Equal(new bool[6], Shown(mb.mazeButtons));
        Assert.Equal(new bool[6], Shown(mb.unshareButtons));
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// The editor's share dialog replaces the main-menu button. In the trial, Share changes nothing
    /// and sends nothing, and Cancel returns to the editor with the maze still unshared.
    /// </summary>
    [Fact]
    public void EditorOpensTheShareDialogWhereTheTrialSharesNothingAndCancelReturnsToTheEditor()
    {
        StartGame();
        menuControllerScript mc = menuControllerScript.mc;
        StartEditor();
        GameObject panel = Panel(menuControllerScript.shareDialogIndex);
        mc.SendMessage("ShareEditorMaze", 0);
        EngineHost.Frame();
        Assert.True(panel.active);
        Assert.False(mc.mainMenuButton.buttonActive);
        Assert.True(Drawn(shareMapDialog.messageTitle) && Drawn("Sharing mazes is only available in the full version of WidgetTD"));
        Assert.True(Drawn(MazeGenerator.editorMazeName));

        EngineHost.TypeText("nameEntry", "Zed's maze");
        EngineHost.Click("Share");
        // The dialog still shows the editor maze's name and not the typed one.
        EngineHost.Run(0.2f);
        Assert.True(Drawn(MazeGenerator.editorMazeName));
        Send(serverController.sc.GetMaps(1, mazeBrowser.maxPerPage, "id", false, null, menuControllerScript.difficultyMode));
        // A count line of "0" means no maze reached the server.
        Assert.Equal("0", serverController.responseData);

        EngineHost.Click("Cancel");
        Assert.True(EngineHost.RunUntil(() => !panel.active && mc.mainMenuButton.buttonActive, 2));
        Assert.True(sceneControllerScript.mazeEditor);
        Assert.False(MazeGenerator.editorMazeShared || MazeGenerator.mazeSharedActual);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ShareDialogKeepsTheFirstLineOfTheNameCutToFifteenCharactersAndWarnsOfBannedWords()
    {
        StartGame();
        StartEditor();
        string[] warnings = hiscoreDialog.badWordResponses.Split(',');
        // Worked cases: " Two\nlines" keeps its first line, trimmed to "Two"; the 16-character
        // name loses its last character; the third is drawn whole but draws a warning.
        foreach (string[] names in new[] { new[] { " Two\nlines", "Two" }, new[] { "The sixteen maze", "The sixteen maz" }, new[] { "Damn maze", "Damn maze" } })
        {
            MazeGenerator.editorMazeName = names[0];
            menuControllerScript.mc.SendMessage("ShareEditorMaze", 0);
            EngineHost.Frame();
            Assert.True(Drawn(names[1]), names[1]);
            // True if any of the comma-separated warning texts is drawn.
            bool warned = Array.Exists(warnings, Drawn);
            Assert.Equal(names[1] == "Damn maze", warned);
            // The trial notice is shown only when no warning is.
            Assert.Equal(!warned, Drawn("Sharing mazes is only available in the full version of WidgetTD"));
            EngineHost.Click("Cancel");
            Assert.True(EngineHost.RunUntil(() => !Panel(menuControllerScript.shareDialogIndex).active, 2));
        }
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ServerClientReportsARefusedConnectionAsAnErrorAndARefusalAsReplyText()
    {
        // Builds the server client alone, with no game scene.
        Build<serverController>("Server client");
        serverController.serverURL = StoppedServerURL();
        Send(serverController.sc.GetMaps(1, 6, "id", false, null, 0));
        // A refused connection fills errorMessage and leaves responseData empty.
        Assert.NotEqual(string.Empty, serverController.errorMessage);
        Assert.Equal(string.Empty, serverController.responseData);

        serverController.serverURL = server.url;
        Send(serverController.sc.UnshareMaze(Map(0)));
        // Unsharing an unknown maze is no error: the refusal arrives as reply text.
        Assert.Equal(new[] { "", "Maze not found" }, new[] { serverController.errorMessage, serverController.responseData });
        Send(serverController.sc.ShareMaze("Mine", Map(0), "ab", "ann"));
        Assert.Equal(new[] { "", "" }, new[] { serverController.errorMessage, serverController.responseData });
        Send(serverController.sc.GetMaps(1, 6, "id", false, null, 0));
        // Worked reply: a count line, then one tab-separated row of seven fields: name, layout,
        // colour, 0, two empty fields, and the sharer.
        Assert.Equal("1\nMine\t" + Map(0) + "\tab\t0\t\t\tann", serverController.responseData);
    }
}
