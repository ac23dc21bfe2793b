// Version check: the dialog at the game level's menu (SkipThisVersion, RemindLater), and CheckVersion's
// reading of the "[version,url]message" reply from the server stand-in.
using UnityEngine;
using Xunit;

public class VersionCheckTests : GameTest
{
    /// <summary>
    /// Set only by Started, and used by Check to run CheckVersion again on the same controller; the
    /// dialog tests never touch it.
    /// </summary>
    gameControllerScript gc;

    /// <summary>
    /// Used as the StartGameUntil condition, so the version dialog tests start once the menu level
    /// (2) is loaded and its secondary menu object 5 is up.
    /// </summary>
    static bool VersionDialogShown()
    {
        return EngineHost.levelsLoaded.Contains(2) && menuControllerScript.mc.secondaryMenuObjects[5].active;
    }

    [Fact]
    public void ANewerVersionRaisesTheDialogAtTheMenuWhereSkipThisVersionSavesIt()
    {
        server.versionText = "[1.3," + server.url + "new.html]Version 1.3";
        StartGameUntil(VersionDialogShown);
        // The licence dialog waits until the version dialog is closed, which the run after
        // SkipThisVersion checks.
        Assert.Null(LicenceDialog());
        Assert.False(menuControllerScript.mc.mainMenuButton.buttonActive);

        // Skipping writes the offered version into the stored Version, so a later check with 1.3
        // is no longer newer.
        menuControllerScript.mc.SendMessage("SkipThisVersion", 0);
        Assert.Equal("1.3", PlayerPrefs.GetString("Version"));
        Assert.True(EngineHost.RunUntil(() => LicenceDialog() != null, 5));
        Assert.False(menuControllerScript.mc.secondaryMenuObjects[5].active);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void RemindLaterClosesTheDialogForThisSessionAndStoresNothing()
    {
        server.versionText = "[1.3," + server.url + "new.html]Version 1.3";
        StartGameUntil(VersionDialogShown);
        menuControllerScript.mc.SendMessage("RemindLater", 0);
        Assert.True(EngineHost.RunUntil(() => LicenceDialog() != null, 5));
        // RemindLater leaves the stored Version at "1.0", the value the start stored.
        Assert.Equal("1.0", PlayerPrefs.GetString("Version"));
        EngineHost.Click("Play Demo");

        // Back at the menu after a game, the dialog stays away.
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.mainMenuButton.buttonActive, 5));
        // A played game followed by EndGame brings the menu back; the dialog must not return there
        // in the same session.
        LoadMaze(MazeGenerator.normalMazeIndex);
        menuControllerScript.mc.SendMessage("EndGame", 0);
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.playing && menuControllerScript.mc.mainMenuButton.buttonActive, 30));
        Assert.False(menuControllerScript.mc.secondaryMenuObjects[5].active);
        Assert.Empty(EngineHost.exceptions);
    }

    // The level-0 start has stored Version and checked once; each Check asks again with a new reply.
    void Started()
    {
        gc = BuildLevel0();
        // Loading level 1 marks the start as past its own version check, so later checks come only
        // from Check.
        Assert.True(EngineHost.RunUntil(() => EngineHost.levelsLoaded.Contains(1), 5));
    }

    void Check(string reply)
    {
        server.versionText = reply;
        gc.StartCoroutine(gc.CheckVersion());
        // The test relies on a single frame being enough for CheckVersion to read the local
        // server's reply and finish.
        EngineHost.Frame();
    }

    [Fact]
    public void MalformedRepliesNonWebAddressesAndFailedRequestsChangeNothing()
    {
        Started();
        string url = gameControllerScript.downloadURL, latest = gameControllerScript.latestVersion;
        string page = server.url + "new.html";
        foreach (string reply in new[] { "1.7," + page + "]", "]1.7," + page + "[", "[1.7 " + page + "]", "1.7,[" + page + "]",
            "[1.7]," + page, "[1.7,ftp://127.0.0.1/new.html]", "[1.7,new.html]", "[1.7,file:///tmp/new.html]" })
        {
            Check(reply);
            Assert.False(gameControllerScript.displayVersionDialog, reply);
            Assert.Equal(url, gameControllerScript.downloadURL);
            Assert.Equal(latest, gameControllerScript.latestVersion);
        }
        // A request to a missing file fails, and a failed request must leave the dialog and the
        // download address as they were.
        gameControllerScript.versionURL = server.url + "missing.txt";
        Check("[1.7," + page + "]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal(url, gameControllerScript.downloadURL);
    }

    [Fact]
    public void OnlyAVersionNewerThanTheStoredOneRaisesTheDialog()
    {
        Started();
        Check("[0.9," + server.url + "old.html]Old");
        Assert.False(gameControllerScript.displayVersionDialog);
        // An older reply raises no dialog, but latestVersion still takes the reply's version.
        Assert.Equal("0.9", gameControllerScript.latestVersion);

        Check("[1.2," + server.url + "new.html]Version 1.2 fixes");
        Assert.True(gameControllerScript.displayVersionDialog);
        Assert.Equal(server.url + "new.html", gameControllerScript.downloadURL);
        // The message is the text after the closing bracket.
        Assert.Equal("Version 1.2 fixes", gameControllerScript.versionMessage);

        // A skipped version stays stored; an older stored one gives way to this version.
        PlayerPrefs.SetString("Version", "1.2");
        Check("[1.2," + server.url + "new.html]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal("1.2", PlayerPrefs.GetString("Version"));
        PlayerPrefs.SetString("Version", "0.5");
        // 1.0 is not newer than the start's "1.0", so there is no dialog, yet the older stored 0.5
        // is replaced.
        Check("[1.0," + server.url + "new.html]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal("1.0", PlayerPrefs.GetString("Version"));
    }
}
