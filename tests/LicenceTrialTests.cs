// Licence dialog (first menu, licence button, keys, launch count), trial limits (maze and music
// buttons, the wave cap at demoWaveNum). No key is ever made, so every key here is refused.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game with no stored licence, so the menu is in trial mode;
/// AssertTrialGating holds the buttons a trial leaves on, and Dispose resets the static
/// completed-maze flags.
/// </summary>
public class LicenceTrialTests : GameTest
{
    [Fact]
    public void KeysWithoutBracketsInOrderOrWithOtherDigitsAreRefused()
    {
        // These keys fail to parse: the empty key, a key with no brackets, one with the brackets
        // reversed, and one with only the opening bracket.
        foreach (string key in new[] { "", "W123-4567BOB8901-2345", "W123-4567]BOB[8901-2345", "W123-4567[BOB8901-2345" })
        {
            Assert.False(licenseValidate.RetrieveUserInfo(key).valid, key);
            Assert.False(licenseValidate.ValidateLicense(key), key);
        }
        userInformation info = licenseValidate.RetrieveUserInfo("W123-4567[BOB]8901-2345");
        Assert.True(info.valid);
        // The name comes from between the brackets ("BOB"). The product code is the key's leading
        // letter ("W").
        Assert.Equal(new[] { "BOB", "W" }, new[] { info.info, info.productCode });
        // A key that parses is still refused. Changing the last digit from 5 to 6 is refused too,
        // so parsing and acceptance are separate checks.
        Assert.False(licenseValidate.ValidateLicense("W123-4567[BOB]8901-2345"));
        Assert.False(licenseValidate.ValidateLicense("W123-4567[BOB]8901-2346"));
    }

    [Fact]
    public void FirstMenuOpensTheDialogWhereAStrippedInvalidKeyKeepsTheTrialAndPlayDemoClosesIt()
    {
        // versionText holds a bracketed version and buy page. The Get Now link is that page with
        // ?ver=1.0&plat=w added.
        server.versionText = "[1.0," + server.url + "buy.html]";
        licenseValidate.registrantInfo = null;
        StartGameUntil(() => LicenceDialog() != null);
        menuControllerScript mc = menuControllerScript.mc;
        Assert.False(mc.mainMenuButton.buttonActive);
        EngineHost.Click("Type or paste registration key here");
        EngineHost.Frame();
        // Typing " w123 - 4567 [an na] 8901-2345 " sets registrantInfo to "ANNA". Spaces are
        // dropped and letters raised to upper case before the name is read.
        EngineHost.TypeText("textEntry", " w123 - 4567 [an na] 8901-2345 ");
        EngineHost.Frame();
        Assert.Equal("ANNA", licenseValidate.registrantInfo);

        EngineHost.Click("Unlock!");
        EngineHost.Click("Get Now...");
        EngineHost.Frame();
        Assert.Equal(new[] { server.url + "buy.html?ver=1.0&plat=w" }, EngineHost.openedURLs.ToArray());
        // Unlocking with a refused key keeps demo mode. Nothing is stored under "License", and the
        // label still reads "Trial Version 1.0".
        Assert.True(gameControllerScript.demo);
        Assert.False(PlayerPrefs.HasKey("License"));
        Assert.Equal("Trial Version 1.0", mc.versionIndicator[0].text);

        EngineHost.Click("Play Demo");
        // Play Demo closes the dialog. The main menu button comes back on and menu focus is
        // released before the wait of 5 runs out.
        Assert.True(EngineHost.RunUntil(() => mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus, 5));
        Assert.Null(LicenceDialog());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheLicenceButtonOpensTheDialogWithTheMenuMusicAndCurrencyButtonsOffUntilPlayDemo()
    {
        StartGame();
        menuControllerScript mc = menuControllerScript.mc;
        // Sending UserLicenseDialog opens the dialog directly. While it is open, the main,
        // currency, easy-music and every maze button are off.
        mc.SendMessage("UserLicenseDialog", 0);
        EngineHost.Frame();
        Assert.NotNull(LicenceDialog());
        Assert.False(mc.mainMenuButton.buttonActive || mc.currencyButton.buttonActive || mc.musicButtons[MazeGenerator.easyMazeIndex].buttonActive);
        Assert.DoesNotContain(true, mc.mazeMenus.Select(b => b.buttonActive));

        EngineHost.Click("Play Demo");
        Assert.True(EngineHost.RunUntil(() => mc.mainMenuButton.buttonActive, 5));
        Assert.Null(LicenceDialog());
        Assert.True(mc.currencyButton.buttonActive && mc.musicButtons[MazeGenerator.easyMazeIndex].buttonActive);
        AssertTrialGating(mc);
    }

    [Fact]
    public void TheDialogComesBackOnEveryThirdReturnToTheMenu()
    {
        sceneControllerScript sc = StartGame();
        menuControllerScript mc = menuControllerScript.mc;
        // There is one flag per finished game, licenseDialogCycleCount long. The expected {false,
        // false, true} puts the dialog on the third return only.
        bool[] shown = new bool[sc.licenseDialogCycleCount];
        for (int game = 0; game < shown.Length; game++)
        {
            LoadMaze(MazeGenerator.normalMazeIndex);
            mc.SendMessage("EndGame", 0);
            // The wait ends either at the dialog or at the plain menu, so a return without the
            // dialog does not time out.
            Assert.True(EngineHost.RunUntil(() => LicenceDialog() != null || (mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus), 20));
            shown[game] = LicenceDialog() != null;
            if (shown[game]) EngineHost.Click("Play Demo");
            Assert.True(EngineHost.RunUntil(() => mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus, 5));
        }
        Assert.Equal(new[] { false, false, true }, shown);
        Assert.Empty(EngineHost.exceptions);
    }

    static void AssertTrialGating(menuControllerScript mc)
    {
        // In maze order, entries 1, 4 and 5 are on and 0, 2 and 3 are off. The demo button stays
        // on, and the hard and impossible tracks stay off.
        Assert.Equal(new[] { false, true, false, false, true, true }, mc.mazeMenus.Select(b => b.buttonActive));
        Assert.True(mc.licenseDemoButton.buttonActive);
        Assert.False(mc.musicButtons[MazeGenerator.hardMazeIndex].buttonActive);
        Assert.False(mc.musicButtons[MazeGenerator.impossibleMazeIndex].buttonActive);
    }

    [Fact]
    public void TrialKeepsMazes023AndTheHardAndImpossibleMusicOffWhenTheMenuReturns()
    {
        StartGame();
        menuControllerScript mc = menuControllerScript.mc;
        AssertTrialGating(mc);
        // The first MainMenu message leaves every maze entry off. A second brings the trial
        // pattern back, so the gating is applied again as the menu returns.
        mc.SendMessage("MainMenu", 0);
        EngineHost.Frame();
        Assert.DoesNotContain(true, mc.mazeMenus.Select(b => b.buttonActive));
        mc.SendMessage("MainMenu", 0);
        EngineHost.Frame();
        AssertTrialGating(mc);

        // Choosing a track re-applies the music buttons: the playing one off, the trial's two still off.
        mc.SendMessage("SelectTrackButton", MazeGenerator.normalMazeIndex);
        Assert.False(mc.musicButtons[MazeGenerator.normalMazeIndex].buttonActive);
        Assert.True(mc.musicButtons[MazeGenerator.easyMazeIndex].buttonActive && mc.musicButtons[4].buttonActive);
        AssertTrialGating(mc);
    }

    [Fact]
    public void TrialPlayStopsWhenWaveDemoWaveNumWouldStartWithTheDemoCompleteScreen()
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript maze = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        // The list is cut to four waves, the first two repeated, so the counter reads "/4" and
        // play soon reaches demoWaveNum.
        maze.waveList = new[] { maze.waveList[0], maze.waveList[1], maze.waveList[0], maze.waveList[1] };
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.demoCompleteObject.active, 120));
        Assert.False(sceneControllerScript.playing);
        // The stop happens as wave demoWaveNum would begin. The counter and the saved progress
        // both show demoWaveNum - 1 waves done.
        Assert.Equal(sc.demoWaveNum, sceneControllerScript.waveNum);
        Assert.Equal((sc.demoWaveNum - 1) + "/4", sc.waveInd.text);
        Assert.Equal(sc.demoWaveNum - 1, PlayerPrefs.GetInt(maze.mazeName));

        // The menu comes back with the licence dialog at once.
        Assert.True(EngineHost.RunUntil(() => LicenceDialog() != null, 60));
        Assert.False(menuControllerScript.mc.demoCompleteObject.active);
        EngineHost.Click("Play Demo");
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.mainMenuButton.buttonActive, 5));
        AssertTrialGating(menuControllerScript.mc);
        Assert.Empty(EngineHost.exceptions);
    }

    public override void Dispose()
    {
        // mazeComplete is static, so a maze marked done here would carry into the next test. It is
        // reset to six false entries.
        highScoreScript.mazeComplete = new bool[6];
        base.Dispose();
    }

    [Fact]
    public void TrialUnlimitedPlayDrawsOnlyTheWavesBeforeDemoWaveNum()
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript normal = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        // Saved progress beyond the wave count is read by the progress label built next, and it
        // marks the normal maze as done.
        PlayerPrefs.SetInt(normal.mazeName, normal.waveList.Length + 1);
        Build<highScoreScript>("Normal progress", h => { h.mazeInfo = normal; h.mazeNumber = MazeGenerator.normalMazeIndex; }, typeof(GUIText));
        waveScript[] generic = { Wave(EnemyPrefab("A")), Wave(EnemyPrefab("B")), Wave(EnemyPrefab("C")), Wave(EnemyPrefab("D")) };
        sc.genericMaze.waveList = generic;
        LoadMaze(MazeGenerator.normalMazeIndex);
        menuControllerScript.mc.SendMessage("LoadUnlimitedWaves", 0);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        // The four generic waves are distinct. Sorted by their place in generic, the drawn waves
        // must be exactly the first demoWaveNum - 1, whatever order mazeInfo holds them in.
        Assert.Equal(generic.Take(sc.demoWaveNum - 1), sceneControllerScript.mazeInfo.waveList.OrderBy(w => System.Array.IndexOf(generic, w)));
    }

    [Fact]
    public void TheLaunchCountMessageShowsFromTheTenthToTheFortyNinthLaunch()
    {
        // 9, 10, 49 and 50 sit on both sides of each bound, so bonus is on only for 10 through 49.
        // Every Initialize call also adds one to the stored count.
        foreach (int launches in new[] { 9, 10, 49, 50 })
        {
            PlayerPrefs.SetInt("numberOfLaunches", launches);
            licenseValidate.Initialize();
            Assert.Equal(launches > 9 && launches < 50, licenseValidate.bonus);
            Assert.Equal(launches + 1, PlayerPrefs.GetInt("numberOfLaunches"));
        }
        // The text from the pass at 49 is still there after the pass at 50, which left bonus off.
        Assert.Contains(" 49 times", licenseValidate.bonusText);
    }
}
