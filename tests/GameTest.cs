// Test helpers: a fresh engine per test, objects built the way a scene builds them, the level-0
// object of the start with the server stand-in behind the version and server URLs, and the game
// level (2) as its scene holds it, with its mazes, enemies and towers, and the player's clicks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        highScoreScript.mazeComplete = new bool[6];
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

    // The game as a returning trial player meets it: level 0 started with L held (music muted) loads
    // the game level (BuildGameScene), whose first menu shows the licence dialog; Play Demo closes it.
    protected static sceneControllerScript StartGame()
    {
        StartGameUntil(() => LicenceDialog() != null);
        EngineHost.Click("Play Demo");
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.mainMenuButton.buttonActive && !menuControllerScript.menuFocus, 5));
        return sceneControllerScript.sc;
    }

    // The same start, run until its first menu shows what `shown` looks for.
    protected static void StartGameUntil(Func<bool> shown)
    {
        PlayerPrefs.SetInt("numberOfLaunches", 2);
        EngineHost.levels[2] = () => BuildGameScene();
        EngineHost.PressKey("l");
        BuildLevel0();
        Assert.True(EngineHost.RunUntil(shown, 30));
        EngineHost.ReleaseKey("l");
    }

    protected static licenseValidate LicenceDialog()
    {
        UnityEngine.Object[] shown = UnityEngine.Object.FindObjectsOfType(typeof(licenseValidate));
        return shown.Length > 0 ? (licenseValidate)shown[0] : null;
    }

    // Chooses a maze as hovering its preview does, then presses LOAD MAZE.
    protected static void LoadMaze(int maze)
    {
        sceneControllerScript.sc.MazeSelect(maze);
        menuControllerScript.mc.SendMessage("LoadMaze", 0);
        EngineHost.Frame();
    }

    // As a scene links a script's parts: each unset Object field gets a plain part of its type (a
    // material, a blank clip, or a child object: hidden, or holding a component of that type); the
    // arrays that `lengths` names get that many parts, the others stay empty.
    protected static T Link<T>(T script, IDictionary<string, int> lengths = null) where T : Component
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = f.FieldType;
            if (type.IsArray && lengths != null && lengths.TryGetValue(f.Name, out int n) && ((Array)f.GetValue(script) ?? new object[0]).Length == 0)
            {
                Array parts = Array.CreateInstance(type.GetElementType(), n);
                for (int i = 0; i < n; i++) parts.SetValue(Part(type.GetElementType(), f.Name + i, script.transform), i);
                f.SetValue(script, parts);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && f.GetValue(script) == null)
                f.SetValue(script, Part(type, f.Name, script.transform));
        }
        return script;
    }

    static object Part(Type type, string name, Transform parent)
    {
        if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
        if (type == typeof(AudioClip)) return EngineHost.MakeClip(name, 1);
        if (type == typeof(Renderer)) type = typeof(MeshRenderer);
        if (type == typeof(Collider)) type = typeof(BoxCollider);
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
        GameObject go = new GameObject(name) { active = false };
        go.transform.parent = parent;
        if (type == typeof(GameObject)) return go;
        if (type == typeof(startEffectScript)) go.AddComponent(typeof(GUITexture));
        Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        if (c is Renderer) ((Renderer)c).sharedMaterial = new Material(Shader.Find("Diffuse"));
        go.active = true;
        return c;
    }

    static readonly Dictionary<string, int> sceneLengths = new Dictionary<string, int>
    {
        { "secondaryMenuObjects", 22 }, { "mazeMenus", 6 }, { "musicButtons", 5 }, { "versionIndicator", 1 },
        { "difficultyMenuButtons", 2 }, { "difficultyCollapseGraphics", 2 }, { "editorCollapseGraphics", 2 },
        { "tutorialPages", 3 }, { "tutorialNavigation", 5 }, { "editorMenuButtons", 2 }, { "creditsDisplayBoxes", 2 },
        { "textTransforms", 1 }, { "colorPathButtons", 8 }, { "colorBuildButtons", 8 }, { "mazeColors", 8 },
        { "fieldIn", 5 }, { "fieldOut", 5 }, { "fieldInMaterial", 5 }, { "fieldOutMaterial", 5 },
    };

    // The game level (2) as its scene holds it: the ground (turned 180 degrees about Y) with the
    // cell marks, the camera (with its shake) in its holder on its marker, looking down from the yaw
    // and pitch pivots (at the default view, 180 and 10 degrees), the maze generator, the enemy
    // list's trigger on the Ignore Raycast layer, the scene and menu controllers with their parts,
    // the tower menus tracking the selected cell, the six mazes with their previews, and the tower
    // view's HUDs before the camera (one per kind, each framed at the top) and angle indicator.
    protected static sceneControllerScript BuildGameScene()
    {
        GameObject ground = new GameObject("Ground") { tag = "plane" };
        ground.transform.rotation = Quaternion.Euler(0, 180, 0);
        BoxCollider groundCollider = (BoxCollider)ground.AddComponent(typeof(BoxCollider));
        groundCollider.size = new Vector3(12, 0.1f, 12);
        Transform mark = Child(ground.transform, "Ground mark", new Vector3(4, 0, 4.5f));
        Transform lite = Child(ground.transform, "Ground mark lite", Vector3.zero);

        Transform pivotX = new GameObject("Camera pivot X").transform;
        pivotX.rotation = Quaternion.Euler(0, 180, 0);
        Transform pivotY = Child(pivotX, "Camera pivot Y", Vector3.zero);
        pivotY.localRotation = Quaternion.AngleAxis(10, -Vector3.right);
        Transform marker = Child(pivotY, "Original camera marker", new Vector3(0, 12, 0));
        marker.localRotation = Quaternion.Euler(90, 0, 0);
        Transform holder = Child(marker, "Camera holder", Vector3.zero);
        GameObject cam = Child(holder, "Game camera", Vector3.zero).gameObject;
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        cam.AddComponent(typeof(AudioListener));
        cam.AddComponent(typeof(CameraShake));

        Build<MazeGenerator>("Maze generator", mg =>
        {
            mg.groundPlane = ground.transform;
            mg.mazeColors = new[] { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1),
                new Color(0, 1, 1, 1), new Color(1, 0, 1, 1), new Color(1, 0.5f, 0, 1), new Color(0.5f, 0, 1, 1) };
            mg.markerTransform = Prefab("Path marker", typeof(Pathmarker));
            mg.pathEndTransform = Prefab("Path end", "endMarker", typeof(BoxCollider), typeof(Pathoffset));
            mg.wallUnit = Prefab("Wall", "pathWall", typeof(BoxCollider), typeof(Pathoffset));
            mg.pathCollider = Prefab("Path collider", "maze", typeof(BoxCollider));
            mg.buildCollider = Prefab("Build collider", "maze", typeof(BoxCollider));
            mg.emptyCollider = Prefab("Empty collider", "maze", typeof(BoxCollider));
            mg.infoGraphic = Prefab("Info", typeof(TextMesh));
            Link(mg, sceneLengths);
        });
        Build<enemyListScript>("Enemy list", list =>
        {
            ((BoxCollider)list.collider).size = new Vector3(12, 4, 12);
            list.collider.isTrigger = true;
            list.gameObject.layer = 2;
        }, typeof(BoxCollider));
        Build<Countdown>("Countdown", cd => Link(cd, sceneLengths));
        Build<currencyScript>("Currency", cs => Link(cs));
        Build<typewriterText>("Typewriter", tt => Link(tt, sceneLengths));
        menuControllerScript menu = Build<menuControllerScript>("Menu", mc =>
        {
            Link(mc, sceneLengths);
            Link((licenseValidate)mc.secondaryMenuObjects[menuControllerScript.licenseDialogIndex].AddComponent(typeof(licenseValidate)));
            Link((hiscoreDialog)mc.secondaryMenuObjects[menuControllerScript.hiscoreDialogIndex].AddComponent(typeof(hiscoreDialog)));
            Link((shareMapDialog)mc.secondaryMenuObjects[menuControllerScript.shareDialogIndex].AddComponent(typeof(shareMapDialog)));
            Link((mazeBrowser)mc.secondaryMenuObjects[menuControllerScript.mazeBrowserIndex].AddComponent(typeof(mazeBrowser)));
        });
        Build<angleIndicatorScript>("Angle indicator", ai => Link(ai));
        return Build<sceneControllerScript>("Scene controller", sc =>
        {
            sc.ground = groundCollider;
            sc.castMask = ~(1 << 2);
            sc.groundMarkRenderer = (Renderer)Child(mark, "mark", Vector3.zero).gameObject.AddComponent(typeof(MeshRenderer));
            sc.groundMarkLiteRenderer = (Renderer)Child(lite, "mark", Vector3.zero).gameObject.AddComponent(typeof(MeshRenderer));
            sc.groundMarkRenderer.sharedMaterial = sc.groundMarkLiteRenderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
            sc.gmLiteTransform = lite;
            sc.cameraPivotX = pivotX;
            sc.cameraPivotY = pivotY;
            sc.originalCamMarker = marker;
            sc.buttonParent = Build<buttonTrackingScript>("Buttons", bt =>
            {
                bt.theCamera = (Camera)cam.GetComponent(typeof(Camera));
                bt.theRect = Build<cameraScreenAspect>("Button window", a => a.originalCameraRect = new Rect(0, 0, 1, 1));
                bt.theMaxButton = Child(bt.transform, "Largest button", Vector3.zero);
                bt.theMaxButton.localScale = new Vector3(0.2f, 0.2f, 1);
                Link(bt);
            }).transform;
            sc.buttonParentObject = sc.buttonParent.gameObject;
            TowerMenus(sc);
            sc.menuController = menu;
            sc.mainAudioListener = (AudioListener)cam.GetComponent(typeof(AudioListener));
            sc.creditAudio = (AudioSource)sc.gameObject.AddComponent(typeof(AudioSource));
            sc.genericMaze = (mazeInfoScript)MazePrefab("Unlimited").GetComponent(typeof(mazeInfoScript));
            sc.mazes = new GameObject[6];
            sc.mazeGraphics = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                sc.mazes[i] = MazePrefab(i == MazeGenerator.userMazeIndex ? "custom" : MazeGenerator.GetMazeName(i));
                HighScoreLabel(menu.mazeMenuObject, sc.mazes[i], i);
                // Only the user maze's tiles are generated, in its colour code; a built-in maze's
                // tiles are modelled (its own renderer) in its own colours.
                bool generate = i == MazeGenerator.userMazeIndex;
                sc.mazeGraphics[i] = Prefab("Maze graphics " + i, generate ? new[] { typeof(mazeGraphicsScript) } : new[] { typeof(mazeGraphicsScript), typeof(MeshRenderer) }).gameObject;
                mazeGraphicsScript graphics = (mazeGraphicsScript)sc.mazeGraphics[i].GetComponent(typeof(mazeGraphicsScript));
                graphics.generateGraphics = generate;
                graphics.pathGraphic = graphics.startGraphic = graphics.endGraphic = graphics.meleeGraphic = Prefab("Tile", typeof(MeshRenderer));
                graphics.startLight = graphics.endLight = Prefab("Light", typeof(Light));
                graphics.levelMaterials = new[] { new Material(Shader.Find("Transparent/Specular")), new Material(Shader.Find("Transparent/Specular")) };
                if (!graphics.generateGraphics) graphics.levelMaterials[0].color = graphics.levelMaterials[1].color = new Color(0.1f * i, 0.5f, 1 - 0.1f * i, 0);
                graphics.bkgMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            }
            sc.bastoidCollider = Prefab("Enemy collider", "enemy", typeof(SphereCollider), typeof(Rigidbody), typeof(avoidanceBehavior)).gameObject;
            ((Rigidbody)sc.bastoidCollider.GetComponent(typeof(Rigidbody))).isKinematic = true;
            sc.healthObject = Prefab("Health bar", typeof(GUITexture), typeof(Healthbar)).gameObject;
            Link((Healthbar)sc.healthObject.GetComponent(typeof(Healthbar)), new Dictionary<string, int> { { "textOutline", 2 } });
            ((Healthbar)sc.healthObject.GetComponent(typeof(Healthbar))).indicatorObject = Prefab("Lead marker", typeof(GUITexture)).gameObject;
            // Its textures are sized by their pixel insets alone, so they cover no more of the screen.
            foreach (Component bar in sc.healthObject.GetComponentsInChildren(typeof(GUITexture))) bar.transform.localScale = Vector3.zero;
            ((Healthbar)sc.healthObject.GetComponent(typeof(Healthbar))).indicatorObject.transform.localScale = Vector3.zero;
            sc.spawnInObject = SpawnEffectPrefab("Spawn glow");
            sc.spawnOutObject = SpawnEffectPrefab("Leak glow");
            sc.creditIndObject = Prefab("Credit label", typeof(creditIndScript)).gameObject;
            creditIndScript label = (creditIndScript)sc.creditIndObject.GetComponent(typeof(creditIndScript));
            label.thisTransform = label.transform;
            Link(label, new Dictionary<string, int> { { "thisOutline", 2 } });
            GameObject alarm = new GameObject("Alarm") { active = false };
            alarmScript siren = (alarmScript)alarm.AddComponent(typeof(alarmScript));
            siren.alarmAudio = (AudioSource)alarm.AddComponent(typeof(AudioSource));
            siren.alarmAudio.clip = EngineHost.MakeClip("alarm", 1);
            sc.alarmObject = Link(siren, new Dictionary<string, int> { { "lightList", 2 } }).gameObject;
            sc.fpsHUDObjects = new GameObject[6];
            sc.fpsHUDMaxOpacities = new float[] { 1, 1, 1, 1, 1, 1 };
            for (int i = 0; i < 6; i++)
            {
                sc.fpsHUDObjects[i] = Child(cam.transform, "Tower view HUD " + i, Vector3.zero).gameObject;
                EngineHost.AddClip((Animation)sc.fpsHUDObjects[i].AddComponent(typeof(Animation)), "hud", 1);
                GameObject frame = Child(sc.fpsHUDObjects[i].transform, "Exit frame", new Vector3(0, 0.5f, 1)).gameObject;
                ((BoxCollider)frame.AddComponent(typeof(BoxCollider))).size = new Vector3(1.5f, 0.1f, 0.01f);
                ((Renderer)frame.AddComponent(typeof(MeshRenderer))).sharedMaterial = new Material(Shader.Find("Diffuse"));
                exitFirstPersonScript exit = (exitFirstPersonScript)frame.AddComponent(typeof(exitFirstPersonScript));
                exit.originalColor = Color.gray;
                exit.highlightColor = Color.white;
            }
            Link(sc, sceneLengths);
        });
    }

    // A maze's progress label on the maze menu.
    static void HighScoreLabel(GameObject menu, GameObject maze, int number)
    {
        GameObject label = new GameObject("Progress " + number) { active = false };
        label.transform.parent = menu.transform;
        label.AddComponent(typeof(GUIText));
        highScoreScript hs = (highScoreScript)label.AddComponent(typeof(highScoreScript));
        hs.mazeInfo = (mazeInfoScript)maze.GetComponent(typeof(mazeInfoScript));
        hs.mazeNumber = number;
    }

    protected static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        t.localPosition = localPosition;
        t.localRotation = Quaternion.identity;
        return t;
    }

    // A prefab as the scene holds one: its parts, and a tag; its collider a trigger.
    protected static Transform Prefab(string name, params Type[] parts) { return Prefab(name, "Untagged", parts); }

    protected static Transform Prefab(string name, string tag, params Type[] parts)
    {
        GameObject go = new GameObject(name) { active = false, tag = tag };
        foreach (Type t in parts) go.AddComponent(t);
        if (go.collider) go.collider.isTrigger = true;
        return EngineHost.MakePrefab(go).transform;
    }

    static GameObject SpawnEffectPrefab(string name)
    {
        spawnEffectScript glow = (spawnEffectScript)Prefab(name, typeof(MeshRenderer), typeof(spawnEffectScript)).GetComponent(typeof(spawnEffectScript));
        glow.thisTransform = glow.transform;
        glow.thisRenderer = glow.renderer;
        glow.renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        return glow.gameObject;
    }

    // An enemy as the scene's prefab holds it: walking the path with a behaviour by name, its graphics,
    // light, poison cloud and materials; a blob or mech kind splits into `child` when it dies.
    protected static GameObject EnemyPrefab(string name, float moveSpeed = 5, int number = 3, string behavior = "circleBastoidBehavior", GameObject child = null)
    {
        GameObject enemy = new GameObject(name) { active = false, tag = "enemy" };
        ((SphereCollider)enemy.AddComponent(typeof(SphereCollider))).radius = 0.3f;
        ((Rigidbody)enemy.AddComponent(typeof(Rigidbody))).isKinematic = true;
        Pathwalk p = (Pathwalk)enemy.AddComponent(typeof(Pathwalk));
        Component kind = enemy.AddComponent(Type.GetType(behavior + ", Assembly-CSharp"));
        p.bastoidBehaviorType = behavior;
        p.moveSpeed = moveSpeed;
        p.numberBastoids = number;
        p.childLight = (Light)Child(enemy.transform, "Light", Vector3.zero).gameObject.AddComponent(typeof(Light));
        p.originalMaterial = new Material(Shader.Find("Specular"));
        p.originalMaterial.SetFloat("_Shininess", 0.5f);
        p.freezeMaterial = new Material(Shader.Find("Specular")) { color = new Color(0.5f, 0.8f, 1, 1) };
        p.freezeMaterial.SetFloat("_Shininess", 0.5f);
        p.graphics = EnemyGraphics(name, kind, child);
        Transform poison = Prefab(name + " poison", typeof(ParticleEmitter), typeof(ParticleRenderer));
        poison.renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        p.poisonObject = poison.gameObject;
        return EngineHost.MakePrefab(enemy);
    }

    // An enemy kind's graphics as its prefab holds them: a part with a renderer, and what the kind's
    // behaviour works on (parts to shrink or scatter, damage emitters, fragments to throw off).
    static GameObject EnemyGraphics(string name, Component kind, GameObject child)
    {
        GameObject graphics = new GameObject(name + " graphics") { active = false };
        Transform part = Child(graphics.transform, "Part", Vector3.zero);
        part.gameObject.AddComponent(typeof(MeshRenderer));
        switch (kind)
        {
            case circleBastoidBehavior circle:
                circle.maxLightRange = 20;
                ((circleParts)graphics.AddComponent(typeof(circleParts))).partsList = new[] { part };
                break;
            case echoBastoidBehavior echo:
                echoParts parts = (echoParts)graphics.AddComponent(typeof(echoParts));
                parts.sphere = part;
                parts.partsList = new[] { Child(graphics.transform, "Shard", Vector3.zero) };
                parts.partsRendererList = new[] { (Renderer)parts.partsList[0].gameObject.AddComponent(typeof(MeshRenderer)) };
                parts.partsDirectionList = new[] { 1f };
                echo.sparkObject = Prefab(name + " sparks", typeof(ParticleEmitter)).gameObject;
                break;
            case blobBastoidBehavior blob:
                Emitter(part);
                blob.spawnObject = child;
                break;
            case sparkBastoidBehavior _:
                Emitter(part).gameObject.tag = "enemy";
                break;
            case stingerBastoidBehavior _:
                ((Rigidbody)graphics.AddComponent(typeof(Rigidbody))).isKinematic = true;
                graphics.AddComponent(typeof(BoxCollider));
                graphics.collider.isTrigger = true;
                Emitter(part);
                break;
            case mechBastoidBehavior mech:
                Fragment(part);
                TrailRenderer trail = (TrailRenderer)Child(part, "Trail", Vector3.zero).gameObject.AddComponent(typeof(TrailRenderer));
                trail.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
                mech.smokeObject = Prefab(name + " smoke", typeof(ParticleEmitter), typeof(ParticleAnimator)).gameObject;
                mech.sparkObject = Prefab(name + " sparks", typeof(ParticleEmitter), typeof(ParticleAnimator)).gameObject;
                mech.emitterProbability = 1;
                mech.spawnObject = child;
                break;
            case ufoBastoidBehavior ufo:
                Fragment(part).gameObject.AddComponent(typeof(ConstantForce));
                ufo.smokeObject = Prefab(name + " smoke", typeof(ParticleEmitter), typeof(ParticleAnimator)).gameObject;
                ufo.sparkObject = Prefab(name + " sparks", typeof(ParticleEmitter), typeof(ParticleAnimator)).gameObject;
                ufo.emitterProbability = 1;
                break;
        }
        return EngineHost.MakePrefab(graphics);
    }

    static ParticleEmitter Emitter(Transform parent)
    {
        GameObject emitter = Child(parent, "Emitter", Vector3.zero).gameObject;
        emitter.AddComponent(typeof(ParticleAnimator));
        return (ParticleEmitter)emitter.AddComponent(typeof(ParticleEmitter));
    }

    static Rigidbody Fragment(Transform part)
    {
        part.gameObject.AddComponent(typeof(BoxCollider));
        Rigidbody body = (Rigidbody)part.gameObject.AddComponent(typeof(Rigidbody));
        body.isKinematic = true;
        return body;
    }

    // A wave as the scene holds one: its groups of enemies and its info box.
    protected static waveScript Wave(params GameObject[] groups)
    {
        return Build<waveScript>("Wave", w => { w.bastoids = groups; w.displayBox = WaveBox(groups[0].name); });
    }

    // A wave's info box as the scene's prefab holds it: the enemy's name and a model of it whose walk
    // keeps the wave's pace.
    static GameObject WaveBox(string enemy)
    {
        GameObject box = new GameObject(enemy + " box") { active = false };
        ((waveInfoBox)box.AddComponent(typeof(waveInfoBox))).enemyName = enemy;
        GameObject model = Child(box.transform, enemy + " model", Vector3.zero).gameObject;
        EngineHost.AddClip((Animation)model.AddComponent(typeof(Animation)), "walk", 1);
        model.AddComponent(typeof(trackAnimation));
        return EngineHost.MakePrefab(box);
    }

    // A maze as the scene's prefab holds it: its info with an ordered list of waves, and its board.
    protected static GameObject MazePrefab(string name)
    {
        GameObject maze = new GameObject(name) { active = false };
        mazeInfoScript info = (mazeInfoScript)maze.AddComponent(typeof(mazeInfoScript));
        info.mazeName = name;
        info.countdownTime = 5;
        info.waveList = new[] { Wave(EnemyPrefab("Circle")), Wave(EnemyPrefab("Circle")) };
        // The board under its cells, what fireballs and missiles land on: just above the ground and
        // on the Ignore Raycast layer, so that pointing at a cell reaches the ground.
        Transform board = Child(maze.transform, "Board", Vector3.zero);
        board.gameObject.tag = "maze";
        board.gameObject.layer = 2;
        BoxCollider box = (BoxCollider)board.gameObject.AddComponent(typeof(BoxCollider));
        box.size = new Vector3(9, 0.1f, 10);
        box.center = new Vector3(0, 0.05f, 0);
        box.isTrigger = true;
        return EngineHost.MakePrefab(maze);
    }

    // The six tower kinds in the order of the buy buttons (the silo's first-person HUD is number 4),
    // with the attack number of each kind's first level in Damage's groups.
    protected const int Turret = 0, Fire = 1, Ice = 2, Poison = 3, Silo = 4, Electric = 5;
    protected static readonly int[] firstAttack = { 0, 7, 4, 13, 10, 16 };
    static readonly Type[] towerScripts = { typeof(turretTowerScript), typeof(fireTowerScript), typeof(iceTowerScript),
        typeof(poisonTowerScript), typeof(ballisticSiloScript), typeof(elecTowerScript) };
    static readonly Color[] towerColors = { Color.gray, Color.red, new Color(0, 1, 1, 1), Color.green, new Color(1, 1, 0, 1), new Color(1, 0, 1, 1) };

    // The tower menus under the tracked button parent, inactive until a cell is selected: a buy
    // button per kind (its build script with the tower prefab and ghosts) and the sell menu (sell,
    // upgrade, first-person view), each button with a relay that passes the mouse on once its menu
    // is interactive; and a range indicator per attack number, with one more for a fourth partner.
    static void TowerMenus(sceneControllerScript sc)
    {
        sc.buyButtonObject = Child(sc.buttonParent, "Buy buttons", Vector3.zero).gameObject;
        sc.buyButtonRelays = Child(sc.buttonParent, "Buy relays", Vector3.zero).gameObject;
        sc.sellButtonObject = Child(sc.buttonParent, "Sell buttons", Vector3.zero).gameObject;
        sc.sellButtonRelays = Child(sc.buttonParent, "Sell relays", Vector3.zero).gameObject;
        sc.buyButtonRelays.active = sc.sellButtonRelays.active = false;
        sc.buyButtons = new buttonScript[6];
        for (int kind = 0; kind < 6; kind++)
        {
            GameObject tower = TowerPrefab(kind);
            towerInfo info = (towerInfo)tower.GetComponent(typeof(towerInfo));
            string ghost = tower.name + " ghost";
            if (kind == Silo)
                sc.buyButtons[kind] = MenuButton<siloButtonScript>(sc, true, kind, b => { b.tower = tower; b.towerInformation = info; b.ghostControl = Ghost(ghost); });
            else if (kind == Electric)
                sc.buyButtons[kind] = MenuButton<elecButtonScript>(sc, true, kind, b =>
                {
                    b.tower = tower;
                    b.towerInformation = info;
                    b.mainGhost = Ghost(ghost);
                    b.ghostControls = new[] { Ghost(ghost + " 0"), Ghost(ghost + " 1"), Ghost(ghost + " 2"), Ghost(ghost + " 3") };
                });
            else
                sc.buyButtons[kind] = MenuButton<meleeButtonScript>(sc, true, kind, b => { b.tower = tower; b.towerInformation = info; b.ghostControl = Ghost(ghost); });
        }
        sc.sellButtons = new[] { MenuButton<sellButtonScript>(sc, false, 0, null), MenuButton<upgradeButtonScript>(sc, false, 1, null), MenuButton<fpsButtonScript>(sc, false, 2, null) };
        sc.rangeIndicators = new ghostScript[20];
        for (int i = 0; i < sc.rangeIndicators.Length; i++) sc.rangeIndicators[i] = Ghost("Range " + i);
    }

    static buttonScript MenuButton<T>(sceneControllerScript sc, bool buy, int number, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name) { active = false };
        go.transform.parent = (buy ? sc.buyButtonObject : sc.sellButtonObject).transform;
        T script = (T)go.AddComponent(typeof(T));
        setup?.Invoke(script);
        buttonScript button = Link((buttonScript)go.AddComponent(typeof(buttonScript)));
        button.number = number;
        button.buttonType = typeof(T).Name;
        GameObject relay = new GameObject(typeof(T).Name + " relay") { active = false };
        relay.transform.parent = (buy ? sc.buyButtonRelays : sc.sellButtonRelays).transform;
        ((buttonRelayScript)relay.AddComponent(typeof(buttonRelayScript))).theButton = button;
        return button;
    }

    // A ghost: a tower outline and a range to tint.
    static ghostScript Ghost(string name)
    {
        return Build<ghostScript>(name, g => Link(g, new Dictionary<string, int> { { "ghostRenderers", 1 }, { "rangeRenderers", 1 } }));
    }

    // A tower as the scene's prefab holds it: its kind's script with this level's attack number and
    // the next level to upgrade to; a body to click (tagged "tower", glowing) whose material is the
    // tower's colour; a range trigger on the Ignore Raycast layer (the silo has none, the electric
    // towers' arc has its own); the boxes of its sell menu (a sellBox first); the kind's parts.
    protected static GameObject TowerPrefab(int kind, int level = 0)
    {
        GameObject go = new GameObject(towerScripts[kind].Name + " " + level) { active = false };
        if (kind < Silo)
        {
            go.layer = 2;
            SphereCollider range = (SphereCollider)go.AddComponent(typeof(SphereCollider));
            range.radius = kind == Fire || kind == Poison ? 1.5f : 2.5f;
            range.isTrigger = true;
        }
        go.AddComponent(typeof(AudioSource));
        transparencyControl tower = (transparencyControl)go.AddComponent(towerScripts[kind]);
        tower.attackNumber = firstAttack[kind] + level;
        tower.hudIndex = kind;
        tower.canUpgrade = level + 1 < (kind == Turret ? 4 : 3);
        if (tower.canUpgrade) tower.upgradeTower = TowerPrefab(kind, level + 1);
        tower.ustBoxes = new[] { Prefab("Sell box", typeof(sellBox)).gameObject, Prefab("Upgrade box").gameObject, Prefab("View box").gameObject };
        GameObject body = Child(go.transform, "Body", new Vector3(0, 0.25f, 0)).gameObject;
        body.tag = "tower";
        ((BoxCollider)body.AddComponent(typeof(BoxCollider))).size = new Vector3(0.8f, 0.5f, 0.8f);
        Renderer look = (Renderer)body.AddComponent(typeof(MeshRenderer));
        look.sharedMaterial = new Material(Shader.Find("Specular")) { color = towerColors[kind] };
        body.AddComponent(typeof(glowEmissiveScript));
        tower.towerRenderers = new[] { look };
        Transform gun = Child(go.transform, "Gun", new Vector3(0, 0.4f, 0));
        Transform mount = go.transform;
        Vector3 eye = new Vector3(0, 0.6f, 0);
        LayerMask shots = ~(1 << 2);
        switch (tower)
        {
            case turretTowerScript t:
                t.gun = gun;
                t.ghost = Child(go.transform, "Aim", gun.localPosition);
                t.gunGraphics = Child(gun, "Barrel", Vector3.zero);
                t.shotMarkers = new[] { Child(gun, "Muzzle", new Vector3(0, 0, 0.3f)) };
                t.topCollider = body;
                t.rayMask = shots;
                t.isUpgrade = level > 0;
                lineAutoDestruct line = (lineAutoDestruct)Prefab("Shot line", typeof(MeshRenderer), typeof(lineAutoDestruct)).GetComponent(typeof(lineAutoDestruct));
                line.thisRenderer = line.renderer;
                line.thisMaterials = new[] { new Material(Shader.Find("Particles/Additive")) };
                line.shotLight = (Light)Child(line.transform, "Light", Vector3.zero).gameObject.AddComponent(typeof(Light));
                t.trail = t.fpsTrail = line.gameObject;
                lightFadeOut sparks = (lightFadeOut)Prefab("Sparks", typeof(Light), typeof(lightFadeOut)).GetComponent(typeof(lightFadeOut));
                sparks.shotLight = sparks.light;
                t.sparks = sparks.gameObject;
                break;
            case fireTowerScript f:
                f.gun = gun;
                f.ghost = Child(go.transform, "Aim", gun.localPosition);
                f.isUpgrade = level > 0;
                fireCriticalScript critical = (fireCriticalScript)Prefab("Critical fire", typeof(ParticleEmitter), typeof(fireCriticalScript)).GetComponent(typeof(fireCriticalScript));
                critical.emitter = (ParticleEmitter)critical.GetComponent(typeof(ParticleEmitter));
                f.fireCritObject = critical.gameObject;
                f.fireManualObject = FireballPrefab(f.fireCritObject);
                f.aimCollider = Child(go.transform, "Aim zone", Vector3.zero).gameObject;
                f.aimCollider.layer = 2;
                SphereCollider zone = (SphereCollider)f.aimCollider.AddComponent(typeof(SphereCollider));
                zone.radius = ((Fireball)f.fireManualObject.GetComponent(typeof(Fireball))).explosionRadius;
                zone.isTrigger = true;
                f.aimCollider.AddComponent(typeof(fireAimerScript));
                break;
            case iceTowerScript ice:
                ice.towerCollider = body;
                ice.rayMask = shots;
                ice.verticalOffset = 0.5f;
                missileScript missile = (missileScript)Prefab("Ice missile", typeof(SphereCollider), typeof(Light), typeof(AudioSource), typeof(missileScript)).GetComponent(typeof(missileScript));
                ((SphereCollider)missile.collider).radius = 0.1f;
                missile.relRotationSpeed = 3;
                missile.missileGraphics = Prefab("Ice missile graphics").gameObject;
                missile.coldSparks = Prefab("Cold sparks").gameObject;
                ice.missile = missile.gameObject;
                break;
            case poisonTowerScript poison:
                poison.anim = (Animation)Child(go.transform, "Bellows", Vector3.zero).gameObject.AddComponent(typeof(Animation));
                EngineHost.AddClip(poison.anim, "idle", 1);
                EngineHost.AddClip(poison.anim, "puff", 1);
                poison.poison = Prefab("Poison cloud", typeof(ParticleEmitter), typeof(ParticleRenderer)).gameObject;
                poison.poison.renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
                poison.xAxisMarker = Child(poison.anim.transform, "View marker", eye);
                break;
            case ballisticSiloScript silo:
                EngineHost.AddClip((Animation)Child(go.transform, "Doors", Vector3.zero).gameObject.AddComponent(typeof(Animation)), "open", 1);
                silo.missile = BallisticMissilePrefab(silo.attackNumber);
                silo.fpsAssemblyMarker = Child(go.transform, "View marker", eye);
                mount = silo.fpsAssembly = Child(go.transform, "View assembly", eye);
                eye = Vector3.zero;
                break;
            case elecTowerScript e:
                e.towerColliders = new[] { body };
                e.rayMask = shots;
                e.electricityPrefab = ArcPrefab();
                break;
        }
        // The tower's view (its fpsTransform) above the body: looking turns it on a yaw and a pitch pivot.
        Transform yaw = Child(mount, "View yaw", eye);
        accelLookScript view = Build<accelLookScript>("View", a =>
        {
            a.parentTransform = mount;
            a.xAxisTransform = yaw;
            a.yAxisTransform = Child(yaw, "View pitch", Vector3.zero);
        });
        view.transform.parent = mount;
        view.transform.localPosition = eye;
        tower.fpsTransform = view.transform;
        if (tower is poisonTowerScript) ((poisonTowerScript)tower).xAxis = yaw;
        towerScripts[kind].GetField("accelLookInstance").SetValue(tower, view);
        Link(tower);
        return EngineHost.MakePrefab(go);
    }

    // The silo's missile (with its silo's attack number): a trigger with a kinematic body, lights,
    // smoke and fire that outlive it, and a shockwave to leave where it explodes.
    static GameObject BallisticMissilePrefab(int attackNumber)
    {
        GameObject go = new GameObject("Ballistic missile") { active = false };
        SphereCollider trigger = (SphereCollider)go.AddComponent(typeof(SphereCollider));
        trigger.radius = 0.15f;
        trigger.isTrigger = true;
        ((Rigidbody)go.AddComponent(typeof(Rigidbody))).isKinematic = true;
        go.AddComponent(typeof(AudioSource));
        ballisticMissileScript missile = (ballisticMissileScript)go.AddComponent(typeof(ballisticMissileScript));
        missile.attackNumber = attackNumber;
        missile.smokePartEmit = (ParticleEmitter)Child(go.transform, "Smoke", Vector3.zero).gameObject.AddComponent(typeof(ParticleEmitter));
        missile.smokePartEmit.gameObject.AddComponent(typeof(ParticleAnimator));
        missile.firePartEmit = (ParticleEmitter)Child(go.transform, "Fire", Vector3.zero).gameObject.AddComponent(typeof(ParticleEmitter));
        missile.firePartEmit.gameObject.AddComponent(typeof(ParticleAnimator));
        missile.explosionMask = ~(1 << 2);
        shockwaveAutoDestruct shock = (shockwaveAutoDestruct)Prefab("Shockwave", typeof(MeshRenderer), typeof(shockwaveAutoDestruct)).GetComponent(typeof(shockwaveAutoDestruct));
        shock.shockTransform = shock.transform;
        shock.shockRenderer = shock.renderer;
        shock.shockRenderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        shock.maxScale = 4 * Vector3.one;
        shock.initialColor = Color.white;
        missile.shockwave = shock.gameObject;
        Link(missile);
        return EngineHost.MakePrefab(go);
    }

    // The fire tower's fireball: a body that falls, its light, flames and trail to leave behind, and
    // rays that meet enemies and the board (on any layer); its splash hurts what is not ignored by rays.
    static GameObject FireballPrefab(GameObject critical)
    {
        GameObject go = new GameObject("Fireball") { active = false };
        Fireball ball = (Fireball)go.AddComponent(typeof(Fireball));
        ball.thisTransform = go.transform;
        ball.thisRigidbody = (Rigidbody)go.AddComponent(typeof(Rigidbody));
        ball.thisLight = (Light)go.AddComponent(typeof(Light));
        ball.emitters = new[] { (ParticleEmitter)Child(go.transform, "Flames", Vector3.zero).gameObject.AddComponent(typeof(ParticleEmitter)) };
        ball.emitters[0].gameObject.AddComponent(typeof(ParticleAnimator));
        ball.trail = (TrailRenderer)Child(go.transform, "Trail", Vector3.zero).gameObject.AddComponent(typeof(TrailRenderer));
        ball.rayMask = -1;
        ball.explosionMask = ~(1 << 2);
        ball.fireCritObject = critical;
        Link(ball);
        return EngineHost.MakePrefab(go);
    }

    // The arc between two electric towers: a trigger across the path on the Ignore Raycast layer,
    // line frames, sparks and their light.
    static GameObject ArcPrefab()
    {
        GameObject go = new GameObject("Arc") { active = false, layer = 2 };
        BoxCollider trigger = (BoxCollider)go.AddComponent(typeof(BoxCollider));
        trigger.size = new Vector3(0.8f, 1, 1.2f);
        trigger.isTrigger = true;
        go.AddComponent(typeof(AudioSource));
        electricity arc = (electricity)go.AddComponent(typeof(electricity));
        arc.sparksEmitter = (ParticleEmitter)Child(go.transform, "Sparks", Vector3.zero).gameObject.AddComponent(typeof(ParticleEmitter));
        arc.sparksAnimator = (ParticleAnimator)arc.sparksEmitter.gameObject.AddComponent(typeof(ParticleAnimator));
        arc.sparksTransform = arc.sparksEmitter.transform;
        Link(arc, new Dictionary<string, int> { { "lineRenderers", 3 } });
        return EngineHost.MakePrefab(go);
    }

    // Clicks a cell as the player does (the mouse over its centre, Fire1 pressed and released) and
    // waits until its menu (buy, or sell for a tower) has shown and takes the mouse.
    protected static void SelectCell(int cell)
    {
        MouseOver(CellPosition(cell));
        Click();
        sceneControllerScript sc = sceneControllerScript.sc;
        Assert.True(EngineHost.RunUntil(() => (sceneControllerScript.gridOccupied[cell] ? sc.sellButtonRelays : sc.buyButtonRelays).active && buttonScript.maxAlpha == 1, 2));
    }

    // Fire1 (the left mouse button) pressed and released where the mouse is, a frame each.
    protected static void Click()
    {
        EngineHost.PressButton("Fire1");
        EngineHost.Frame();
        EngineHost.ReleaseButton("Fire1");
        EngineHost.Frame();
    }

    // The mouse at (x, y) in pixels for a frame, then a click there.
    protected static void ClickAt(float x, float y)
    {
        EngineHost.SetMouse(x, y);
        EngineHost.Frame();
        Click();
    }

    // The mouse over a point of the world as the game camera shows it, for a frame.
    protected static void MouseOver(Vector3 point)
    {
        Vector3 view = Camera.main.WorldToViewportPoint(point);
        EngineHost.SetMouse(view.x * Screen.width, view.y * Screen.height);
        EngineHost.Frame();
    }

    // A cell's centre on the ground, in the world.
    protected static Vector3 CellPosition(int cell)
    {
        return sceneControllerScript.groundMarkTransform.parent.TransformPoint(MazeGenerator.LocalPositionXZ(cell));
    }

    // Presses a button of the open menu as the mouse does through its relay (over, down, up); on
    // release buttonScript calls its build script's PerformAction if the button is available.
    protected static void Press(buttonScript button) { Mouse(button, "OnMouseOver", "OnMouseDown", "OnMouseUp"); }

    // The mouse messages to a button of the interactive menu through its relay, a frame each.
    protected static void Mouse(buttonScript button, params string[] messages)
    {
        foreach (buttonRelayScript relay in UnityEngine.Object.FindObjectsOfType(typeof(buttonRelayScript)))
            if (relay.theButton == button)
                foreach (string message in messages)
                {
                    relay.SendMessage(message, null);
                    EngineHost.Frame();
                }
    }

    // Builds a tower of a kind on a cell as the player does; the tower, or null if none was built.
    protected static towerInfo BuildTower(int kind, int cell)
    {
        SelectCell(cell);
        Press(sceneControllerScript.sc.buyButtons[kind]);
        return sceneControllerScript.gridTower[cell] as towerInfo;
    }
}
