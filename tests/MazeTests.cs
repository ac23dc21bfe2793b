// Z1-Z4: choosing, loading, evaluating and editing mazes, from the game level's menu.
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
    public void LoadMazeCodesThePathFromStartToExitAndWaitsForTheFirstWave()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);

        Assert.True(sceneControllerScript.playing);
        Assert.True(sceneControllerScript.mazeInfo.MazeValid());
        Assert.Equal(1, MazeGenerator.numEndPoints);
        int start = sceneControllerScript.mazeInfo.startIndex;
        Assert.Equal('s', MazeGenerator.pathMap[start]);
        // Following the coded directions from the start leads along path cells to the exit.
        int route = sceneControllerScript.mazeInfo.ChooseRandomRoute();
        int cell = MazeGenerator.Index(MazeGenerator.GetX(start) + MazeGenerator.xSteps[route], MazeGenerator.GetZ(start) + MazeGenerator.zSteps[route]);
        int steps = 0;
        while (MazeGenerator.pathMap[cell] != 'e' && steps++ < MazeGenerator.gridSize)
        {
            Assert.True(MazeGenerator.gridPath[cell]);
            int dir = MazeGenerator.pathDirection[cell];
            cell = MazeGenerator.Index(MazeGenerator.GetX(cell) + MazeGenerator.xSteps[dir], MazeGenerator.GetZ(cell) + MazeGenerator.zSteps[dir]);
        }
        Assert.Equal(MazeGenerator.numPathSquares, steps + 1);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        Assert.Equal("1/2", sc.waveInd.text);
        Assert.Empty(EngineHost.exceptions);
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
