// Frame capture, readouts, test-scene helpers, waypoint wanderer.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each fact builds only the objects one tool needs, without starting the game, and checks the tool
/// through the host's log, labels, GUIText texts, transforms or written files.
/// </summary>
public class DeveloperToolTests : GameTest
{
    // The main camera at z = -10, looking along +Z at the origin (the screen's centre).
    static Camera BuildCamera()
    {
        return Build<Camera>("Main Camera", c =>
        {
            // The MainCamera tag makes this the main camera. At identity rotation it looks along
            // +Z.
            c.gameObject.tag = "MainCamera";
            c.transform.position = new Vector3(0, 0, -10);
        });
    }

    // A click at the screen's centre.
    static void ClickCentre() { ClickAt(512, 384); }

    /// <summary>
    /// The key is down for exactly one frame. Its release is seen on the next frame the caller
    /// runs.
    /// </summary>
    static void PressOnce(string key)
    {
        EngineHost.PressKey(key);
        EngineHost.Frame();
        EngineHost.ReleaseKey(key);
    }

    /// <summary>
    /// File names are sorted so the assertions do not depend on the order the file system lists
    /// them in.
    /// </summary>
    static string[] Files(string dir) { return Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray(); }

    [Fact]
    public void CToggleCapturesOnePngPerFrameIntoTheFirstFreeNumberedFolder()
    {
        // A unique temporary folder keeps runs from seeing each other's numbered folders. It is
        // deleted at the end.
        string dir = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid());
        // The base folder itself exists, yet the captures go to shot1, so numbering starts at 1
        // whatever the base name's state.
        Directory.CreateDirectory(Path.Combine(dir, "shot"));
        Build<captureScript>("Capture", c => c.folder = Path.Combine(dir, "shot"));
        EngineHost.Frame();

        EngineHost.PressKey("c");
        EngineHost.Frame();
        EngineHost.ReleaseKey("c");
        EngineHost.Run(0.05f);
        Assert.Equal(10, Time.captureFramerate);
        EngineHost.PressKey("c");
        EngineHost.Frame();
        EngineHost.Frame();

        Assert.Equal(0, Time.captureFramerate);
        // One on–off cycle makes a single folder: shot1 holds all four frames and shot2 is never
        // created.
        Assert.Equal(4, Directory.GetFiles(Path.Combine(dir, "shot1"), "*.png").Length);
        Assert.False(Directory.Exists(Path.Combine(dir, "shot2")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CaptureSkipsTakenFolderNumbersAndNamesFramesByFrameCount()
    {
        string dir = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid());
        // shot1 and shot2 are taken, so the first cycle must use shot3 and the second shot4.
        Directory.CreateDirectory(Path.Combine(dir, "shot1"));
        Directory.CreateDirectory(Path.Combine(dir, "shot2"));
        Build<captureScript>("Capture", c => c.folder = Path.Combine(dir, "shot"));
        EngineHost.Frame();

        // Frame names follow the frame count. The set-up frame is 1, each cycle saves its press
        // frame and the next, and the frame of the stopping press saves nothing, hence 2–3 and
        // then 5–6.
        for (int run = 0; run < 2; run++)
        {
            PressOnce("c");
            EngineHost.Frame();
            PressOnce("c");
        }

        Assert.Equal(new[] { "0002.png", "0003.png" }, Files(Path.Combine(dir, "shot3")));
        Assert.Equal(new[] { "0005.png", "0006.png" }, Files(Path.Combine(dir, "shot4")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void FpsCounterShowsFrameRateAndFixedDelta()
    {
        GUIText frame = Build<GUIText>("Frame rate"), fixedDelta = Build<GUIText>("Fixed delta");
        Build<FPSCounter>("FPS", f => { f.frameInd = frame; f.fixedDeltaInd = fixedDelta; });
        // Frames of 1/50 s give "50.0", which is 1 / 0.02. The second readout shows the fixed time
        // step.
        EngineHost.Run(0.5f, 1f / 50);

        Assert.Equal("frame rate = 50.0", frame.text);
        Assert.Equal("fixed delta = 0.020", fixedDelta.text);
    }

    [Fact]
    public void LeakReadoutsCountLoadedObjectsWhileLIsHeld()
    {
        // Three materials and one texture are loaded before the readouts exist, so the counts
        // include them.
        for (int i = 0; i < 3; i++) new Material(Shader.Find("Diffuse")) { name = "mat" + i };
        new Texture2D(4, 4, TextureFormat.ARGB32, false);
        Build<detectLeaks>("Leaks");
        Build<detectMatLeaks>("Material leaks", d => d.numMaterials = 2);
        EngineHost.Frame();
        // Nothing is drawn until L is held.
        Assert.Empty(EngineHost.labels);

        EngineHost.PressKey("l");
        // The key stays held for the whole run. The labels are two built objects, four components
        // (a Transform and a script each) and three materials in both readouts. numMaterials = 2
        // lists only mat0 and mat1.
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "Textures 1", "Meshes 0", "GameObjects 2", "Components 4", "Materials 3", "Materials 3", "mat0", "mat1" },
            EngineHost.labels);
    }

    [Fact]
    public void RawInputRisesWhileAnAxisIsHeldAndDecaysAfterRelease()
    {
        GUIText horiz = Build<GUIText>("Horiz"), vert = Build<GUIText>("Vert");
        Build<rawInputScript>("Raw input", r => { r.horizText = horiz; r.vertText = vert; });
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.PressButton("Horizontal");
        for (int i = 0; i < 6; i++) EngineHost.Frame(0.1f);
        // After six 0.1 s frames held, the readout is 0.4 rather than 1, so it rises gradually.
        // After release it falls to 0.2 over four frames instead of dropping to 0.
        Assert.Equal("Horiz = 0.4 , count = 1", horiz.text);
        Assert.Equal("Vert = 0.0 , count = 0", vert.text);

        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.ReleaseButton("Horizontal");
        for (int i = 0; i < 4; i++) EngineHost.Frame(0.1f);
        Assert.Equal("Horiz = 0.2 , count = 2", horiz.text);
    }

    [Fact]
    public void ResolutionTestLogsTheListsAndOnFire1TheClosestIndex()
    {
        // The window is 800x600 on a 1024x768 desktop. The stub's table then yields 640x480 and
        // 800x600, and the desktop's own size is added, all at 60 Hz.
        EngineHost.SetScreen(800, 600, false, 1024, 768);
        Build<resolutionTest>("Resolutions", r => r.logResolutions = true);
        EngineHost.Frame();
        EngineHost.PressButton("Fire1");
        EngineHost.Frame();

        string r1024 = "width = 1024, height = 768, rate = 60", r800 = "width = 800, height = 600, rate = 60",
            r640 = "width = 640, height = 480, rate = 60";
        // The sorted list runs largest first, and the window's 800x600 sits at index 1 in it. The
        // "current resolution" logged is the desktop's, since currentResolution returns it.
        Assert.Equal(new[]
        {
            "unsorted resolutions", r640, r800, r1024, "sorted resolutions", r1024, r800, r640,
            "appropriate resolutions", r1024, r800, r640,
            "Current resolution: width = 1024, height = 768", "Closest index = 1",
        }, EngineHost.log);
    }

    [Fact]
    public void EnemyCountShowsTheEnemiesInATowersRange()
    {
        GUIText indicator = Build<timeScaleIndicator>("Indicator", t => t.indicator = t.GetComponent<GUIText>(), typeof(GUIText))
            .indicator;
        // The range is a trigger sphere at the origin. The enemy's Pathwalk is disabled so it
        // stays put, and its kinematic body lets trigger contacts be reported.
        Build<enemyListScript>("Range", e => ((SphereCollider)e.collider).isTrigger = true, typeof(SphereCollider));
        Pathwalk enemy = Build<Pathwalk>("Enemy", p =>
        {
            p.enabled = false;
            p.objectAlive = true;
            p.gameObject.tag = "enemy";
            p.rigidbody.isKinematic = true;
        }, typeof(BoxCollider), typeof(Rigidbody));
        EngineHost.Run(0.1f);
        Assert.Equal("num enemies = 1", indicator.text);

        // At x = 5 the enemy is outside the sphere, so the count returns to 0.
        enemy.transform.position = new Vector3(5, 0, 0);
        EngineHost.Run(0.1f);
        Assert.Equal("num enemies = 0", indicator.text);
    }

    [Fact]
    public void StringCompareLogsBothComparisons()
    {
        Build<stringCompare>("Compare", s => { s.strA = "Tower"; s.strB = "tower"; });
        EngineHost.Frame();
        // "Tower" and "tower" differ only in case: the sensitive comparison must give a nonzero
        // result, the insensitive one 0.
        Assert.Matches(@"^Case sensitive = -?[1-9]\d*, Case insensitive = 0$", Assert.Single(EngineHost.log));
    }

    [Fact]
    public void StringHelperTestShowsTheParsedNumberEachFrame()
    {
        GUIText outText = Build<GUIText>("Out");
        stringHelperTest test = Build<stringHelperTest>("Parse", s => { s.outText = outText; s.inString = " 42 "; });
        EngineHost.Frame();
        // Surrounding spaces are ignored when parsing.
        Assert.Equal("42", outText.text);

        test.inString = "4 2";
        EngineHost.Frame();
        // A string that does not parse gives a negative number rather than an exception.
        Assert.True(int.Parse(outText.text) < 0);
    }

    [Fact]
    public void ClickingTheTestObjectShakesTheCameraThenPutsItBack()
    {
        Transform holder = new GameObject("Holder").transform;
        holder.position = new Vector3(0, 0, -10);
        // The camera sits at its holder's origin at z = -10. The target box at z = -8 lies on the
        // screen's centre line, so the centre click hits it.
        Camera camera = Build<Camera>("Main Camera", c =>
        {
            c.gameObject.tag = "MainCamera";
            c.transform.parent = holder;
            c.transform.localPosition = Vector3.zero;
        }, typeof(CameraShake));
        Build<testCameraShake>("Target", t =>
        {
            t.cameraShake = camera.GetComponent<CameraShake>();
            t.transform.position = new Vector3(0, 0, -8);
        }, typeof(BoxCollider));

        ClickCentre();
        float furthest = 0;
        for (int i = 0; i < 30; i++)
        {
            EngineHost.Frame();
            furthest = Mathf.Max(furthest, (camera.transform.position - holder.position).magnitude);
        }
        Assert.True(furthest > 0.001f);
        // realTimeDelta matches the host's 1/60 s frame to four decimal places.
        Assert.Equal(1f / 60, gameControllerScript.realTimeDelta, 4);

        // After a further second the camera is back under the holder at zero offset, and no
        // transform named "shaker" remains.
        EngineHost.Run(1);
        Assert.Same(holder, camera.transform.parent);
        Assert.Equal(Vector3.zero, camera.transform.localPosition);
        Assert.Empty(Object.FindObjectsOfType(typeof(Transform)).Where(t => t.name == "shaker"));
    }

    [Fact]
    public void CounterPanelStartsPausesContinuesAndEndsTheCountdown()
    {
        GUIText staticText = Build<GUIText>("Static"), flashing = Build<GUIText>("Flashing");
        Build<Countdown>("Countdown", c =>
        {
            c.staticText = staticText;
            c.flashingText = flashing;
            c.textTransforms = new[] { staticText.transform, flashing.transform };
        });
        // The countdown starts from 3: after 1.5 s it shows 2, it holds 2 while paused, and it
        // reaches 1 a second after continuing.
        Build<testCounter>("Counter", t => t.countDownTime = 3);

        EngineHost.Click("Start Count");
        EngineHost.Run(1.5f);
        Assert.True(staticText.enabled);
        Assert.Equal("2", staticText.text);
        EngineHost.Click("Pause");
        EngineHost.Run(1);
        Assert.Equal("2", staticText.text);
        EngineHost.Click("Continue");
        EngineHost.Run(1);
        Assert.Equal("1", flashing.text);
        EngineHost.Click("Start Wave");
        EngineHost.Run(0.5f);
        // Starting the wave hides the static text.
        Assert.False(staticText.enabled);
    }

    [Fact]
    public void ClickingResetTurnsTheCameraPivotBackToItsStartingPose()
    {
        Transform pivot = new GameObject("Pivot").transform;
        pivot.parent = new GameObject("Rig").transform;
        pivot.localRotation = Quaternion.Euler(0, 30, 0);
        BuildCamera();
        Build<cameraResetScript>("Reset", null, typeof(BoxCollider)).cameraPivot = pivot;
        // This first frame records the pivot's starting pose of 30 degrees, before it is turned to
        // 120.
        EngineHost.Frame();

        pivot.localRotation = Quaternion.Euler(0, 120, 0);
        ClickCentre();
        EngineHost.Run(0.3f);
        Assert.True(cameraResetScript.running);
        // After 0.3 s the pivot is part way back: strictly between 1 and 89 degrees short of its
        // start, out of the 90-degree gap.
        Assert.InRange(Quaternion.Angle(pivot.localRotation, Quaternion.Euler(0, 30, 0)), 1, 89);

        EngineHost.Run(0.7f);
        Assert.False(cameraResetScript.running);
        Assert.True(Quaternion.Angle(pivot.localRotation, Quaternion.Euler(0, 30, 0)) < 0.01f);
    }

    [Fact]
    public void DraggingTheSpinnerTurnsItToThePointerAndReleaseFlicksIt()
    {
        BuildCamera();
        Transform cube = new GameObject("Cube").transform;
        RotateWithMouse spinner = Build<RotateWithMouse>("Spinner", r =>
        {
            r.cube = cube;
            r.torqueForce = 3;
            cube.parent = r.transform;
        }, typeof(BoxCollider));

        EngineHost.SetMouse(512, 384);
        EngineHost.PressButton("Fire1");
        EngineHost.Frame();
        // A press at the centre turns the spinner to Euler(0, 180, 0) to face the pointer. The
        // child cube keeps its world rotation at identity.
        Assert.True(Quaternion.Angle(spinner.transform.rotation, Quaternion.Euler(0, 180, 0)) < 0.01f);
        Assert.Equal(Quaternion.identity, cube.rotation);

        EngineHost.SetAxis("Mouse X", 2);
        EngineHost.SetAxis("Mouse Y", 1);
        EngineHost.ReleaseButton("Fire1");
        EngineHost.Frame();
        // On release the flick is torqueForce 3 times (Mouse Y, -Mouse X, 0) = (1, -2, 0), giving
        // (3, -6, 0).
        Assert.Equal(new Vector3(3, -6, 0), spinner.rigidbody.angularVelocity);
    }

    [Fact]
    public void SpawnerFillsARotatedGridWithSpinningCopies()
    {
        GameObject cube = new GameObject("Cube") { active = false };
        cube.AddComponent(typeof(Rigidbody));
        // The prefab is inactive, so only the spawned copies' Rigidbodies are found below.
        EngineHost.MakePrefab(cube);
        Build<createArrayOfObjects>("Spawner", s =>
        {
            s.cube = cube;
            s.spacing = 2;
            s.numberX = s.numberZ = 2;
            s.numberY = 1;
            s.relRandomSpacing = 0;
            s.angularVelRange = 2;
            s.transform.position = new Vector3(10, 0, 0);
            s.transform.rotation = Quaternion.Euler(0, 90, 0);
        });
        EngineHost.Frame();

        Rigidbody[] copies = Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().ToArray();
        // Grid offsets (0 or 2 on x and z) are turned 90 degrees about Y, so local (a, 0, b)
        // becomes (b, 0, -a). Moved by (10, 0, 0), that gives these four points.
        Assert.Equal(new[] { "10,0,-2", "10,0,0", "12,0,-2", "12,0,0" }, copies.Select(c =>
        {
            Vector3 p = c.transform.position;
            return Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + "," + Mathf.RoundToInt(p.z);
        }).OrderBy(s => s).ToArray());
        // Every copy spins, but none faster than angularVelRange.
        Assert.All(copies, c => Assert.InRange(c.angularVelocity.magnitude, 0.0001f, 2));
    }

    [Fact]
    public void LookAtFollowsAMovingTarget()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(3, 0, 4);
        lookAtScript looker = Build<lookAtScript>("Looker", l => l.target = target);
        EngineHost.Frame();
        // From the origin to (3, 0, 4) the facing is (0.6, 0, 0.8). After the move to (0, 0, -5)
        // it is straight back along -Z.
        Assert.True((looker.transform.rotation * Vector3.forward - new Vector3(0.6f, 0, 0.8f)).magnitude < 0.001f);

        target.position = new Vector3(0, 0, -5);
        EngineHost.Frame();
        Assert.True((looker.transform.rotation * Vector3.forward - new Vector3(0, 0, -1)).magnitude < 0.001f);
    }

    [Fact]
    public void RotatorTurnsAboutItsOwnYByTheSharedAngle()
    {
        // rotationY and realTimeDelta are shared statics, so they are set here and restored at the
        // end.
        rotateAroundY.rotationY = 0;
        gameControllerScript.realTimeDelta = 0.25f;
        rotateAroundY rotator = Build<rotateAroundY>("Logo", r =>
        {
            r.rotationSpeed = 40;
            r.transform.localRotation = Quaternion.Euler(90, 0, 0);
        });
        EngineHost.Frame();
        EngineHost.Frame();

        // The speed is 40 degrees per second times 0.25 s, over two frames, giving 20. It is
        // applied after the 90-degree X tilt, so the rotator turns about its own Y.
        Assert.Equal(20, rotateAroundY.rotationY, 3);
        Assert.True(Quaternion.Angle(rotator.transform.localRotation, Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 20, 0)) < 0.01f);
        gameControllerScript.realTimeDelta = 0;
    }

    [Fact]
    public void AnimatedRotationFollowsTheSceneRotationParameter()
    {
        sceneControllerScript.rotationParameter = 30;
        Transform turned = new GameObject("Turned").transform;
        Build<animateRotation>("Animator", a => { a.toRotate = turned; a.relRotSpeed = 2; });
        // The rotation is applied when the animator is built, before any frame: 30 times
        // relRotSpeed 2 gives 60 degrees.
        Assert.True(Quaternion.Angle(turned.rotation, Quaternion.Euler(0, 60, 0)) < 0.01f);

        sceneControllerScript.rotationParameter = 45;
        EngineHost.Frame();
        Assert.True(Quaternion.Angle(turned.rotation, Quaternion.Euler(0, 90, 0)) < 0.01f);
        // The static parameter is restored so later tests start at 0.
        sceneControllerScript.rotationParameter = 0;
    }

    [Fact]
    public void ClickingTheGuiTextureTogglesItsAlpha()
    {
        // The GUITexture sits at viewport (0.5, 0.5), under the centre click.
        GUITexture texture = Build<guiColorSwitch>("Switch", s => s.transform.position = new Vector3(0.5f, 0.5f, 0), typeof(GUITexture))
            .guiTexture;
        ClickCentre();
        Assert.Equal(1, texture.color.a, 4);
        ClickCentre();
        // Each click toggles the alpha: the first gives 1 and the second 0.5.
        Assert.Equal(0.5f, texture.color.a, 4);
    }

    [Fact]
    public void TriggerTestLogsEachStepAColliderStaysInside()
    {
        Build<triggerTestScript>("Trigger", t => ((BoxCollider)t.collider).isTrigger = true, typeof(BoxCollider));
        Build<Rigidbody>("Ball", b => b.isKinematic = true, typeof(SphereCollider));
        // The ball overlaps the trigger from the start. Three steps give two lines, counted 1 and
        // 2.
        for (int step = 0; step < 3; step++) EngineHost.Frame(0.02f);

        Assert.Equal(new[]
        {
            "Ball entered the trigger of Trigger. Trigger has been triggered 1 times in total.",
            "Ball entered the trigger of Trigger. Trigger has been triggered 2 times in total.",
        }, EngineHost.log);
    }

    [Fact]
    public void PathmarkerGizmoIsRedWhenAWallCrossesTheGroundLine()
    {
        Pathmarker next = Build<Pathmarker>("Next", m => m.transform.position = new Vector3(10, 5, 0));
        Pathmarker marker = Build<Pathmarker>("Marker", m => { m.transform.position = new Vector3(0, 5, 0); m.nextMarker = next; });
        marker.SendMessage("OnDrawGizmosSelected", null);
        // The markers are at height 5, ten units apart, with nothing under the line between them,
        // so the gizmo is green.
        Assert.Equal(Color.green, Gizmos.color);

        // The box at (5, 0, 0) lies beneath the midpoint of the two markers.
        Build<BoxCollider>("Wall", w => w.transform.position = new Vector3(5, 0, 0));
        marker.SendMessage("OnDrawGizmosSelected", null);
        Assert.Equal(Color.red, Gizmos.color);
    }

    // Four waypoints at the corners of a square with a block in the middle that hides the diagonals.
    static Autowaypoint[] BuildSquare()
    {
        // The block spans x and z from 3 to 7. It cuts both diagonals A–C and B–D, which cross at
        // (5, 5), but no side of the square.
        Build<BoxCollider>("Block", b => { b.transform.position = new Vector3(5, 0, 5); b.size = new Vector3(4, 2, 4); });
        return new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(10, 0, 0), new Vector3(0, 0, 0) }
            .Select((p, i) => Build<Autowaypoint>("ABCD"[i].ToString(), w => w.transform.position = p)).ToArray();
    }

    [Fact]
    public void WandererWalksTheWaypointsAheadOfItRoundTheBlock()
    {
        Autowaypoint[] corners = BuildSquare();
        waypointWalk walker = Build<waypointWalk>("Walker", w =>
        {
            w.transform.position = new Vector3(2, 0, -4);
            // The walker faces D at the origin exactly, since (2, 0, -4) + (-2, 0, 4) = 0.
            w.transform.rotation = Quaternion.LookRotation(new Vector3(-2, 0, 4));
        });

        string visited = "";
        // The loop allows up to 40 s of 60 Hz frames, or stops once five names are recorded. A
        // name is added only when it differs from the last, so staying near a corner counts once.
        for (int i = 0; i < 60 * 40 && visited.Length < 5; i++)
        {
            EngineHost.Frame();
            Autowaypoint near = corners.FirstOrDefault(c => (c.transform.position - walker.transform.position).magnitude < 1.5f);
            if (near && !visited.EndsWith(near.name)) visited += near.name;
        }
        Assert.Equal("DABCD", visited);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void WaypointChoiceTakesTheClearWayMostAheadElseTheClosest()
    {
        // With no waypoints the search finds nothing.
        Assert.Null(Autowaypoint.FindClosest(Vector3.zero));
        Autowaypoint[] corners = BuildSquare();
        // The walker is disabled so it does not move, and mask 1 sets the layers it tests for
        // blocking.
        waypointWalk walker = Build<waypointWalk>("Walker", w => { w.enabled = false; w.mask = 1; });
        EngineHost.Frame();
        // (8, 3, 1) is about 3.7 from C and at least 8 from the others.
        Assert.Same(corners[2], Autowaypoint.FindClosest(new Vector3(8, 3, 1)));

        // Next: the connected waypoint most ahead (C, behind the block, is not connected to A); none: stay.
        walker.transform.position = corners[0].transform.position;
        walker.transform.rotation = Quaternion.Euler(0, 140, 0);
        // Facing 140 degrees, forward is about (0.64, 0, -0.77). Of A's connected neighbours, D
        // (straight -Z, dot 0.77) is more ahead than B (straight +X, dot 0.64).
        Assert.Same(corners[3], walker.PickNextWaypoint(corners[0]));
        corners[0].connected.Clear();
        // With no connections the walker keeps its current waypoint.
        Assert.Same(corners[0], walker.PickNextWaypoint(corners[0]));

        // From scratch: C and B lie more ahead but the block is in the way; from inside it, the closest.
        walker.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Facing +X from (-1, 0, 4), D's direction (1, 0, -4) is more ahead than A's (1, 0, 6).
        Assert.Same(corners[3], walker.PickWaypointFromScratch(new Vector3(-1, 0, 4)));
        walker.transform.rotation = Quaternion.Euler(0, -90, 0);
        // (6, 0, 5.5) is inside the block. B at about 6.0 is closer than C at 6.8, A at 7.5 and D
        // at 8.1.
        Assert.Same(corners[1], walker.PickWaypointFromScratch(new Vector3(6, 0, 5.5f)));
    }
}
