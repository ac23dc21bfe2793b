// Start-up, level fades, logo scene: from the level-0 object as the host builds it.
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    static bool LevelLoaded(int level) { return EngineHost.levelsLoaded.Contains(level); }

    [Fact]
    public void StartCountsLaunchRunsAsTrialChecksVersionAndFadesToLogo()
    {
        // The server reply names version 1.7, newer than the running 1.0, and is followed by text.
        server.versionText = "[1.7," + server.url + "new.html]Version 1.7";
        BuildLevel0();
        // After one frame the logo is not loaded yet, because the start-up fade has to run first.
        EngineHost.Frame();
        Assert.False(LevelLoaded(1));
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(1), 5));

        // After start-up the launch count in the prefs reads 2, the game runs as the trial, and it
        // saves its version as 1.0.
        Assert.Equal(2, PlayerPrefs.GetInt("numberOfLaunches"));
        Assert.True(gameControllerScript.demo);
        Assert.Equal("1.0", PlayerPrefs.GetString("Version"));
        // The newer 1.7 from the reply is kept, and displayVersionDialog is set.
        Assert.Equal("1.7", gameControllerScript.latestVersion);
        Assert.True(gameControllerScript.displayVersionDialog);
        // The window ends up 614 by 768.
        Assert.Equal(new[] { 614, 768 }, new[] { Screen.width, Screen.height });
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void HoldingLAtStartLoadsTheGameWithMusicMuted()
    {
        // L is held before the level-0 object exists, so start-up sees it. The first level loaded
        // is then the game, level 2, with no logo, and the music starts muted.
        EngineHost.PressKey("l");
        BuildLevel0();
        Assert.True(EngineHost.RunUntil(() => EngineHost.levelsLoaded.Count > 0, 10));
        Assert.Equal(new[] { 2 }, EngineHost.levelsLoaded.ToArray());
        Assert.Equal(gameControllerScript.muteTrack, gameControllerScript.currentMusicTrack);
    }

    [Fact]
    public void FadeLoadsAtHalfOpacityWaitsForTheLevelThenCleansUp()
    {
        GameObject loading = new GameObject("Loading");
        Loading overlay = (Loading)loading.AddComponent(typeof(Loading));
        overlay.loadingTexture = (GUITexture)loading.AddComponent(typeof(GUITexture));
        overlay.loadingText = (GUIText)new GameObject("Text").AddComponent(typeof(GUIText));
        overlay.loadingText.transform.parent = loading.transform;
        overlay.textMaterial = new Material(Shader.Find("GUI/Text Shader"));
        // No level-0 object is built in this test, so realTimeDelta is given one 60th of a second
        // here.
        gameControllerScript.realTimeDelta = 1f / 60f;

        // Fades to black, holds at half opacity while level 5 loads, and shows the loading overlay
        // with its text fully opaque.
        LevelLoadFade.FadeAndLoadLevel(5, Color.black, 0.5f, 0.5f, loading);
        LevelLoadFade fader = (LevelLoadFade)Object.FindObjectsOfType(typeof(LevelLoadFade))[0];
        Texture texture = fader.guiTexture.texture;
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(5), 3));
        Assert.Equal(0.5f, fader.guiTexture.color.a, 3);
        Loading shown = (Loading)Object.FindObjectsOfType(typeof(Loading))[0];
        Assert.Equal(1f, shown.loadingText.material.color.a, 3);

        // Two seconds later the fader is still there: it holds until FinishedLoading is called. It
        // then fades out, destroys itself, the shown overlay and its own texture, and clears
        // fading.
        EngineHost.Run(2);
        Assert.True(fader && LevelLoadFade.fading);
        LevelLoadFade.FinishedLoading(true);
        Assert.True(EngineHost.RunUntil(() => !fader, 3));
        Assert.False(shown || texture || LevelLoadFade.fading);
    }

    [Fact]
    public void LogoSceneFadesInLogosAfterAKeyThenStartsANewGame()
    {
        GUITexture logoTexture = null;
        EngineHost.levels[1] = () => logoTexture = Build<logoSceneController>("Logo", logo =>
            logo.logoTextures = new[] { (GUITexture)logo.gameObject.AddComponent(typeof(GUITexture)) },
            typeof(AudioListener)).logoTextures[0];
        BuildLevel0();
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(1), 5));
        EngineHost.Frame();
        // The logo starts transparent while the intro track plays.
        Assert.Equal(0f, logoTexture.color.a);
        Assert.Equal(gameControllerScript.introTrack, gameControllerScript.currentMusicTrack);

        float keyTime = Time.time;
        // After a key press, the game loads six to seven seconds later, and the logo is left at
        // half opacity.
        EngineHost.PressKey("space");
        Assert.True(EngineHost.RunUntil(() => LevelLoaded(2), 10));
        Assert.InRange(Time.time - keyTime, 6f, 7f);
        Assert.Equal(0.5f, logoTexture.color.a, 3);
    }

    [Fact]
    public void TrialLogoSceneGoesToTheIntroSplashWhenTheGameAsksForIt()
    {
        EngineHost.levels[1] = () => Build<logoSceneController>("Logo", logo => logo.logoTextures = new GUITexture[0]);
        // introSplash is set on the returned object right after it is built, before it runs, so
        // the trial's logo scene goes on to the splash, level 3, instead of the game.
        BuildLevel0().introSplash = true;
        Assert.True(EngineHost.RunUntil(() => EngineHost.levelsLoaded.Count == 2, 20));
        Assert.Equal(new[] { 1, 3 }, EngineHost.levelsLoaded.ToArray());
    }
}
