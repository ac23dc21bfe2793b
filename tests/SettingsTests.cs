// Audio and music volume, look sensitivity, resolution, music tracks: the settings
// panels of the game level's menu and the level-0 object's rules behind them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class MenuTests
{
    // A slider as a settings panel holds one: its behaviour by name, a knob to drag, its aspect script.
    static menuSliderScript Slider(int panel, Type behaviour, float min, float max, float y)
    {
        // The knob is created inactive so the range, sliderType and the cached transform and
        // texture below are all set before its scripts awaken. Its name and sliderType are both
        // the behaviour type's name, which ties the knob to its behaviour.
        GameObject knob = new GameObject(behaviour.Name) { active = false };
        knob.transform.parent = Panel(panel).transform;
        // An x of 0.85 is halfway along the 0.75 to 0.95 track that the later position checks
        // measure against. The y only keeps sliders on the same panel apart.
        knob.transform.position = new Vector3(0.85f, y, 5);
        knob.transform.localScale = new Vector3(0.04f, 0.04f, 1);
        knob.AddComponent(typeof(GUITexture));
        knob.AddComponent(typeof(buttonScreenAspect));
        knob.AddComponent(behaviour);
        // The slider is added after the behaviour it drives, and the cast is sound because
        // AddComponent returns the component it created.
        menuSliderScript slider = (menuSliderScript)knob.AddComponent(typeof(menuSliderScript));
        slider.sliderType = behaviour.Name;
        slider.minSensitivity = min;
        slider.maxSensitivity = max;
        slider.thisTransform = knob.transform;
        slider.textureGraphics = knob.guiTexture;
        return slider;
    }

    // Points at the knob, presses it and drags it to x, a fraction of the screen's width.
    static void Drag(menuSliderScript slider, float x)
    {
        // Screen fractions are turned into pixels, so on a 614 by 768 screen a knob at (0.85, 0.6)
        // is pressed at about (522, 461). Each change gets its own frame so the slider sees hover,
        // press, move and release in separate updates.
        Vector3 p = slider.transform.position;
        EngineHost.SetMouse(p.x * Screen.width, p.y * Screen.height);
        EngineHost.Frame();
        EngineHost.PressButton("Fire1");
        EngineHost.Frame();
        EngineHost.SetMouse(x * Screen.width, p.y * Screen.height);
        EngineHost.Frame();
        EngineHost.ReleaseButton("Fire1");
        EngineHost.Frame();
    }

    // The next run of the game over the same prefs, its statics as a new process has them.
    static sceneControllerScript NextStart()
    {
        // The three statics are zeroed by hand because a new process would not carry them, so any
        // value seen after this start must have been read back from the prefs.
        EngineHost.Reset();
        accelLookScript.sensitivity = gameControllerScript.audioVolume = gameControllerScript.musicVolume = 0;
        sceneControllerScript sc = StartGame();
        // One second of running lets start-up read and apply the saved values before the caller
        // checks them.
        EngineHost.Run(1);
        return sc;
    }

    /// <summary>
    /// Joins each size as width "x" height with spaces, for example "1920x1080 1280x720", so a
    /// whole list compares in one assertion.
    /// </summary>
    static string Sizes(Resolution[] list) { return string.Join(" ", list.Select(r => r.width + "x" + r.height)); }

    [Fact]
    public void VolumeSlidersSetTheListenerAndMusicVolumesSavedOnCloseAndReadAtTheNextStart()
    {
        StartGame();
        // Both sliders sit on the audio panel, sound above music, and each covers volumes 0 to 1.
        menuSliderScript sound = Slider(menuControllerScript.audioIndex, typeof(menuSliderAudio), 0, 1, 0.6f);
        menuSliderScript music = Slider(menuControllerScript.audioIndex, typeof(menuSliderMusic), 0, 1, 0.4f);
        EngineHost.Run(1); // the volume fade after the licence dialog ends
        Send("MainMenu");
        Send("AudioDialog");
        // The knob opens halfway along the track, so the sound slider starts at half of its 0 to 1
        // range.
        Assert.Equal(0.85f, sound.transform.position.x, 3);
        // Dragging to 0.95, the track's top end, gives volume 1. Dragging music to 0.8 is a
        // quarter of the way along, so musicVolume becomes 0.25 and the music source plays at half
        // of VolumeLevel(0.25).
        Drag(sound, 0.95f);
        Drag(music, 0.8f);
        Assert.Equal(1f, AudioListener.volume, 3);
        Assert.Equal(0.5f * gameControllerScript.VolumeLevel(0.25f), gameControllerScript.gc.musicSource.volume, 3);
        // Dragging changes only the live volumes. The value is written to the prefs when the panel
        // closes on the next line.
        Assert.False(PlayerPrefs.HasKey("volume"));
        Send("MainMenu");
        Assert.Equal(1f, PlayerPrefs.GetFloat("volume", 0), 3);

        // After a restart with the statics zeroed, both volumes come back from the prefs at the
        // same levels.
        NextStart();
        Assert.Equal(1f, AudioListener.volume, 3);
        Assert.Equal(0.5f * gameControllerScript.VolumeLevel(0.25f), gameControllerScript.gc.musicSource.volume, 3);
    }

    [Fact]
    public void VolumeFollowsALogCurveAndFadesToThePausedLevelWithTheNewestFadeWinning()
    {
        // The curve keeps its ends at 0 and 1 but pulls the middle low, so half the slider gives
        // about 0.24 of full volume.
        Assert.Equal(new[] { 0f, 0.2403f, 1f }, new[] { 0f, 0.5f, 1f }.Select(t => (float)System.Math.Round(gameControllerScript.VolumeLevel(t), 4)));
        gameControllerScript gc = BuildLevel0();
        EngineHost.Run(1);
        // Sound and music start at full so that any drop seen afterwards can only come from the
        // fade.
        gc.AdjustVolume(1, null);
        gc.AdjustMusicVolume(1, 1);
        // A fade with true takes both volumes to the paused level within half a second, and the
        // music again runs at half the listener's value.
        gc.StartCoroutine(gc.FadeVolume(true, null));
        EngineHost.Run(0.5f);
        Assert.Equal(gameControllerScript.VolumeLevel(gc.pausedVolume), AudioListener.volume, 3);
        Assert.Equal(0.5f * gameControllerScript.VolumeLevel(gc.pausedVolume), gc.musicSource.volume, 3);

        // A fade back up is interrupted 0.15 s in by a new fade down. The volume is then strictly
        // between the paused level and full, and the later fade still reaches the paused level, so
        // the earlier fade does not keep pushing it up.
        gc.StartCoroutine(gc.FadeVolume(false, null));
        EngineHost.Run(0.15f);
        Assert.InRange(AudioListener.volume, gameControllerScript.VolumeLevel(gc.pausedVolume) + 0.01f, 0.99f);
        gc.StartCoroutine(gc.FadeVolume(true, null));
        EngineHost.Run(0.5f);
        Assert.Equal(gameControllerScript.VolumeLevel(gc.pausedVolume), AudioListener.volume, 3);
    }

    [Fact]
    public void LookSliderSetsTheSensitivitySavedOnCloseAndReadByTheGameScene()
    {
        StartGame();
        // The range 1 to 20 maps onto the track from 0.75 to 0.95 of the screen's width, so a
        // value v sits at 0.75 + 0.2 * (v - 1) / 19.
        menuSliderScript look = Slider(menuControllerScript.mouseIndex, typeof(menuSliderMouse), 1, 20, 0.5f);
        Send("MainMenu");
        Send("MouseDialog");
        Assert.Equal(0.75f + 0.2f * (accelLookScript.defaultSensitivity - 1) / 19, look.transform.position.x, 3);
        // 0.85 is halfway along the track, so the sensitivity becomes 1 + 19 * 0.5 = 10.5.
        Drag(look, 0.85f);
        Assert.Equal(10.5f, accelLookScript.sensitivity, 3);
        Send("MainMenu");
        Assert.Equal(10.5f, PlayerPrefs.GetFloat("sensitivity", 0), 3);

        NextStart();
        Assert.Equal(10.5f, accelLookScript.sensitivity, 3);
    }

    [Fact]
    public void SliderPinsAnOutOfRangeValueToItsEndAndDragsClampToItsRange()
    {
        StartGame();
        // 30 is above the slider's top value of 20.
        accelLookScript.sensitivity = 30;
        menuSliderScript look = Slider(menuControllerScript.mouseIndex, typeof(menuSliderMouse), 1, 20, 0.5f);
        Send("MainMenu");
        Send("MouseDialog");
        // The out-of-range value pins the knob to the track's right end at 0.95 rather than
        // placing it beyond.
        Assert.Equal(0.95f, look.transform.position.x, 3);
        // A drag to 0.5, left of the track, stops the knob at 0.75 and gives the minimum of 1. The
        // later drag to 0.8, a quarter of the way along, gives 1 + 19 * 0.25 = 5.75.
        Drag(look, 0.5f);
        Assert.Equal(0.75f, look.transform.position.x, 3);
        Assert.Equal(1f, accelLookScript.sensitivity, 3);
        Drag(look, 0.8f);
        Assert.Equal(5.75f, accelLookScript.sensitivity, 3);
    }

    [Fact]
    public void ResolutionPanelStepsTheHeightTogglesFullScreenAndAcceptLetterboxesTheView()
    {
        sceneControllerScript sc = StartGame();
        Bars();
        // A bare button placed at the view's right edge (x 1) shows how buttonScreenAspect moves
        // objects once the view is letterboxed.
        GameObject button = new GameObject("Button") { active = false };
        button.transform.localPosition = new Vector3(1, 0.5f, 0);
        button.AddComponent(typeof(buttonScreenAspect));
        button.active = true;
        Send("MainMenu");
        Send("ResolutionSettings");
        // In a window the indicator shows only the height under "vert". The accept and windowed
        // buttons stay off until a change is pending or full screen is chosen.
        Assert.Equal("vert\n768", mc.resolutionIndicator.text);
        Assert.False(mc.acceptResButton.buttonActive || mc.windowedButton.buttonActive);
        Assert.True(mc.fullscreenButton.buttonActive && mc.incrementResUpButton.buttonActive && mc.incrementResDownButton.buttonActive);

        // One step up takes the height from 768 to 800 and turns accept on. Choosing full screen
        // then shows both width and height.
        Send("IncrementResolution", 1);
        Assert.Equal("vert\n800", mc.resolutionIndicator.text);
        Assert.True(mc.acceptResButton.buttonActive);
        Send("ToggleFullScreen");
        Assert.Equal("1280\nx800", mc.resolutionIndicator.text);
        Assert.True(mc.windowedButton.buttonActive);
        Assert.False(mc.fullscreenButton.buttonActive);

        // The new mode takes effect on the frame after accepting.
        Send("AcceptResolution");
        EngineHost.Frame();
        Assert.Equal(new[] { 1280, 800 }, new[] { Screen.width, Screen.height });
        Assert.True(Screen.fullScreen);
        Assert.False(mc.acceptResButton.buttonActive);
        // The 0.8 view is letterboxed into the middle half of the 1.6 screen.
        Assert.Equal(0.25f, sc.topGUI.currentRect.x, 3);
        Assert.Equal(0.5f, sc.topGUI.currentRect.width, 3);
        // On the 1280 by 800 screen, x is 0.25 * 1280 = 320 and width is 0.5 * 1280 = 640. This
        // top bar keeps a y of 720 and a height of 80.
        Assert.Equal(new Rect(320, 720, 640, 80), sc.topGUI.currentPixRect);
        // The button at the view's right edge, x 1, lands at 0.25 + 0.5 * 1 = 0.75, and its scale
        // halves along with the view.
        Assert.Equal(0.75f, button.transform.localPosition.x, 3);
        Assert.Equal(0.5f, button.transform.localScale.x, 3);
    }

    [Fact]
    public void ResolutionListsAreSortedDeduplicatedOnePerHeightWhenWindowedAndStepsClampAtTheEnds()
    {
        EngineHost.SetScreen(614, 768, false, 1920, 1080, 60, 75);
        // Sizes are sorted by height, tallest first, then by width within each height, widest
        // first, with each size listed once.
        Assert.Equal("1920x1080 1680x1050 1280x1024 1600x900 1440x900 1152x864 1280x800 1366x768 1024x768 1280x720 800x600 640x480",
            Sizes(ScreenMethods.GetSortedResolutions()));
        ScreenMethods.nextFullScreen = false;
        Resolution[] windowed = ScreenMethods.GetAppropriateList();
        // The windowed list keeps only the widest size for each height, so 1440x900 and 1024x768
        // drop out.
        Assert.Equal("1920x1080 1680x1050 1280x1024 1600x900 1152x864 1280x800 1366x768 1280x720 800x600 640x480", Sizes(windowed));

        // Sets a pending size of 600 by 700.
        ScreenMethods.UpdatePixelRes(600, 700);
        ScreenMethods.CopyPixelRes();
        // 700 is nearest to 720, which is index 7 in the windowed list (1080, 1050, 1024, 900,
        // 864, 800, 768, 720).
        Assert.Equal(7, ScreenMethods.GetClosestIndex(windowed));
        // Correction snaps the pending height to the listed 720 and reports a change. A second
        // call finds the height already listed and returns false.
        Assert.True(ScreenMethods.ResolutionCorrection());
        Assert.Equal(720, ScreenMethods.nextPixelRes.height);
        Assert.False(ScreenMethods.ResolutionCorrection());
        // The width follows from the height and the window's shape: 720 * 614 / 768 rounds to 576.
        Assert.Equal(576, ScreenMethods.GetHorizontalResolution());
        // A positive step moves to a taller size at a lower index, from 720 to 768. Steps past
        // either end clamp to 480 and 1080.
        ScreenMethods.IncrementResolution(1);
        Assert.Equal(768, ScreenMethods.nextPixelRes.height);
        ScreenMethods.IncrementResolution(-20);
        Assert.Equal(480, ScreenMethods.nextPixelRes.height);
        ScreenMethods.IncrementResolution(20);
        Assert.Equal(1080, ScreenMethods.nextPixelRes.height);

        ScreenMethods.nextFullScreen = true;
        // In full screen the match also weighs width: of the two sizes 768 high, 1024x768 at index
        // 8 is nearer to 1000 than 1366x768 is.
        ScreenMethods.nextPixelRes = new Resolution { width = 1000, height = 770 };
        Assert.Equal(8, ScreenMethods.GetClosestIndex(ScreenMethods.GetAppropriateList()));
        // In full screen, correction leaves this pending size alone, and the width stays at the
        // 1000 that was set.
        Assert.False(ScreenMethods.ResolutionCorrection());
        Assert.Equal(1000, ScreenMethods.GetHorizontalResolution());
    }

    [Fact]
    public void AWindowIsCorrectedToAListedHeightWhenTheDesktopShrinks()
    {
        BuildLevel0();
        EngineHost.Run(1);
        // The window opens 768 high.
        Assert.Equal(768, Screen.height);
        // Shrinking the desktop to 1280 by 720 gets the window set, within 0.1 s, to 720 high and
        // 576 wide, which keeps the same 0.8 shape.
        EngineHost.SetScreen(614, 768, false, 1280, 720);
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { 576, 720 }, new[] { Screen.width, Screen.height });
    }

    [Fact]
    public void MusicButtonsSwitchTheTrackAfterAFadeAndMuteStopsIt()
    {
        StartGame();
        AudioSource music = gameControllerScript.gc.musicSource;
        // musicButtons[4] is off before any track is chosen.
        Assert.False(mc.musicButtons[4].buttonActive);
        Send("SelectTrackButton", MazeGenerator.normalMazeIndex);
        float sent = Time.realtimeSinceStartup;
        // The new track starts about a second after the request, once the old track has faded.
        Assert.True(EngineHost.RunUntil(() => music.isPlaying, 3));
        Assert.InRange(Time.realtimeSinceStartup - sent, 0.9f, 1.1f);
        Assert.Same(gameControllerScript.gc.musicTracks[MazeGenerator.normalMazeIndex], music.clip);
        // Music plays at half of VolumeLevel(musicVolume).
        Assert.Equal(0.5f * gameControllerScript.VolumeLevel(gameControllerScript.musicVolume), music.volume, 3);
        // The button of the playing track is off, and so is the hard maze's. The easy maze's
        // button and musicButtons[4] stay on.
        Assert.False(mc.musicButtons[MazeGenerator.normalMazeIndex].buttonActive || mc.musicButtons[MazeGenerator.hardMazeIndex].buttonActive);
        Assert.True(mc.musicButtons[MazeGenerator.easyMazeIndex].buttonActive && mc.musicButtons[4].buttonActive);

        // Choosing the mute track sets muteMusic at once. The playing track stops within three
        // seconds, and musicButtons[4] turns off.
        Send("SelectTrackButton", gameControllerScript.muteTrack);
        Assert.True(menuControllerScript.muteMusic);
        Assert.True(EngineHost.RunUntil(() => !music.isPlaying, 3));
        Assert.False(mc.musicButtons[4].buttonActive);
    }

    [Fact]
    public void SelectTrackMutesAMissingClipFadesInOnlyAfterTheBossTrackAndTheNewestCallWins()
    {
        gameControllerScript gc = BuildLevel0();
        EngineHost.Run(1);
        AudioSource music = gc.musicSource;
        // full is the level the music plays at when no fade is running.
        float full = 0.5f * gameControllerScript.VolumeLevel(gameControllerScript.musicVolume);
        // With clip 3 removed, selecting track 3 falls back to the mute track immediately, before
        // any frame runs.
        gc.musicTracks[3] = null;
        gc.StartCoroutine(gc.SelectTrack(3));
        Assert.Equal(gameControllerScript.muteTrack, gameControllerScript.currentMusicTrack);

        // The boss track starts at full level with no fade-in. Switching from it to track 1 starts
        // track 1 below 5% of full and raises it to full within about 2.1 s.
        gc.StartCoroutine(gc.SelectTrack(gameControllerScript.bossTrack));
        Assert.True(EngineHost.RunUntil(() => music.isPlaying, 2));
        Assert.Equal(full, music.volume, 3);
        gc.StartCoroutine(gc.SelectTrack(1));
        Assert.True(EngineHost.RunUntil(() => music.clip == gc.musicTracks[1], 2));
        Assert.InRange(music.volume, 0, 0.05f * full);
        EngineHost.Run(2.1f);
        Assert.Equal(full, music.volume, 3);

        // Two requests are sent back to back. The later one, track 5, wins, and track 2 never
        // reaches the source within two seconds.
        gc.StartCoroutine(gc.SelectTrack(2));
        gc.StartCoroutine(gc.SelectTrack(5));
        Assert.False(EngineHost.RunUntil(() => music.clip == gc.musicTracks[2], 2));
        Assert.Same(gc.musicTracks[5], music.clip);
    }
}
