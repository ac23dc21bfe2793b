// Splash scene, quit: the trial's intro splash after the logo, and the user's quit request.
using UnityEngine;
using Xunit;

public class SplashQuitTests : GameTest
{
    /// <summary>
    /// True once the host has loaded the given level index at any point in the test.
    /// </summary>
    static bool LevelLoaded(int level) { return EngineHost.levelsLoaded.Contains(level); }

    // The level-0 object started as far as the logo (level 1); the splash is level 3.
    static gameControllerScript StartToLogo()
    {
        // The logo scene is built with no logo textures and the splash scene is built bare, so
        // each level runs only its controller.
        EngineHost.levels[1] = () => Build<logoSceneController>("Logo", logo => logo.logoTextures = new GUITexture[0]);
        EngineHost.levels[3] = () => Build<splashSceneController>("Splash");
        gameControllerScript gc = BuildLevel0();
        // Returns once the start-up fade has loaded the logo.
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(1), 5));
        return gc;
    }

    [Fact]
    public void IntroSplashEndsTheFadeShowsForItsTimeThenStartsANewGame()
    {
        gameControllerScript gc = StartToLogo();
        // Setting introSplash sends the logo scene on to the splash instead of straight to the
        // game.
        gc.introSplash = true;
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(3), 10));
        // The splash's time is measured from its load. It waits for the load fade to end first, so
        // the game loads after displayTime plus levelFadeInTime.
        float shown = Time.time;
        Assert.True(EngineHost.RunUntil(() => !LevelLoadFade.fading, 2));
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(2), 10));
        Assert.Equal(new[] { 1, 3, 2 }, EngineHost.levelsLoaded.ToArray());
        float expected = splashSceneController.displayTime + gc.levelFadeInTime;
        Assert.InRange(Time.time - shown, expected, expected + 0.1f);
    }

    [Fact]
    public void FirstQuitIsCancelledMutesTheMusicShowsTheSplashThenQuitsOnce()
    {
        gameControllerScript gc = StartToLogo();
        float asked = Time.time;
        // The first quit request is cancelled, and a second one on the next frame does not end the
        // run either. The music is muted at once.
        Application.Quit();
        EngineHost.Frame();
        Application.Quit();
        Assert.False(EngineHost.quit);
        Assert.Equal(gameControllerScript.muteTrack, gameControllerScript.currentMusicTrack);

        // The run ends only after the splash has faded in, been shown for displayTime and waited
        // one more second, and no purchase page is opened.
        Assert.True(EngineHost.RunUntil(() => EngineHost.quit, 10));
        Assert.Equal(new[] { 1, 3 }, EngineHost.levelsLoaded.ToArray());
        float expected = gc.splashFadeInTime + splashSceneController.displayTime + 1;
        Assert.InRange(Time.time - asked, expected, expected + 0.1f);
        Assert.Empty(EngineHost.openedURLs);
    }

    [Fact]
    public void AKeyOnTheQuitSplashOpensThePurchasePageAndQuitsButAModifierAloneDoesNot()
    {
        // The version reply holds a version number and a purchase page address inside brackets.
        server.versionText = "[1.1," + server.url + "buy.html]";
        StartToLogo();
        Application.Quit();
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(3), 2));
        // A modifier key held for half a second does not end the splash. A letter key quits within
        // one frame and opens the page with the running version 1.0 and plat=w added as
        // parameters.
        EngineHost.PressKey("left shift");
        EngineHost.Run(0.5f);
        Assert.False(EngineHost.quit);

        EngineHost.ReleaseKey("left shift");
        EngineHost.PressKey("p");
        EngineHost.Frame();
        Assert.True(EngineHost.quit);
        Assert.Equal(new[] { server.url + "buy.html?ver=1.0&plat=w" }, EngineHost.openedURLs.ToArray());
    }
}
