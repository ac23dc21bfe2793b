// Main menu, speed and pause, difficulty, guide pages, tutorial, currency and
// health bars: from the game level's menu, each started by its button's action (the shared helpers
// of the menu tests are here).
using UnityEngine;
using Xunit;

public partial class MenuTests : GameTest
{
    /// <summary>
    /// Reads the controller's static instance on every access, so each test gets the menu
    /// controller of the scene it built itself and not one kept from an earlier test.
    /// </summary>
    static menuControllerScript mc { get { return menuControllerScript.mc; } }

    /// <summary>
    /// Secondary panels are found by their index in the controller's list; the tests pass the
    /// controller's index constants where it has them, and 3 for the end-game dialog.
    /// </summary>
    static GameObject Panel(int index) { return mc.secondaryMenuObjects[index]; }

    // What a menuButtonScript sends on release: its action and argument.
    static void Send(string action, int argument = 0)
    {
        // The same message and argument a released button would send, delivered straight to the
        // controller.
        mc.SendMessage(action, argument);
        // One engine frame runs after the message, so anything the action leaves for the next
        // frame has happened before the caller asserts.
        EngineHost.Frame();
    }

    // A button's label, as the scene gives it a GUIText.
    static GUIText Label(menuButtonScript button)
    {
        // The new component is stored as the button's textGraphics and also returned, so the test
        // can read the text the controller writes into it.
        return button.textGraphics = (GUIText)button.gameObject.AddComponent(typeof(GUIText));
    }

    // The top and bottom GUI bars as the scene lays them out: a tenth of the view each.
    static void Bars()
    {
        // Both bars get the same treatment and differ only in their vertical position.
        foreach (cameraScreenAspect bar in new[] { sceneControllerScript.sc.topGUI, sceneControllerScript.sc.bottomGUI })
        {
            // The bar is switched off and on around the rect change, so whatever it does on
            // becoming active sees the new rect.
            bar.gameObject.active = false;
            // In viewport fractions, the top bar covers y from 0.9 to 1 and the bottom bar y from
            // 0 to 0.1, each spanning the full width.
            bar.originalCameraRect = new Rect(0, bar == sceneControllerScript.sc.topGUI ? 0.9f : 0, 1, 0.1f);
            bar.gameObject.active = true;
        }
    }

    /// <summary>
    /// The game button's label and dialog depend on the game state: Quit with nothing loaded, End
    /// while a maze plays, Save in the maze editor. A second MainMenu closes the menu again, so the
    /// message toggles it.
    /// </summary>
    [Fact]
    public void MainMenuShowsTheGameButtonForTheStateAndEndGameReturnsToTheMazeMenu()
    {
        StartGame();
        // The label is added before the menu first opens, so the controller has a GUIText to write
        // the button's text into.
        GUIText label = Label(mc.gameButton);
        Send("MainMenu");
        Assert.True(mc.menuObject.active && menuControllerScript.menuFocus);
        Assert.Equal("Quit", label.text);
        Assert.Equal("Quit?", mc.endGameDialogText.text);
        Assert.Same(mc.quitGameBox, mc.gameButton.displayBox);
        Send("MainMenu");
        Assert.False(mc.menuObject.active || menuControllerScript.menuFocus);

        LoadMaze(MazeGenerator.normalMazeIndex);
        Send("MainMenu");
        Assert.Equal("End", label.text);
        Assert.Same(mc.endGameBox, mc.gameDialogClose.displayBox);
        // The end-game dialog replaces the main menu, and EndGame then closes the dialog and stops
        // play.
        Send("EndGameDialog");
        Assert.True(Panel(3).active);
        Assert.False(mc.menuObject.active);
        Send("EndGame");
        Assert.False(Panel(3).active || sceneControllerScript.playing);
        // The maze menu and its main-menu button come back over later frames, so the test polls
        // for them within a limit instead of checking at once.
        Assert.True(EngineHost.RunUntil(() => mc.mazeMenuObject.active && mc.mainMenuButton.buttonActive, 10));

        Send("StartMazeEditor");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.mazeEditor && mc.mainMenuButton.buttonActive, 10));
        Send("MainMenu");
        Assert.Equal("Save", label.text);
        Assert.Equal("Save?", mc.endGameDialogText.text);
        // A non-empty list would mean some step logged an exception even though every assertion
        // passed.
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// Clicks on the menu's background or on either GUI bar keep the menu open. A click anywhere
    /// else closes it and clears the hover flag, except the click that ends on the frame the menu
    /// opens.
    /// </summary>
    [Fact]
    public void AClickClosesTheMenuOnlyOffTheMenuAndTheBarsAndNotOnTheOpeningFrame()
    {
        StartGame();
        Bars();
        // The background starts inactive under the menu object; the test later expects it to be
        // active while the menu is open.
        GameObject background = new GameObject("Menu background") { active = false };
        background.transform.parent = mc.menuObject.transform;
        // A GUITexture places itself by its transform in viewport space, so this centre and scale
        // cover x and y from 0.25 to 0.75 of the view.
        background.transform.position = new Vector3(0.5f, 0.5f, 1);
        background.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        background.AddComponent(typeof(GUITexture));
        // This lets hovering the background set the controller's mouse-over-menu flag, which the
        // first click checks.
        background.AddComponent(typeof(mouseOverMenuScript));

        Send("MainMenu");
        ClickAt(300, 384); // on the menu
        Assert.True(menuControllerScript.mouseOverMenu);
        ClickAt(100, 740); // on the top bar
        ClickAt(100, 30); // on the bottom bar
        Assert.True(background.active && menuControllerScript.menuFocus);
        // This click falls outside the background and both bars, so it closes the menu and clears
        // the hover flag.
        ClickAt(100, 300);
        Assert.False(menuControllerScript.menuFocus || mc.menuObject.active || menuControllerScript.mouseOverMenu);

        // The menu opens on the frame a click outside it ends: that click does not close it.
        ClickAt(100, 300);
        mc.SendMessage("MainMenu", 0);
        EngineHost.Frame();
        Assert.True(menuControllerScript.menuFocus);
        // A later click outside the menu does close it, which shows that only the click on the
        // opening frame was ignored.
        ClickAt(100, 300);
        Assert.False(menuControllerScript.menuFocus);
    }

    /// <summary>
    /// Each panel writes only its own preference when it closes: the mouse panel writes
    /// sensitivity, the resolution panel writes no volume, and the audio panel writes the volume.
    /// The guide saves its page when a page is turned.
    /// </summary>
    [Fact]
    public void EachPanelSavesOnlyItsOwnSettingsWhenItClosesAndTheGuidePageOnlyWhileNavigating()
    {
        sceneControllerScript sc = StartGame();
        // The live volume and sensitivity are set before any panel opens, so the test can tell
        // which panel's close writes each of them to PlayerPrefs.
        gameControllerScript.gc.AdjustVolume(0.8f, sc.mainAudioListener);
        accelLookScript.sensitivity = 7;
        Send("MainMenu");
        Send("MouseDialog");
        Assert.True(Panel(menuControllerScript.mouseIndex).active);
        Assert.False(mc.menuObject.active);
        // MainMenu sent while a panel is open closes the panel and brings back the main menu
        // instead of closing everything.
        Send("MainMenu");
        Assert.False(Panel(menuControllerScript.mouseIndex).active);
        Assert.True(mc.menuObject.active);
        Assert.Equal(7f, PlayerPrefs.GetFloat("sensitivity", 0));
        Assert.False(PlayerPrefs.HasKey("volume"));

        Send("ResolutionSettings");
        Send("MainMenu");
        Assert.False(PlayerPrefs.HasKey("volume"));
        Send("AudioDialog");
        Send("MainMenu");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("volume", 0));

        Send("GuideDialog");
        // An argument of 1 steps one page forward from the first guide page, and the new page is
        // saved at once.
        Send("GuidePage", 1);
        Assert.Equal(menuControllerScript.firstGuidePage + 1, PlayerPrefs.GetInt("guidePage"));
        // Closing the guide does not save its page over one saved meanwhile.
        PlayerPrefs.SetInt("guidePage", menuControllerScript.lastGuidePage);
        Send("MainMenu");
        Assert.False(mc.guideNavBack.active || mc.guideNavNext.active);
        Assert.Equal(menuControllerScript.lastGuidePage, PlayerPrefs.GetInt("guidePage"));
        // With the guide already closed, this second MainMenu closes the menu itself.
        Send("MainMenu");
        Assert.False(menuControllerScript.menuFocus);
    }

    /// <summary>
    /// Speed and pause both go through the time scale. Pausing also fades the volume and holds the
    /// wave countdown, and holding Fire2 doubles time only while it is held.
    /// </summary>
    [Fact]
    public void SpeedAndPauseButtonsScaleTimeFadeTheVolumeAndHoldTheCountdown()
    {
        StartGame();
        GUIText speed = Label(mc.speedButton), pause = Label(mc.pauseButton);
        LoadMaze(MazeGenerator.normalMazeIndex);
        // The countdown to the first wave is running once startWave is true.
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        Send("ToggleTimeScale");
        Assert.Equal("SLOW", speed.text);
        // With the speed doubled, the fixed step is halved from 0.02 to 0.01, so each physics step
        // still covers the same real time.
        Assert.Equal(new[] { 2f, 0.01f }, new[] { Time.timeScale, Time.fixedDeltaTime });

        Send("UserPause");
        Assert.Equal("PLAY", pause.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(mc.startButton.buttonActive);
        // With the time scale at 0, running for longer than the whole countdown does not end it.
        EngineHost.Run(sceneControllerScript.mazeInfo.countdownTime + 1);
        Assert.True(sceneControllerScript.startWave);
        // While paused, the listener volume is the saved volume scaled by pausedVolume and passed
        // through VolumeLevel, compared to 3 decimal places.
        Assert.Equal(gameControllerScript.VolumeLevel(gameControllerScript.audioVolume * gameControllerScript.gc.pausedVolume), AudioListener.volume, 3);

        Send("UserPause");
        Assert.Equal("PAUSE", pause.text);
        Assert.Equal(2f, Time.timeScale);
        // Once time runs again the countdown ends within its own length.
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.startWave, sceneControllerScript.mazeInfo.countdownTime));
        Assert.Equal(gameControllerScript.VolumeLevel(gameControllerScript.audioVolume), AudioListener.volume, 3);

        Send("ToggleTimeScale");
        Assert.Equal(new[] { 1f, 0.02f }, new[] { Time.timeScale, Time.fixedDeltaTime });
        // Fire2 doubles the unscaled rate only while it is held; releasing it returns the scale to
        // 1 and the label to SPEED.
        EngineHost.PressButton("Fire2");
        EngineHost.Frame();
        Assert.Equal(2f, Time.timeScale);
        EngineHost.ReleaseButton("Fire2");
        EngineHost.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("SPEED", speed.text);
        Assert.Empty(EngineHost.exceptions);
    }

    /// <summary>
    /// AdjustTimeScale is exercised on statics alone, with no scene built.
    /// </summary>
    [Fact]
    public void TimeScaleDoublesWithTheSpeedKeyStopsWhenPausedAndTheFixedStepKeepsItsRealLength()
    {
        // All three flags are cleared first, so each result depends only on the flags set after
        // this line.
        gameControllerScript.gamePaused = gameControllerScript.keyDoubleTime = gameControllerScript.mouseDoubleTime = false;
        gameControllerScript.fastFixedDelta = 1;
        gameControllerScript.AdjustTimeScale(0.5f);
        // Worked: a factor of 0.5 with no doubling gives a time scale of 0.5 and leaves the fixed
        // step at 0.02.
        Assert.Equal(new[] { 0.5f, 0.02f }, new[] { Time.timeScale, Time.fixedDeltaTime });
        gameControllerScript.keyDoubleTime = true;
        gameControllerScript.AdjustTimeScale(1.5f);
        Assert.Equal(3f, Time.timeScale);
        // Worked: a factor of 1.5 doubled by the key gives a scale of 3 and a step of 0.02/3,
        // about 0.00667 seconds of game time, which is still 0.02 real seconds.
        Assert.Equal(0.02f / 3, Time.fixedDeltaTime, 5);
        gameControllerScript.gamePaused = true;
        gameControllerScript.AdjustTimeScale(1.5f);
        Assert.Equal(new[] { 0f, 0.02f }, new[] { Time.timeScale, Time.fixedDeltaTime });
        // While paused, the scale is 0 and the step is back at 0.02, but the factor of 1.5 is kept
        // for when play resumes.
        Assert.Equal(1.5f, gameControllerScript.timeScaleFactor);
    }

    [Fact]
    public void DifficultyButtonsChangeTheModeAndCollapseTheWindowSavedWhenItHides()
    {
        StartGame();
        // A fresh start is in mode 1, and no difficulty is saved yet.
        Assert.Equal(1, menuControllerScript.difficultyMode);
        // Choosing a mode switches off that mode's button and switches the other on, so only the
        // mode that is not in use can be picked.
        Send("ChangeDifficulty", 0);
        Assert.Equal(0, menuControllerScript.difficultyMode);
        Assert.False(mc.difficultyMenuButtons[0].buttonActive);
        Assert.True(mc.difficultyMenuButtons[1].buttonActive);
        Assert.Equal("casual", sceneControllerScript.GetDifficulty());
        // Collapsing hides the full window and swaps in the first collapse graphic, but writes
        // nothing to PlayerPrefs yet.
        Send("CollapseDifficultyWindow");
        Assert.False(mc.difficultyMaxObject.active);
        Assert.Same(mc.difficultyCollapseGraphics[0], mc.difficultyCollapseButton.textureGraphics);
        Assert.False(PlayerPrefs.HasKey("difficultyMode"));

        // Loading a maze hides the collapse object, and both the mode and the collapsed flag are
        // written at that point.
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.False(mc.difficultyCollapseObj.active);
        Assert.Equal(0, PlayerPrefs.GetInt("difficultyMode"));
        Assert.True(PlayerPrefsX.GetBoolean("difficultyCollapsed"));
    }

    [Fact]
    public void DifficultyDialogSavesEasierOnAFreshInstallOriginalOtherwiseAndShowsASavedModeInItsDisabledGrid()
    {
        // With firstLaunch set, building the dialog saves mode 0 and marks the window as
        // collapsed.
        gameControllerScript.firstLaunch = true;
        Build<difficultyModeDialog>("Difficulty dialog");
        // Reading with a default of -1 tells an unsaved mode apart from a saved 0.
        Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefs.GetInt("difficultyMode", -1), PlayerPrefs.GetInt("difficultyCollapsed") });
        // The grid is disabled, so clicking the Original choice leaves the selection at the saved
        // mode 0.
        EngineHost.Click("Original");
        EngineHost.Frame();
        Assert.Equal(0, difficultyModeDialog.selectionGridInt);

        PlayerPrefs.DeleteAll();
        gameControllerScript.firstLaunch = false;
        Build<difficultyModeDialog>("Difficulty dialog");
        // When it is not a first launch and nothing is saved, the dialog saves mode 1.
        Assert.Equal(1, PlayerPrefs.GetInt("difficultyMode", -1));

        PlayerPrefs.SetInt("difficultyMode", 0);
        Build<difficultyModeDialog>("Difficulty dialog");
        // A mode saved earlier is shown in the grid instead of being overwritten.
        Assert.Equal(0, difficultyModeDialog.selectionGridInt);
    }

    // A guide page's arrow: an animated texture.
    static Guide Arrow(GameObject page)
    {
        // The arrow starts inactive under its page; the test expects its animation once that page
        // is shown.
        GameObject arrow = new GameObject("Guide arrow") { active = false };
        arrow.transform.parent = page.transform;
        Guide guide = (Guide)arrow.AddComponent(typeof(Guide));
        guide.graphicsTex = (GUITexture)arrow.AddComponent(typeof(GUITexture));
        // Links the texture and transform that the Guide animates, as the scene would have them.
        guide.thisTransform = arrow.transform;
        return guide;
    }

    /// <summary>
    /// Back and Next step through the guide pages and show only where a step is possible. Reopening
    /// the guide returns to the saved page, and an arrow on a shown page scales up and fades out.
    /// </summary>
    [Fact]
    public void GuidePagesStepWithBackAndNextReopenAtTheSavedPageAndAnimateTheirArrows()
    {
        StartGame();
        int first = menuControllerScript.firstGuidePage, last = menuControllerScript.lastGuidePage;
        Guide arrow = Arrow(Panel(first + 1));
        Send("MainMenu");
        Send("GuideDialog");
        Assert.True(Panel(first).active && mc.guideNavNext.active);
        Assert.False(mc.guideNavBack.active);
        Send("GuidePage", 1);
        Assert.False(Panel(first).active);
        Assert.True(Panel(first + 1).active && mc.guideNavBack.active && mc.guideNavNext.active);
        Assert.Equal(first + 1, PlayerPrefs.GetInt("guidePage"));
        // Worked: after 0.5 seconds on the page the arrow is at maxScale with alpha 0.5; after 1.1
        // more, 1.6 in all, its alpha is 0.
        EngineHost.Run(0.5f);
        Assert.Equal(arrow.maxScale, arrow.transform.localScale);
        Assert.Equal(0.5f, arrow.graphicsTex.color.a, 3);
        EngineHost.Run(1.1f);
        Assert.Equal(0f, arrow.graphicsTex.color.a, 3);

        // The first MainMenu closes the guide back to the main menu, and the second closes the
        // menu.
        Send("MainMenu");
        Send("MainMenu");
        Assert.False(Panel(first + 1).active || menuControllerScript.menuFocus);
        Send("MainMenu");
        // The guide reopens at the page saved when it was last turned, first + 1, not at the first
        // page.
        Send("GuideDialog");
        Assert.True(Panel(first + 1).active);
        // Steps forward until the last page, where Next is hidden and Back is shown.
        for (int page = first + 1; page < last; page++) Send("GuidePage", 1);
        Assert.True(Panel(last).active && mc.guideNavBack.active);
        Assert.False(mc.guideNavNext.active);
    }

    // The first launch: no launch counted yet; level 0 started with L held loads the game level,
    // whose menu offers the tutorial.
    static void FirstLaunch()
    {
        // Loading level 2 builds the game scene, so the level change that level 0 starts lands in
        // it.
        EngineHost.levels[2] = () => BuildGameScene();
        EngineHost.PressKey("l");
        BuildLevel0();
        // The mc check uses Unity's object-to-bool conversion, which is false until a menu
        // controller exists, so Panel is only read after the scene is built.
        Assert.True(EngineHost.RunUntil(() => mc && Panel(menuControllerScript.tutorialDialogIndex).active, 30));
        EngineHost.ReleaseKey("l");
    }

    [Fact]
    public void FirstLaunchOffersTheTutorialWhosePagesStepAndClampWithTheNavigationButtons()
    {
        FirstLaunch();
        // Sending CancelDialog from the tutorial offer starts play in the tutorial maze.
        Send("CancelDialog");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.playing && mc.tutorialObject.active, 10));
        Assert.Equal(MazeGenerator.tutorialMazeIndex, sceneControllerScript.currentMazeIndex);
        // On the first page, navigation buttons 2 and 4 are on and 0 and 1 are off; on later pages
        // this flips.
        Assert.True(mc.tutorialPages[0].active && mc.tutorialNavigation[2].buttonActive && mc.tutorialNavigation[4].buttonActive);
        Assert.False(mc.tutorialPages[1].active || mc.tutorialNavigation[0].buttonActive || mc.tutorialNavigation[1].buttonActive);

        Send("IncrementTutorialPage", 1);
        Assert.True(mc.tutorialPages[1].active && mc.tutorialNavigation[0].buttonActive && mc.tutorialNavigation[1].buttonActive);
        Assert.False(mc.tutorialPages[0].active || mc.tutorialNavigation[2].buttonActive);
        // Worked: page 7 is past the end and lands on page 2, the last, where button 4 goes off.
        Send("TutorialPage", 7);
        Assert.True(mc.tutorialPages[2].active);
        Assert.False(mc.tutorialNavigation[4].buttonActive);
        // Worked: 2 − 5 = −3, which is held at page 0.
        Send("IncrementTutorialPage", -5);
        Assert.True(mc.tutorialPages[0].active);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void SkippingTheTutorialOfferLeavesTheMazeMenuOpen()
    {
        FirstLaunch();
        // Skipping returns to the maze menu without playing and clears the first-launch flag.
        Send("SkipTutorial");
        Assert.True(EngineHost.RunUntil(() => mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus, 5));
        Assert.False(sceneControllerScript.playing || gameControllerScript.firstLaunch);
        Assert.True(mc.mazeMenuObject.active);
    }

    /// <summary>
    /// The currency button cycles the symbol and saves its index, and the text shows the symbol
    /// followed by the credit. The health button cycles each enemy's bar through three states.
    /// </summary>
    [Fact]
    public void CurrencyButtonCyclesTheSymbolAndHealthButtonCyclesTheEnemiesBars()
    {
        StartGame();
        // From the default index 0 one step gives index 1, the second symbol, which is saved under
        // Currency.
        Send("NextCurrencySymbol");
        Assert.Equal("\u02d8", currencyScript.currSymbol);
        Assert.Equal("\u02d8" + sceneControllerScript.displayCredit, currencyScript.cs.currencyText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Currency"));

        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        Send("StartWave");
        Assert.True(EngineHost.RunUntil(() => enemyListScript.aliveEnemyCount > 0, 5));
        // One more frame after the first enemy appears lets its health bar finish setting up
        // before it is read.
        EngineHost.Frame();
        Healthbar bar = enemyListScript.aliveList[0].healthbar;
        Assert.False(bar.healthBar.enabled);
        // Worked cycle: off, then bar and background with no text, then bar with text and outline,
        // then off again.
        Send("ToggleHealth");
        Assert.True(bar.healthBar.enabled && bar.bkgBar.enabled);
        Assert.False(bar.textInd.enabled);
        Send("ToggleHealth");
        Assert.True(bar.healthBar.enabled && bar.textInd.enabled && bar.textOutline[1].enabled);
        Send("ToggleHealth");
        Assert.False(bar.healthBar.enabled || bar.textInd.enabled);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ASavedCurrencyOutsideTheListShowsAQuestionMarkAndTheNextWrapsToTheFirst()
    {
        // Index 17 is outside the symbol list, so the shown symbol is "?".
        PlayerPrefs.SetInt("Currency", 17);
        StartGame();
        Assert.Equal("?", currencyScript.currSymbol);
        // The next index after one outside the list wraps to 0, the dollar sign, and 0 is saved.
        Send("NextCurrencySymbol");
        Assert.Equal("$", currencyScript.currSymbol);
        Assert.Equal(0, PlayerPrefs.GetInt("Currency"));
    }
}
