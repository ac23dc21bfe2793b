// The game camera: cells selected with the mouse, the view turned by drag or keys and reset, the
// light dimmed by towers, the camera shake.
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drives the game only through simulated mouse position, buttons, axes and engine
/// frames. It then reads the scene scripts' static and instance fields.
/// </summary>
public class CameraTests : GameTest
{
    // Clicks a point of the maze's ground (local to the ground) as the player does.
    static void Click(Vector3 groundPoint)
    {
        // Points are given in the maze ground's local space and turned into world space through
        // the ground's transform, so they still hit the same cells wherever the ground is placed
        // or turned.
        MouseOver(sceneControllerScript.groundMarkTransform.parent.TransformPoint(groundPoint));
        Click();
    }

    /// <summary>
    /// The horizontal pivot's local turn about Y is the value the arrow-key test compares before
    /// and after the key is held.
    /// </summary>
    static float Yaw() { return sceneControllerScript.sc.cameraPivotX.localEulerAngles.y; }

    [Fact]
    public void ClickingABuildableCellSelectsItAndTheButtonsFollowItOnScreen()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        int cell = MazeGenerator.Index(-2, 1);
        // This is a precondition: the chosen cell must be neither path nor empty. If the maze
        // layout changes, this assert fails before the selection asserts do.
        Assert.False(MazeGenerator.gridPath[cell] || MazeGenerator.gridEmpty[cell]);

        SelectCell(cell);

        Assert.Equal(MazeGenerator.LocalPositionXZ(cell), sc.gmLiteTransform.localPosition);
        Assert.True(sceneControllerScript.gridSelected);
        Assert.Equal(cell, sceneControllerScript.indexG);
        Assert.Equal(MazeGenerator.LocalPositionXZ(cell), sceneControllerScript.groundMarkTransform.localPosition);
        // The buttons' parent must sit at the ground mark's viewport point with z dropped, so the
        // buttons stay over the selected cell on screen.
        Vector3 buttons = sceneControllerScript.mainCamera.WorldToViewportPoint(sceneControllerScript.groundMarkTransform.position);
        Assert.Equal(new Vector3(buttons.x, buttons.y, 0), sc.buttonParent.position);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void GroundOutsideTheGridSelectsTheEdgeCell()
    {
        StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        // x = -5.4 lies past column -4, the grid's edge, so the selection clamps to it while z =
        // 1.5 stays in row 1. The second click clamps z = 5.8 to row 4.
        Click(new Vector3(-5.4f, 0, 1.5f));
        Assert.Equal(MazeGenerator.Index(-4, 1), sceneControllerScript.indexG);
        Click(new Vector3(3, 0, 5.8f));
        Assert.Equal(MazeGenerator.Index(3, 4), sceneControllerScript.indexG);
    }

    [Fact]
    public void DraggingFromThePathTurnsTheViewAndResetViewTurnsItBack()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        // The drag starts over the path's start cell. The later gridSelected check shows that
        // pressing on the path selects nothing while the drag turns the view.
        MouseOver(CellPosition(sceneControllerScript.mazeInfo.startIndex));
        EngineHost.PressButton("Fire1");
        EngineHost.SetAxis("Mouse X", 2);
        EngineHost.SetAxis("Mouse Y", 1);
        EngineHost.Frame();
        EngineHost.Frame();
        EngineHost.SetAxis("Mouse X", 0);
        EngineHost.SetAxis("Mouse Y", 0);
        EngineHost.ReleaseButton("Fire1");
        // With the axes zeroed and the button released, half a second more shows the turn is kept
        // and not undone by later frames.
        EngineHost.Run(0.5f);

        // Two frames of the drag at sensitivity 4: yaw 180 + 2*2*4, pitch 10 + 2*1*4 about -right.
        Assert.False(sceneControllerScript.gridSelected);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(196, Vector3.up), sc.cameraPivotX.localRotation) < 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(18, -Vector3.right), sc.cameraPivotY.localRotation) < 0.01f);
        Assert.True(sceneControllerScript.cameraIsRotated);
        Assert.True(menuControllerScript.mc.viewButton.buttonActive);

        // ResetView is sent as the menu would send it. One second is enough for the pivots to
        // arrive back at yaw 180 and pitch 10.
        menuControllerScript.mc.SendMessage("ResetView", 0);
        EngineHost.Run(1);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(180, Vector3.up), sc.cameraPivotX.localRotation) < 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.AngleAxis(10, -Vector3.right), sc.cameraPivotY.localRotation) < 0.01f);
        Assert.False(sceneControllerScript.cameraIsRotated);
        Assert.False(menuControllerScript.mc.viewButton.buttonActive);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ArrowKeysTurnTheViewOnceHoweverOftenTheKeyRoutineWasRestarted()
    {
        StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        // Each reset starts the key routine again; the earlier ones stop when the call index moves on.
        menuControllerScript.mc.SendMessage("ResetView", 0);
        menuControllerScript.mc.SendMessage("ResetView", 0);
        // This frame lets the restarted routines settle before the starting yaw is read.
        EngineHost.Frame();
        float before = Yaw();
        EngineHost.PressButton("Horizontal");
        EngineHost.SetAxis("Horizontal", -1);
        // Both the button and the axis are set, because the key routine only sees a held key
        // through both.
        EngineHost.Run(1);

        // The axis ramps to full in 1/20 s, then turns the view at 30 * 4 degrees a second.
        Assert.InRange(Yaw() - before, 116, 120);
        // One routine turns about 120 degrees less the ramp's loss. A second or third running copy
        // would multiply the turn and leave the range.
        Assert.True(sceneControllerScript.cameraIsRotated);
    }

    [Fact]
    public void EachTowerDimsTheCameraLightByEToTheMinusOneSixtieth()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.NotNull(BuildTower(Turret, MazeGenerator.Index(-2, 1)));
        Assert.NotNull(BuildTower(Turret, MazeGenerator.Index(2, 1)));
        EngineHost.Run(1.5f);
        // Two towers give e^(-2/60) ≈ 0.96722, compared to five decimal places. One and a half
        // seconds gives the light time to reach it.
        Assert.Equal(Mathf.Exp(-2f / 60), sc.cameraLight.intensity, 5);
    }

    [Fact]
    public void ShakeFallsOffWithTheSquareOfDistanceAndStaysAboveTheMinimumHeight()
    {
        // All three runs shake from (0, 1, 0). near and far differ only in the holder's distance.
        // low puts the holder at height 1 with minHeight 1, so the camera's offset must never go
        // below zero.
        Vector3[] near = Shake(new Vector3(0, 1, 0.5f), -10), far = Shake(new Vector3(0, 1, 3), -10), low = Shake(Vector3.up, 1);
        for (int i = 0; i < near.Length; i++)
        {
            // Every frame's offset at the far holder is the near one divided by 9, so distance
            // scales only the amplitude, not the path.
            Assert.True((far[i] - near[i] / 9).magnitude < 1e-5f);
            Assert.True(low[i].y >= -1e-5f);
        }
        // This guards against passing on all-zero offsets: the first frame must drop by more than
        // 0.005, and the halfway frame must move more than 0.01.
        Assert.True(near[0].y < -0.005f && near[near.Length / 2].magnitude > 0.01f);
    }

    // A fresh engine with a camera on its holder, shaken from (0, 1, 0) for a second at strength 2;
    // the camera's offsets from the holder, frame by frame.
    static Vector3[] Shake(Vector3 holderPosition, float minHeight)
    {
        // Shake runs three times in one test, so each run starts from an empty engine.
        EngineHost.Reset();
        Transform holder = new GameObject("Camera holder").transform;
        holder.position = holderPosition;
        CameraShake shake = Build<CameraShake>("Camera", cs =>
        {
            cs.transform.parent = holder;
            // The camera starts at the holder's origin, so each recorded offset is the shake
            // alone.
            cs.transform.localPosition = Vector3.zero;
            cs.minHeight = minHeight;
        }, typeof(Camera));
        shake.StartCoroutine(shake.ShakeCamera(Vector3.up, 1, 2));
        Vector3[] offsets = new Vector3[50];
        for (int i = 0; i < offsets.Length; i++)
        {
            EngineHost.Frame();
            offsets[i] = shake.transform.position - holder.position;
        }
        return offsets;
    }
}
