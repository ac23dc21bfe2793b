// S8 version check: CheckVersion's reading of the "[version,url]message" reply from the server stand-in.
using UnityEngine;
using Xunit;

public class VersionCheckTests : GameTest
{
    readonly gameControllerScript gc;

    // The level-0 start has stored Version and checked once; each Check asks again with a new reply.
    public VersionCheckTests()
    {
        gc = BuildLevel0();
        Assert.True(EngineHost.RunUntil(() => EngineHost.levelsLoaded.Contains(1), 5));
    }

    void Check(string reply)
    {
        server.versionText = reply;
        gc.StartCoroutine(gc.CheckVersion());
        EngineHost.Frame();
    }

    [Fact]
    public void MalformedRepliesNonWebAddressesAndFailedRequestsChangeNothing()
    {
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
        gameControllerScript.versionURL = server.url + "missing.txt";
        Check("[1.7," + page + "]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal(url, gameControllerScript.downloadURL);
    }

    [Fact]
    public void OnlyAVersionNewerThanTheStoredOneRaisesTheDialog()
    {
        Check("[0.9," + server.url + "old.html]Old");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal("0.9", gameControllerScript.latestVersion);

        Check("[1.2," + server.url + "new.html]Version 1.2 fixes");
        Assert.True(gameControllerScript.displayVersionDialog);
        Assert.Equal(server.url + "new.html", gameControllerScript.downloadURL);
        Assert.Equal("Version 1.2 fixes", gameControllerScript.versionMessage);

        // A skipped version stays stored; an older stored one gives way to this version.
        PlayerPrefs.SetString("Version", "1.2");
        Check("[1.2," + server.url + "new.html]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal("1.2", PlayerPrefs.GetString("Version"));
        PlayerPrefs.SetString("Version", "0.5");
        Check("[1.0," + server.url + "new.html]");
        Assert.False(gameControllerScript.displayVersionDialog);
        Assert.Equal("1.0", PlayerPrefs.GetString("Version"));
    }
}
