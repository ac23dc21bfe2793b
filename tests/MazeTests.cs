// Z1-Z4: choosing, loading, evaluating and editing mazes, from the game level's menu.
using UnityEngine;
using Xunit;

public class MazeTests : GameTest
{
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
}
