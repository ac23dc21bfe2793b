// Choosing, loading, evaluating and editing mazes, from the game level's menu.
using UnityEngine;
using Xunit;

public class MazeTests : GameTest
{
    [Fact]
    public void HoveringAPreviewSelectsItsMazeAndShowsItInItsColours()
    {
        PlayerPrefs.SetString("myMazeColor", "cf");
        sceneControllerScript sc = StartGame();
        mazeGraphicsScript normal = Preview(sc, MazeGenerator.normalMazeIndex), user = Preview(sc, MazeGenerator.userMazeIndex);
        Assert.Equal(1, normal.levelMaterials[0].color.a);

        // The pointer moves onto the user maze's entry.
        Build<selectionButtonScript>("User maze entry", b =>
        {
            b.mazeNumber = MazeGenerator.userMazeIndex;
            ((GUIText)b.GetComponent(typeof(GUIText))).text = "MY MAZE";
            b.transform.position = new Vector3(0.5f, 0.5f, 1);
        }, typeof(GUIText));
        EngineHost.SetMouse(0.5f * Screen.width + 4, 0.5f * Screen.height - 8);
        EngineHost.Run(1);

        Assert.Equal(MazeGenerator.userMazeIndex, sceneControllerScript.currentMazeIndex);
        Assert.All(user.GetComponentsInChildren(typeof(Renderer)), r => Assert.True(((Renderer)r).enabled));
        Assert.All(normal.GetComponentsInChildren(typeof(Renderer)), r => Assert.False(((Renderer)r).enabled));
        Assert.Equal(1, user.levelMaterials[0].color.a);
        Assert.Equal(0, normal.levelMaterials[0].color.a);
        Assert.Equal(1, user.bkgMaterial.color.a);
        Assert.Equal(0, normal.bkgMaterial.color.a);
        // The user maze: path tiles in colour c, build tiles in colour f, its menu entry in the
        // build colour; a built-in maze keeps its modelled colour, which its menu entry takes.
        Color[] colors = MazeGenerator.mg.mazeColors;
        AssertRgb(colors[2], user.levelMaterials[0].color);
        AssertRgb(colors[5], user.levelMaterials[1].color);
        AssertRgb(MazeGenerator.NormalizeColor(colors[5]), menuControllerScript.mc.mazeMenus[MazeGenerator.userMazeIndex].mainColor);
        AssertRgb(new Color(0.1f, 0.5f, 0.9f, 1), normal.levelMaterials[1].color);
        AssertRgb(MazeGenerator.NormalizeColor(normal.levelMaterials[1].color), menuControllerScript.mc.mazeMenus[MazeGenerator.normalMazeIndex].mainColor);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void LoadMazeCodesThePathFromStartToExitWallsItAndWaitsForTheFirstWave()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);

        Assert.True(sceneControllerScript.playing);
        Assert.True(sceneControllerScript.mazeInfo.MazeValid());
        Assert.Equal(1, MazeGenerator.numEndPoints);
        int start = sceneControllerScript.mazeInfo.startIndex;
        Assert.Equal('s', MazeGenerator.pathMap[start]);
        // Following the coded directions from the start leads along every path cell to the exit.
        Assert.Equal(MazeGenerator.numPathSquares, WalkToExit(start, sceneControllerScript.mazeInfo.ChooseRandomRoute()).Count);
        // A wall on each cell beside the path; no colliders on a built-in maze without empty cells.
        int walled = 0;
        for (int i = 0; i < MazeGenerator.gridSize; i++)
            if (!MazeGenerator.gridPath[i] && Neighbours(i, 4).Exists(n => n >= 0 && MazeGenerator.gridPath[n])) walled++;
        Transform maze = sceneControllerScript.mazeInfo.transform;
        Assert.Equal(walled, Count(maze, "Wall(Clone)"));
        Assert.Equal(0, Count(maze, "Path collider(Clone)") + Count(maze, "Build collider(Clone)") + Count(maze, "Empty collider(Clone)"));
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        Assert.Equal("1/2", sc.waveInd.text);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheUserMazeLoadsStraightIntoUnlimitedWavesWithAColliderOnEveryCell()
    {
        PlayerPrefs.SetString("myMaze", junctionMaze);
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.userMazeIndex);

        Assert.False(menuControllerScript.mc.secondaryMenuObjects[menuControllerScript.unlimitedDialogIndex].active);
        Assert.True(EngineHost.RunUntil(() => sc.waveInd.text == "1", 10));
        Transform maze = sceneControllerScript.mazeInfo.transform;
        Assert.Equal(19, Count(maze, "Path collider(Clone)"));
        Assert.Equal(5, Count(maze, "Empty collider(Clone)"));
        Assert.Equal(MazeGenerator.gridSize - 19 - 5, Count(maze, "Build collider(Clone)"));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void AnInvalidMazeShowsTheInvalidBoxAndSpawnsNothing()
    {
        // The default user maze: a start and an end with no path between them.
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.userMazeIndex);
        EngineHost.Run(10);

        Assert.True(sceneControllerScript.playing);
        Assert.False(sceneControllerScript.mazeInfo.MazeValid());
        Assert.Equal(1, MazeGenerator.numEndPoints);
        Assert.Same(sc.invalidMazeBox, sceneControllerScript.defaultDisplayBox);
        Assert.Equal(0, sceneControllerScript.waveNum);
        Assert.Empty(Object.FindObjectsOfType(typeof(Pathwalk)));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheMazeMenuShowsEachMazesProgressAndACompletedMazeOffersTheModeDialog()
    {
        PlayerPrefs.SetInt("Easy Maze", 1);
        PlayerPrefs.SetInt("Normal Maze", 3);
        PlayerPrefs.SetInt("Normal MazeUnlimited", 7);
        PlayerPrefs.SetInt("Hard MazeUnlimited", 4);
        sceneControllerScript sc = StartGame();

        Assert.Equal(new[] { "1/2", "(2/2), 7", "4", "" }, new[] { Progress(0).text, Progress(1).text, Progress(2).text, Progress(3).text });
        Assert.False(Progress(3).enabled);
        Assert.Equal(new[] { false, true, false, false }, highScoreScript.mazeComplete[0..4]);
        // The completed maze asks for its mode; the unlimited choice loads unlimited waves.
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(menuControllerScript.mc.secondaryMenuObjects[menuControllerScript.unlimitedDialogIndex].active);
        Assert.False(sceneControllerScript.playing);
        menuControllerScript.mc.SendMessage("LoadUnlimitedWaves", 0);
        Assert.True(EngineHost.RunUntil(() => sc.waveInd.text == "1", 10));
        Assert.False(menuControllerScript.mc.secondaryMenuObjects[menuControllerScript.unlimitedDialogIndex].active);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheEditorBuildsACellFromItsButtonAndOnEndSavesTheRepairedMaze()
    {
        PlayerPrefs.SetString("myMazeName", "Corner");
        PlayerPrefs.SetInt("myMazeShared", 1);
        PlayerPrefs.SetInt("customUnlimited", 9);
        StartEditor();
        Assert.True(sceneControllerScript.mazeEditor);

        // A path cell beside the start (1,8), from the path button of the cell chosen.
        ClickCell(Cell(1, 7));
        ClickEditButton(1);
        Assert.Equal('p', MazeGenerator.editorMazeData[Cell(1, 7)]);
        menuControllerScript.mc.SendMessage("EndGame", 0);
        EngineHost.Run(1);

        // Its dead end became an exit; the edited maze lost its name and shared flag.
        char[] saved = MazeGenerator.GetMazeData(-1);
        saved[Cell(1, 8)] = 's';
        saved[Cell(7, 1)] = 'e';
        saved[Cell(1, 7)] = 'e';
        Assert.Equal(new string(saved), PlayerPrefs.GetString("myMaze"));
        Assert.Equal("unnamed maze", PlayerPrefs.GetString("myMazeName"));
        Assert.Equal(0, PlayerPrefs.GetInt("myMazeShared"));
        Assert.Equal(0, PlayerPrefs.GetInt("customUnlimited"));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheEditorKeepsOneStartAndItsConfirmedResetsKeepTheStart()
    {
        StartEditor();
        ClickCell(Cell(3, 3));
        ClickEditButton(3);
        Assert.Equal('s', MazeGenerator.editorMazeData[Cell(3, 3)]);
        Assert.Equal('p', MazeGenerator.editorMazeData[Cell(1, 8)]);

        menuControllerScript.mc.SendMessage("ResetEditorMaze", 0);
        Assert.True(menuControllerScript.mc.secondaryMenuObjects[menuControllerScript.resetEditorMazeDialogIndex].active);
        Assert.Equal('p', MazeGenerator.editorMazeData[Cell(1, 8)]);
        menuControllerScript.mc.SendMessage("ResetEditorMazeConfirm", 0);
        Assert.Equal(new string('b', Cell(3, 3)) + "s" + new string('b', MazeGenerator.gridSize - Cell(3, 3) - 1), new string(MazeGenerator.editorMazeData));

        menuControllerScript.mc.SendMessage("EmptyEditorMaze", 0);
        Assert.True(menuControllerScript.mc.secondaryMenuObjects[menuControllerScript.emptyEditorMazeDialogIndex].active);
        menuControllerScript.mc.SendMessage("EmptyEditorMazeConfirm", 0);
        Assert.Equal(new string('n', Cell(3, 3)) + "s" + new string('n', MazeGenerator.gridSize - Cell(3, 3) - 1), new string(MazeGenerator.editorMazeData));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void CellButtonsAllowOnlyCellsTheRulesAllow()
    {
        MazeGenerator.Initialize(new Vector3(4, 0, 4.5f));
        MazeGenerator.editorMazeData = Layout(
            "bbbbbbbbb",
            "bsbbbbbbb",
            "bppbbbbbb",
            "bbpbbbbbb",
            "bbebbbbbb",
            "bbbbbbbbb",
            "bbbbbbbbb",
            "bbbbbbbbb",
            "bbbbbbbbb",
            "bbbbbbbbb").ToCharArray();
        // A path cell may not close a 2x2 block of path (start and exit count as path).
        Assert.False(CanBuild('p', Cell(2, 8)));
        Assert.False(CanBuild('p', Cell(1, 6)));
        Assert.True(CanBuild('p', Cell(3, 7)));
        Assert.True(CanBuild('p', Cell(6, 2)));
        // Nothing replaces the start or the same cell type; start and exit go on path or where path may go.
        Assert.False(CanBuild('b', Cell(1, 8)));
        Assert.False(CanBuild('p', Cell(1, 7)));
        Assert.True(CanBuild('s', Cell(2, 5)));
        Assert.True(CanBuild('s', Cell(2, 6)));
        Assert.False(CanBuild('s', Cell(2, 8)));
        Assert.True(CanBuild('e', Cell(1, 7)));
        Assert.False(CanBuild('e', Cell(1, 6)));
        Assert.True(CanBuild('n', Cell(2, 7)));
        Assert.True(CanBuild('b', Cell(2, 5)));
        Assert.False(CanBuild('x', Cell(5, 5)));
    }

    [Fact]
    public void RepairMazeEndsTurnsDeadEndsIntoExits()
    {
        StartEditor();
        foreach (int cell in new[] { Cell(1, 7), Cell(1, 6), Cell(2, 6), Cell(3, 6), Cell(1, 5) }) MazeGenerator.EditorApplyChange(cell, 'p');
        MazeGenerator.EditorApplyChange(Cell(4, 6), 'e');
        MazeGenerator.RepairMazeEnds();

        // The branch's tip becomes an exit; a cell beside an exit and the corridor stay path.
        Assert.Equal('e', MazeGenerator.editorMazeData[Cell(1, 5)]);
        Assert.Equal("ppp", new string(new[] { MazeGenerator.editorMazeData[Cell(1, 7)], MazeGenerator.editorMazeData[Cell(1, 6)], MazeGenerator.editorMazeData[Cell(3, 6)] }));
        Assert.Equal('e', MazeGenerator.editorMazeData[Cell(4, 6)]);
        Assert.Equal('e', MazeGenerator.editorMazeData[Cell(7, 1)]);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void EndingTheEditorUneditedKeepsTheMazesNameSharedFlagAndRecord()
    {
        PlayerPrefs.SetString("myMazeName", "Corner");
        PlayerPrefs.SetInt("myMazeShared", 1);
        PlayerPrefs.SetInt("customUnlimited", 9);
        StartEditor();
        menuControllerScript.mc.SendMessage("EndGame", 0);

        Assert.Equal("Corner", PlayerPrefs.GetString("myMazeName"));
        Assert.Equal(1, PlayerPrefs.GetInt("myMazeShared"));
        Assert.Equal(9, PlayerPrefs.GetInt("customUnlimited"));
    }

    [Fact]
    public void EditorColoursGoToTheirPlaceInTheCodeAndTheGridToggles()
    {
        sceneControllerScript sc = StartEditor();
        MazeGenerator mg = MazeGenerator.mg;
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(i, MazeGenerator.ColorCodeCharToInt(MazeGenerator.ColorCodeIntToStr(i)[0]));
            Assert.Equal(mg.mazeColors[i], MazeGenerator.GetColorFromCode((char)('a' + i)));
        }
        Assert.Equal("a", MazeGenerator.ColorCodeIntToStr(8));
        Assert.Equal(0, MazeGenerator.ColorCodeCharToInt('z'));

        // The path colour is the code's first letter, the build colour its second.
        menuControllerScript.mc.SendMessage("EditorPathColor", 2);
        menuControllerScript.mc.SendMessage("EditorBuildColor", 6);
        Assert.Equal("cg", MazeGenerator.editorMazeColor);
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(i != 2, mg.colorPathButtons[i].buttonActive);
            Assert.Equal(i != 6, mg.colorBuildButtons[i].buttonActive);
        }
        mazeGraphicsScript user = MazeGenerator.editorGraphics;
        AssertRgb(mg.mazeColors[2], user.levelMaterials[0].color);
        AssertRgb(mg.mazeColors[6], user.levelMaterials[1].color);
        AssertRgb(MazeGenerator.NormalizeColor(mg.mazeColors[6]), menuControllerScript.mc.mazeMenus[MazeGenerator.userMazeIndex].mainColor);

        menuControllerScript.mc.SendMessage("ToggleEditorGrid", 0);
        Assert.True(sc.editorGrid.enabled);
        menuControllerScript.mc.SendMessage("ToggleEditorGrid", 0);
        Assert.False(sc.editorGrid.enabled);
        menuControllerScript.mc.SendMessage("EndGame", 0);
        Assert.Equal("cg", PlayerPrefs.GetString("myMazeColor"));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void CellIndicesMapToGridPositionsAndBack()
    {
        MazeGenerator.Initialize(new Vector3(4, 0, 4.5f));

        Assert.Equal(49, MazeGenerator.Index(0, 0));
        Assert.Equal(0, MazeGenerator.Index(-4, -5));
        Assert.Equal(89, MazeGenerator.Index(4, 4));
        Assert.Equal(-3, MazeGenerator.GetX(10));
        Assert.Equal(-4, MazeGenerator.GetZ(10));
        // Columns round (half to even), rows floor; both clamp to the grid.
        Assert.Equal(2, MazeGenerator.GetX(new Vector3(1.5f, 0, 0)));
        Assert.Equal(2, MazeGenerator.GetX(new Vector3(2.5f, 0, 0)));
        Assert.Equal(4, MazeGenerator.GetX(new Vector3(9, 0, 0)));
        Assert.Equal(-1, MazeGenerator.GetZ(new Vector3(0, 0, -0.1f)));
        Assert.Equal(-5, MazeGenerator.GetZ(new Vector3(0, 0, -20)));
        Assert.Equal(new Vector3(-3, 0, -3.5f), MazeGenerator.LocalPositionXZ(10));
        Assert.Equal(10, MazeGenerator.Index(MazeGenerator.LocalPositionXZ(10)));
    }

    [Fact]
    public void CreateMazeMarksPathEmptyAndMeleeCells()
    {
        MazeGenerator.Initialize(new Vector3(4, 0, 4.5f));
        MazeGenerator.CreateMaze(junctionMaze.ToCharArray());

        Assert.True(MazeGenerator.gridPath[Cell(1, 5)] && MazeGenerator.gridPath[Cell(4, 5)] && MazeGenerator.gridPath[Cell(4, 8)]);
        Assert.Equal('s', MazeGenerator.pathMap[Cell(1, 5)]);
        Assert.Equal('e', MazeGenerator.pathMap[Cell(4, 8)]);
        Assert.Equal('0', MazeGenerator.pathMap[Cell(4, 5)]);
        Assert.True(MazeGenerator.gridEmpty[Cell(1, 4)]);
        Assert.False(MazeGenerator.gridMelee[Cell(1, 4)]);
        Assert.True(MazeGenerator.gridMelee[Cell(3, 6)]);
        Assert.True(MazeGenerator.gridMelee[Cell(5, 1)]);
        Assert.False(MazeGenerator.gridMelee[Cell(2, 1)]);
        Assert.False(MazeGenerator.gridMelee[Cell(4, 5)]);
    }

    [Fact]
    public void EachBuiltInLayoutIsCodedAsOneCorridorFromTheStartToTheExit()
    {
        mazeInfoScript info = PathBuilder();
        int[] pathCells = { 33, 30, 24, 12, 33 };
        for (int maze = 0; maze <= MazeGenerator.tutorialMazeIndex; maze++)
        {
            MazeGenerator.CreateMaze(maze);
            Assert.False(MazeGenerator.mg.AddPathMarkers(info.transform, info));
            Assert.Equal(1, MazeGenerator.numEndPoints);
            Assert.Equal(pathCells[maze] + 1, MazeGenerator.numPathSquares);
            // One route out of the start, onto its path neighbour.
            int start = info.startIndex;
            Assert.Equal('s', MazeGenerator.GetMazeString(maze)[start]);
            int route = info.ChooseRandomRoute();
            Assert.True(MazeGenerator.gridPath[Neighbours(start, 4)[route]]);
            Assert.Single(Neighbours(start, 4).FindAll(n => MazeGenerator.gridPath[n]));
            // Straight cells are coded 1, bends 2; grid order counts down to the exit.
            System.Collections.Generic.List<int> walk = WalkToExit(start, route);
            Assert.Equal(pathCells[maze], walk.Count - 1);
            for (int k = 0; k < walk.Count - 1; k++)
            {
                int before = k == 0 ? start : walk[k - 1], cell = walk[k], after = walk[k + 1];
                bool straight = before + after == 2 * cell;
                Assert.Equal(straight ? '1' : '2', MazeGenerator.pathMap[cell]);
                Assert.Equal(pathCells[maze] - k, MazeGenerator.pathGridOrder[cell]);
                Assert.Equal(0, MazeGenerator.pathNodeOrder[cell]);
            }
            Assert.Equal('e', MazeGenerator.pathMap[walk[walk.Count - 1]]);
        }
    }

    [Fact]
    public void JunctionsAreResolvedFromTheExitsBackToTheStart()
    {
        mazeInfoScript info = PathBuilder();
        MazeGenerator.CreateMaze(junctionMaze.ToCharArray());

        Assert.False(MazeGenerator.mg.AddPathMarkers(info.transform, info));
        Assert.True(info.MazeValid());
        Assert.Equal(4, MazeGenerator.numEndPoints);
        Assert.Equal(15, MazeGenerator.numPathSquares);
        // The T (one way in from the crossing, out to two exits) is resolved first, the crossing
        // (in from the start, out on three arms) next, the start last.
        Assert.Equal('t', MazeGenerator.pathMap[Cell(7, 5)]);
        Assert.Equal(1, MazeGenerator.pathNodeOrder[Cell(7, 5)]);
        Assert.Equal('L', MazeGenerator.pathMap[Cell(4, 5)]);
        Assert.Equal(2, MazeGenerator.pathNodeOrder[Cell(4, 5)]);
        Assert.Equal(3, MazeGenerator.pathNodeOrder[info.startIndex]);
        Assert.Equal(MazeGenerator.pathEast, info.ChooseRandomRoute());
        // The corridors between them lead on towards the exits, counted from the junction ahead.
        Assert.Equal(new[] { 0, 0 }, new[] { MazeGenerator.pathDirection[Cell(2, 5)], MazeGenerator.pathDirection[Cell(6, 5)] });
        Assert.Equal(new[] { 2, 1, 2, 1 }, new[] { MazeGenerator.pathGridOrder[Cell(2, 5)], MazeGenerator.pathGridOrder[Cell(3, 5)], MazeGenerator.pathGridOrder[Cell(5, 5)], MazeGenerator.pathGridOrder[Cell(6, 5)] });
        Assert.Equal(1, MazeGenerator.pathDirection[Cell(4, 7)]);
        // The user maze's length difficulty: path squares per exit.
        Assert.Equal(MazeGenerator.mazeDiff_m * Mathf.Pow(15 / 4f, MazeGenerator.mazeDiff_n), MazeGenerator.MazeLengthDifficulty(MazeGenerator.userMazeIndex), 4);
        Assert.Equal(1, MazeGenerator.MazeLengthDifficulty(MazeGenerator.normalMazeIndex));

        // A junction whose three arms are all exits has no way in: it stays unresolved.
        MazeGenerator.CreateMaze(Layout("bbbbbbbbb", "bbbbebbbb", "bbbepebbb", "bbbbbbbbb", "bbbbbbbbb", "bbbbbbbbb", "bbbbbbbbb", "bbbbbbbbb", "bspebbbbb", "bbbbbbbbb").ToCharArray());
        Assert.True(MazeGenerator.mg.AddPathMarkers(info.transform, info));
        Assert.Equal('3', MazeGenerator.pathMap[Cell(4, 7)]);

        // A crossing whose north and east arms bend away from it, to a junction leading to an exit:
        // one way in (from the west), three out, so it looks back along the way in.
        MazeGenerator.CreateMaze(Layout("bbbbbbbbb", "bbbbbebbb", "bbbbbpbbb", "bbbbppbbb", "bsppppbbb", "bbbbpbbbb", "bbbbebbbb", "bbbbbbbbb", "bbbbbbbbb", "bbbbbbbbb").ToCharArray());
        Assert.False(MazeGenerator.mg.AddPathMarkers(info.transform, info));
        Assert.Equal('L', MazeGenerator.pathMap[Cell(4, 5)]);
        Assert.Equal(1, MazeGenerator.pathDirection[Cell(4, 5)]);
        Assert.Equal(270, MazeGenerator.pathTransforms[Cell(4, 5)].eulerAngles.y, 3);
    }

    // A layout drawn row by row, the top (north) row first; cells are (column, row) from the
    // bottom left.
    static string Layout(params string[] rowsFromTop)
    {
        System.Array.Reverse(rowsFromTop);
        return string.Concat(rowsFromTop);
    }

    static int Cell(int column, int row) { return column + MazeGenerator.gridSizeX * row; }

    // The start's corridor meets a crossing at (4,5) whose other arms lead to two exits and to a T
    // at (7,5) with two more exits; five cells are empty.
    static readonly string junctionMaze = Layout(
        "bbbbbbbbb",
        "bbbbebbeb",
        "bbbbpbbpb",
        "bbbbpbbpb",
        "bsppppppb",
        "bnbbpbbpb",
        "bbbbpbbpb",
        "bbbbebbeb",
        "nnbbbbbbb",
        "nnbbbbbbb");

    // The grid with a maze generator (its markers on a plain ground) and a maze's info.
    static mazeInfoScript PathBuilder()
    {
        MazeGenerator.Initialize(new Vector3(4, 0, 4.5f));
        Build<MazeGenerator>("Maze generator", mg =>
        {
            mg.groundPlane = new GameObject("Ground").transform;
            mg.markerTransform = Prefab("Path marker");
            mg.pathEndTransform = Prefab("Path end");
        });
        return Build<mazeInfoScript>("Maze");
    }

    // The in-grid neighbours of a cell: the 4 sides, or with the diagonals 8.
    static System.Collections.Generic.List<int> Neighbours(int cell, int count)
    {
        System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int>();
        for (int i = 0; i < count; i++)
        {
            int x = MazeGenerator.GetX(cell) + MazeGenerator.xSteps[i], z = MazeGenerator.GetZ(cell) + MazeGenerator.zSteps[i];
            result.Add(MazeGenerator.InBounds(x, z) ? MazeGenerator.Index(x, z) : -1);
        }
        return result;
    }

    // The cells met following the coded directions from the start's route, up to the exit.
    static System.Collections.Generic.List<int> WalkToExit(int start, int route)
    {
        System.Collections.Generic.List<int> walk = new System.Collections.Generic.List<int> { Neighbours(start, 4)[route] };
        while (MazeGenerator.pathMap[walk[walk.Count - 1]] != 'e' && walk.Count <= MazeGenerator.gridSize)
        {
            int cell = walk[walk.Count - 1];
            Assert.True(MazeGenerator.gridPath[cell]);
            walk.Add(Neighbours(cell, 4)[MazeGenerator.pathDirection[cell]]);
        }
        return walk;
    }

    static int Count(Transform parent, string name)
    {
        return System.Array.FindAll(parent.GetComponentsInChildren(typeof(Transform)), t => t.name == name).Length;
    }

    // The game at the maze menu with the user maze chosen and its editor started.
    static sceneControllerScript StartEditor()
    {
        sceneControllerScript sc = StartGame();
        EditButtons(sc, "bpnse");
        sc.MazeSelect(MazeGenerator.userMazeIndex);
        menuControllerScript.mc.SendMessage("StartMazeEditor", 0);
        EngineHost.Run(1);
        return sc;
    }

    // Whether a cell button for this type comes up usable on the chosen cell.
    static bool CanBuild(char type, int cell)
    {
        sceneControllerScript.indexG = cell;
        return Build<customButtonScript>("Cell button", b => b.buildTypeChar = type.ToString()).canBuild;
    }

    // The editor's cell buttons as the scene holds them: a button per cell type under
    // editButtonObject, and under editButtonRelays a relay taking the pointer for each, along the
    // top right of the screen.
    static void EditButtons(sceneControllerScript sc, string types)
    {
        sc.editButtons = new buttonScript[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            GameObject go = new GameObject("Edit " + types[i]) { active = false };
            go.transform.parent = sc.editButtonObject.transform;
            go.transform.localScale = Vector3.zero;
            ((customButtonScript)go.AddComponent(typeof(customButtonScript))).buildTypeChar = types[i].ToString();
            buttonScript button = sc.editButtons[i] = (buttonScript)go.AddComponent(typeof(buttonScript));
            button.number = i;
            button.buttonType = "customButtonScript";
            button.buttonGraphics = (GUITexture)go.AddComponent(typeof(GUITexture));
            button.highlight = (GUITexture)Child(go.transform, "Highlight", Vector3.zero).gameObject.AddComponent(typeof(GUITexture));
            button.highlight.transform.localScale = Vector3.zero;
            GameObject relay = new GameObject("Edit relay " + types[i]) { active = false };
            relay.transform.parent = sc.editButtonRelays.transform;
            relay.transform.position = new Vector3(0.5f + 0.1f * i, 0.9f, 10);
            relay.transform.localScale = new Vector3(0.05f, 0.05f, 1);
            relay.AddComponent(typeof(GUITexture));
            ((buttonRelayScript)relay.AddComponent(typeof(buttonRelayScript))).theButton = button;
        }
    }

    // A click on a cell of the ground, as the game camera shows it; the cell's buttons come up.
    static void ClickCell(int cell)
    {
        MouseOver(CellPosition(cell));
        Click();
        EngineHost.Run(1);
    }

    static void ClickEditButton(int i)
    {
        ClickAt((0.5f + 0.1f * i) * Screen.width, 0.9f * Screen.height);
        EngineHost.Frame();
    }

    static GUIText Progress(int maze)
    {
        foreach (highScoreScript label in Object.FindObjectsOfType(typeof(highScoreScript)))
            if (label.mazeNumber == maze) return (GUIText)label.GetComponent(typeof(GUIText));
        return null;
    }

    // The preview of maze i built from its prefab (they share the level materials).
    static mazeGraphicsScript Preview(sceneControllerScript sc, int i)
    {
        Material m = ((mazeGraphicsScript)sc.mazeGraphics[i].GetComponent(typeof(mazeGraphicsScript))).levelMaterials[0];
        foreach (mazeGraphicsScript g in Object.FindObjectsOfType(typeof(mazeGraphicsScript)))
            if (g.levelMaterials[0] == m) return g;
        return null;
    }

    static void AssertRgb(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
    }
}
