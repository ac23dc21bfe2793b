// The start: does the engine host's part for the game and no more. It builds the level-0 object
// as the scripts expect it, gives level 1 (the logo scene) a builder, points the version and
// server URLs at the server stand-in on 127.0.0.1, runs the loop and prints what the game did
// until the game asks for level 2.
using System;
using System.IO;
using StandIns;
using UnityEngine;

class Program
{
    static void Main()
    {
        using GameServer server = new GameServer();
        server.versionText = "[1.1," + server.url + "new.html]Version 1.1 is out.";
        gameControllerScript.versionURL = server.url + "version.txt";
        serverController.serverURL = server.url;

        // Reset empties levels and clears onLog, so the prefs path, log hook and level builder
        // must be set after it, not before.
        EngineHost.Reset();
        EngineHost.prefsPath = Path.Combine(AppContext.BaseDirectory, "prefs.txt");
        EngineHost.onLog = line => Console.WriteLine("log: " + line);
        EngineHost.levels[1] = BuildLogoScene;

        // Built inactive, so its scripts should find musicSource and the tracks already set when
        // the object is switched on below.
        GameObject main = new GameObject("Main Camera") { active = false };
        main.AddComponent(typeof(Camera));
        AudioSource music = (AudioSource)main.AddComponent(typeof(AudioSource));
        main.AddComponent(typeof(ScreenMethods));
        main.AddComponent(typeof(serverController));
        gameControllerScript gc = (gameControllerScript)main.AddComponent(typeof(gameControllerScript));
        gc.musicSource = music;
        gc.musicTracks = new AudioClip[9];
        // Nine blank clips, each 120 seconds long, since there are no sound files.
        for (int i = 0; i < gc.musicTracks.Length; i++) gc.musicTracks[i] = EngineHost.MakeClip("track" + i, 120);
        main.active = true;

        bool fading = false;
        int levels = 0;
        // Stops once level 2 has loaded, or after 120 seconds of real time: 7200 frames at the
        // default 1/60 s per frame.
        while (!EngineHost.levelsLoaded.Contains(2) && Time.realtimeSinceStartup < 120)
        {
            EngineHost.Frame();
            if (Time.frameCount == 1)
                Console.WriteLine("launches counted: " + PlayerPrefs.GetInt("numberOfLaunches") + ", trial: " + gameControllerScript.demo);
            // Prints only when the fade state flips; the assignment inside the string stores the
            // new state, so each change is reported once.
            if (LevelLoadFade.fading != fading)
                Console.WriteLine($"{Time.realtimeSinceStartup:0.00}s fade {((fading = LevelLoadFade.fading) ? "started" : "finished")}");
            // levels counts the entries already printed, so each load is printed once even when
            // several arrive in one frame.
            for (; levels < EngineHost.levelsLoaded.Count; levels++)
                Console.WriteLine($"{Time.realtimeSinceStartup:0.00}s level {EngineHost.levelsLoaded[levels]} loaded");
        }
        Console.WriteLine("prefs: Version " + PlayerPrefs.GetString("Version") + ", numberOfLaunches " + PlayerPrefs.GetInt("numberOfLaunches"));
        Console.WriteLine("latest version found: " + gameControllerScript.latestVersion + ", newer: " + gameControllerScript.displayVersionDialog);
        Console.WriteLine("screen: " + Screen.width + "x" + Screen.height + ", music track: " + gameControllerScript.currentMusicTrack);
    }

    /// <summary>
    /// The level-1 builder; like the camera, the logo object is filled in while inactive, with its
    /// GUITexture on a separate object.
    /// </summary>
    static void BuildLogoScene()
    {
        GameObject logo = new GameObject("Logo") { active = false };
        logo.AddComponent(typeof(AudioListener));
        logoSceneController controller = (logoSceneController)logo.AddComponent(typeof(logoSceneController));
        GameObject text = new GameObject("Logo text");
        controller.logoTextures = new[] { (GUITexture)text.AddComponent(typeof(GUITexture)) };
        logo.active = true;
    }
}
