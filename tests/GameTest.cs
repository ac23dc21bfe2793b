// Test helpers: a fresh engine per test, objects built the way a scene builds them, and the
// level-0 object of the start with the server stand-in behind the version and server URLs.
using System;
using System.IO;
using StandIns;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    protected readonly GameServer server = new GameServer();

    protected GameTest()
    {
        EngineHost.Reset();
        EngineHost.prefsPath = prefsFile;
        gameControllerScript.versionURL = server.url + "version.txt";
        serverController.serverURL = server.url;
    }

    public virtual void Dispose()
    {
        server.Dispose();
        File.Delete(prefsFile);
    }

    // Inactive, fields set, then activated, as a scene loads it.
    protected static T Build<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
    {
        GameObject go = new GameObject(name) { active = false };
        foreach (Type t in others) go.AddComponent(t);
        T c = (T)go.AddComponent(typeof(T));
        setup?.Invoke(c);
        go.active = true;
        return c;
    }

    // The level-0 object: camera, music source with blank clips, screen methods, server client.
    protected static gameControllerScript BuildLevel0()
    {
        return Build<gameControllerScript>("Main Camera", gc =>
        {
            gc.gameObject.tag = "MainCamera";
            gc.musicSource = gc.audio;
            gc.musicTracks = new AudioClip[9];
            for (int i = 0; i < gc.musicTracks.Length; i++) gc.musicTracks[i] = EngineHost.MakeClip("track" + i, 120);
        }, typeof(Camera), typeof(AudioSource), typeof(ScreenMethods), typeof(serverController));
    }

    // What the level-0 start sets for a fixture that skips it: the stored key (none) decides the trial.
    protected static void AsStartedTrial()
    {
        gameControllerScript.demo = !licenseValidate.ValidateLicense(PlayerPrefs.GetString("License"));
    }
}
