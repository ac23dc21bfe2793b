// Starting waves (ordered and unlimited), enemies walking to the exit and leaking,
// credit, finishing a maze and boss waves, spawn and leak glows; the wave rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Helpers of the wave and enemy tests: the normal maze with its waves, the START button.
public abstract class WaveTest : GameTest
{
    // The game at the normal maze, its ordered waves changed by `waves`, waiting for wave 1's start.
    protected static sceneControllerScript NormalMaze(System.Action<mazeInfoScript> waves = null)
    {
        sceneControllerScript sc = StartGame();
        waves?.Invoke((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript)));
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        return sc;
    }

    protected static void PressStart() { menuControllerScript.mc.SendMessage("StartWave", 0); }

    protected static Pathwalk[] Enemies(string name)
    {
        return Object.FindObjectsOfType(typeof(Pathwalk)).Cast<Pathwalk>().Where(p => p.name.StartsWith(name)).ToArray();
    }

    // A wave of three slow circles (20 HP each) on the normal maze, the first of them walking.
    protected static Pathwalk FirstEnemyWalking()
    {
        NormalMaze(maze => maze.waveList[0] = Wave(EnemyPrefab("Slow", 1)));
        PressStart();
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 1, 5));
        EngineHost.Run(0.5f);
        return Enemies("Slow")[0];
    }
}

public class WaveTests : WaveTest
{
    [Fact]
    public void StartSpawnsTheFirstWaveAtTheStartAndTheCountdownTheNextInOrder()
    {
        sceneControllerScript sc = NormalMaze(maze =>
        {
            maze.waveList[0] = Wave(EnemyPrefab("Slow", 1));
            maze.waveList[1] = Wave(EnemyPrefab("Second", number: 2));
        });
        // The info box: HP 21.375 (the curve's total at wave 0.5) at speed 1 rounds to 20; the
        // kill share 0.9 * 13 of wave 1's credit over 3 enemies rounds to 4.
        EngineHost.Run(0.5f);
        Assert.Equal("Slow", typewriterText.tt.fieldIn[0].text);
        Assert.Equal("HP: 20", typewriterText.tt.fieldIn[1].text);
        Assert.Equal("Value: $4", typewriterText.tt.fieldIn[2].text);
        ModelPace(0.5f * 1);

        PressStart();
        Vector3 start = sceneControllerScript.mazeInfo.startMarkerTransform.position;
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 1, 5));
        Assert.True((Enemies("Slow")[0].transform.position - start).magnitude < 0.5f);
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 3, 10));
        // Wave 2 waits for its countdown (the maze's 5 s), then comes without a press.
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.waveNum == 2 && sceneControllerScript.startWave, 40));
        Assert.Equal("2/2", sc.waveInd.text);
        Assert.Equal("5", Countdown.cd.staticText.text);
        EngineHost.Run(1.5f);
        Assert.Equal("4", Countdown.cd.staticText.text);
        ModelPace(0.5f * 5);
        Assert.Empty(Enemies("Second"));
        Assert.True(EngineHost.RunUntil(() => Enemies("Second").Length == 2, 10));
        Assert.Empty(EngineHost.exceptions);
    }

    // The info box's model walks at the wave's pace (trackAnimation).
    static void ModelPace(float speed)
    {
        trackAnimation model = (trackAnimation)Assert.Single(Object.FindObjectsOfType(typeof(trackAnimation)));
        Assert.Equal(speed, model.animation["walk"].speed);
    }

    [Fact]
    public void UnlimitedWavesComeShuffledFromTheGenericListAndTheTrialStopsThem()
    {
        // A maze completed (both waves) in an earlier game offers the mode dialog.
        PlayerPrefs.SetInt(MazeGenerator.GetMazeName(MazeGenerator.normalMazeIndex), 3);
        sceneControllerScript sc = StartGame();
        sc.genericMaze.waveList = new[] { Wave(EnemyPrefab("A", 1, 1)), Wave(EnemyPrefab("B", 1, 1)), Wave(EnemyPrefab("C", 1, 1)) };
        LoadMaze(MazeGenerator.normalMazeIndex);
        menuControllerScript.mc.SendMessage("LoadUnlimitedWaves", 0);
        string[] seen = new string[2];
        int[] hp = new int[2];
        for (int wave = 1; wave <= 2; wave++)
        {
            Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 40));
            // Wave numbers count up without an end; the best is kept as it is reached.
            Assert.Equal(wave.ToString(), sc.waveInd.text);
            Assert.Equal(wave, PlayerPrefs.GetInt(sceneControllerScript.mazeInfo.mazeName + "Unlimited"));
            EngineHost.Run(0.5f);
            hp[wave - 1] = int.Parse(typewriterText.tt.fieldIn[1].text.Substring(4));
            PressStart();
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(Pathwalk)).Length == wave, 10));
            seen[wave - 1] = Object.FindObjectsOfType(typeof(Pathwalk)).Cast<Pathwalk>().Select(p => p.name.Substring(0, 1)).Except(seen).Single();
        }
        // The trial plays the first demoWaveNum - 1 generic waves, shuffled, and ends at the next.
        Assert.Equal(new[] { "A", "B" }, seen.OrderBy(n => n));
        Assert.True(hp[1] > hp[0]);
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.playing, 40));
        Assert.Equal(sc.demoWaveNum, sceneControllerScript.waveNum);
        Assert.Equal(2, PlayerPrefs.GetInt(sceneControllerScript.mazeInfo.mazeName + "Unlimited"));
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.demoCompleteObject.active, 5));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void EnemiesWalkThePathToTheExitAndLeaksCostLivesUntilTheGameIsOver()
    {
        sceneControllerScript sc = NormalMaze(maze =>
        {
            GameObject heavy = EnemyPrefab("Heavy");
            ((Pathwalk)heavy.GetComponent(typeof(Pathwalk))).leakValue = 7;
            maze.waveList[0] = Wave(heavy);
        });
        PressStart();
        Assert.True(EngineHost.RunUntil(() => Enemies("Heavy").Length == 1, 5));
        Pathwalk first = Enemies("Heavy")[0];
        List<int> cells = new List<int>();
        while (first.objectAlive)
        {
            // Every enemy keeps to the path cells; the first one passes them in the coded order.
            foreach (Pathwalk p in Enemies("Heavy").Where(p => p.objectAlive))
                Assert.True(MazeGenerator.gridPath[MazeGenerator.mg.IndexWorldPosition(p.transform.position)]);
            int cell = MazeGenerator.mg.IndexWorldPosition(first.transform.position);
            if (cells.Count == 0 || cells[cells.Count - 1] != cell) cells.Add(cell);
            EngineHost.Frame();
        }
        // From the start cell, one neighbour at a time, never back, to the exit: then 7 lives are gone.
        Assert.Equal(sceneControllerScript.mazeInfo.startIndex, cells[0]);
        Assert.Equal('e', MazeGenerator.pathMap[cells[cells.Count - 1]]);
        Assert.Equal(cells.Count, cells.Distinct().Count());
        for (int i = 1; i < cells.Count; i++)
            Assert.Equal(1, Mathf.Abs(MazeGenerator.GetX(cells[i]) - MazeGenerator.GetX(cells[i - 1])) + Mathf.Abs(MazeGenerator.GetZ(cells[i]) - MazeGenerator.GetZ(cells[i - 1])));
        Assert.Equal(13, sceneControllerScript.lives);
        // The third leak would take 21 of 20 lives: none are left, and the game is over.
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.playing, 20));
        Assert.Equal(0, sceneControllerScript.lives);
        Assert.Equal("0", sc.livesIndicator.text);
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.gameOverObject.active, 20));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheFirstWaveSetsTheCreditKillsPayWithALabelAndLaterWavesAddALump()
    {
        NormalMaze(maze =>
        {
            maze.waveList[1] = Wave(EnemyPrefab("Slow", 1));
            sceneControllerScript.credit = 40;
        });
        // Whatever an earlier game left, wave 1 starts with the maze's initial credit.
        Assert.True(EngineHost.RunUntil(() => currencyScript.cs.currencyText.text == "$15", 5));
        PressStart();
        Assert.True(EngineHost.RunUntil(() => Enemies("Circle").Length == 1, 5));
        EngineHost.Run(0.5f);
        Pathwalk p = Enemies("Circle")[0];
        Vector3 at = p.transform.position;
        // A kill pays its share of wave 1: 0.9 * 13 / 3 rounds to 4, shown as a label rising
        // from the spot and counted up on the display.
        p.ApplyDamage(100, 0, at, 0, 0);
        creditIndScript label = (creditIndScript)Assert.Single(Object.FindObjectsOfType(typeof(creditIndScript)));
        EngineHost.Frame();
        Assert.Equal("+4", label.thisText.text);
        Vector3 start = sceneControllerScript.mainCamera.WorldToViewportPoint(at + 0.5f * Vector3.up);
        Assert.Equal(start.x, label.transform.position.x, 3);
        Assert.True(label.transform.position.y > start.y);
        Assert.True(EngineHost.RunUntil(() => !label, 2));
        Assert.Equal("$19", currencyScript.cs.currencyText.text);
        // Wave 2 adds the lump share, 0.1 * 14, rounded to 1. Its HP follows the credit earned
        // (19 of the curve's 28): 34.875 * 19 / 28 at speed 1 is 23.7, rounded to 25.
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.waveNum == 2, 30));
        Assert.True(EngineHost.RunUntil(() => currencyScript.cs.currencyText.text == "$20", 5));
        Assert.Equal("HP: 25", typewriterText.tt.fieldIn[1].text);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheLastWaveCompletesTheMazeAfterABossAlarmAndSlowMotion()
    {
        mazeInfoScript maze = null;
        sceneControllerScript sc = NormalMaze(m => (maze = m).waveList[1].bossWave = true);
        Assert.Equal(1, PlayerPrefs.GetInt(maze.mazeName));
        PressStart();
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.waveNum == 2, 30));
        Assert.Equal(2, PlayerPrefs.GetInt(maze.mazeName));
        // The boss wave's alarm lights up while it waits, and fades out once it starts.
        alarmScript alarm = (alarmScript)sc.alarmObject.GetComponent(typeof(alarmScript));
        EngineHost.Run(1.5f);
        Assert.True(sc.alarmObject.active);
        Assert.Equal(alarm.lightIntensity, alarm.lightList[1].intensity);
        PressStart();
        Assert.True(EngineHost.RunUntil(() => !sc.alarmObject.active, 3));
        Assert.Equal(0, alarm.lightList[1].intensity);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(EngineHost.RunUntil(() => Enemies("Circle").Any(p => p.objectAlive), 5));
            Pathwalk p = Enemies("Circle").First(q => q.objectAlive);
            p.ApplyDamage(100, 0, p.transform.position, 0, 0);
        }
        // The last kill slows time to half, which then eases back to full over the boss's delay.
        EngineHost.Frame();
        Assert.Equal(sc.slowTimeScale, Time.timeScale, 2);
        EngineHost.Run(1.5f);
        Assert.InRange(Time.timeScale, 0.55f, 0.9f);
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.playing, 3));
        Assert.Equal(1, Time.timeScale);
        // Completed: the high wave is the count of waves + 1, and the trial shows its screen.
        Assert.Equal(3, PlayerPrefs.GetInt(maze.mazeName));
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.demoCompleteObject.active, 5));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ABossWaveEndingInALeakHasNoSlowMotion()
    {
        NormalMaze(maze => maze.waveList[0].bossWave = true);
        PressStart();
        Assert.True(EngineHost.RunUntil(() => Enemies("Circle").Length == 3, 10));
        Pathwalk[] boss = Enemies("Circle");
        boss[0].ApplyDamage(100, 0, boss[0].transform.position, 0, 0);
        float least = 1;
        Assert.True(EngineHost.RunUntil(() => { least = Mathf.Min(least, Time.timeScale); return sceneControllerScript.waveNum == 2; }, 30));
        Assert.Equal(1, least);
        Assert.Equal(18, sceneControllerScript.lives);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void GlowsShowEnemiesComingInAndLeakingOut()
    {
        NormalMaze();
        PressStart();
        spawnEffectScript glow = null;
        Assert.True(EngineHost.RunUntil(() => (glow = Glow("Spawn")) != null, 5));
        Assert.Empty(Enemies("Circle"));
        // The spawn glow slides in and grows to the enemy's size (a sphere of radius 0.3) and full
        // strength as the enemy appears in it, then goes along with it, fading.
        Assert.True(EngineHost.RunUntil(() => Enemies("Circle").Length == 1, 2));
        Pathwalk first = Enemies("Circle")[0];
        Assert.Equal(0.6f, glow.transform.localScale.x, 3);
        Assert.Equal(glow.maxOpacity, glow.renderer.sharedMaterial.color.a, 2);
        EngineHost.Run(0.1f);
        Assert.Equal(first.transform.position, glow.transform.position);
        Assert.True(glow.renderer.sharedMaterial.color.a < glow.maxOpacity);
        Assert.True(EngineHost.RunUntil(() => !glow, 1));
        // At the exit a leak glow gathers on the enemy, at full strength when it leaves; then it
        // flies on, shrinking, and goes.
        spawnEffectScript leak = null;
        Assert.True(EngineHost.RunUntil(() => (leak = Glow("Leak")) != null, 30));
        Assert.True(first.objectAlive);
        float alpha = 0;
        Assert.True(EngineHost.RunUntil(() => { if (first.objectAlive) alpha = leak.renderer.sharedMaterial.color.a; return !first.objectAlive; }, 2));
        Assert.Equal(leak.maxOpacity, alpha, 2);
        Assert.Equal(19, sceneControllerScript.lives);
        Vector3 left = leak.transform.position;
        EngineHost.Run(0.1f);
        Assert.True(leak.transform.localScale.x < 0.6f);
        Assert.True(Vector3.Dot(leak.transform.position - left, first.GetDir()) > 0);
        Assert.True(EngineHost.RunUntil(() => !leak, 1));
        Assert.Empty(EngineHost.exceptions);
    }

    static spawnEffectScript Glow(string name)
    {
        return Object.FindObjectsOfType(typeof(spawnEffectScript)).Cast<spawnEffectScript>().FirstOrDefault(g => g.name.StartsWith(name));
    }

    [Fact]
    public void ShuffledWavesComeInWholeCyclesWithTheRemainderPopped()
    {
        waveScript[] list = { Wave(EnemyPrefab("A")), Wave(EnemyPrefab("B")), Wave(EnemyPrefab("C")) };
        waveScript[] seven = sceneControllerScript.ShuffleWaves(list, 7);
        Assert.Equal(7, seven.Length);
        Assert.All(seven, w => Assert.Contains(w, list));
        Assert.Equal(3, seven.Take(3).Distinct().Count());
        Assert.Equal(3, seven.Skip(3).Take(3).Distinct().Count());
        Assert.Equal(2, sceneControllerScript.ShuffleWaves(list, 2).Distinct().Count());
    }

    [Fact]
    public void GroupsVaryByHalfTheirSizeInUnlimitedModeAndNeverVanish()
    {
        Pathwalk ten = (Pathwalk)EnemyPrefab("Ten", number: 10).GetComponent(typeof(Pathwalk));
        Assert.Equal(10, ten.NumberOfBastoids(false));
        int[] sizes = Enumerable.Range(0, 200).Select(i => ten.NumberOfBastoids(true)).ToArray();
        Assert.Equal(5, sizes.Min());
        Assert.Equal(15, sizes.Max());
        Assert.Equal(1, ((Pathwalk)EnemyPrefab("None", number: 0).GetComponent(typeof(Pathwalk))).NumberOfBastoids(true));
    }

    [Fact]
    public void CreditAndHitPointsFollowTheMazesCurveAndTheDifficultyMode()
    {
        sceneControllerScript sc = NormalMaze(maze =>
        {
            maze.waveList[0] = Wave(EnemyPrefab("Slow", 1));
            menuControllerScript.mc.SendMessage("ChangeDifficulty", 0);
        });
        // Casual mode: 21.375 * 0.666 at speed 1 rounds to 14 (20 in the original mode).
        Assert.True(EngineHost.RunUntil(() => typewriterText.tt.fieldIn[1].text == "HP: 14", 1));
        // Total(n) = slope n + initial + nonlinear n (n - 1) / 2, and a wave's share its step.
        sceneControllerScript.mazeInfo.waveSlope = 10;
        sceneControllerScript.mazeInfo.waveNonlinear = 2;
        Assert.Equal(136, sc.TotalCreditReceived(3, 100));
        Assert.Equal(14, sc.CreditDerivative(3, 100));
        // Amounts round in steps that grow with them, and never below 1.
        Assert.Equal(new[] { 0, 1, 4, 25, 330, 3350, 33300, 333500 },
            new[] { -5, 0.3f, 3.5f, 27, 333, 3333, 33333, 333333 }.Select(RenteRa.GameRounding));
    }
}
