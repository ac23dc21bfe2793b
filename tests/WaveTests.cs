// W1-W7: waves, enemies walking the maze, credit, lives, finishing a maze.
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class WaveTests : GameTest
{
    readonly ITestOutputHelper output;
    public WaveTests(ITestOutputHelper o) { output = o; }

    public override void Dispose()
    {
        highScoreScript.mazeComplete = new bool[6];
        base.Dispose();
    }

    static Pathwalk[] Enemies(string name)
    {
        return Object.FindObjectsOfType(typeof(Pathwalk)).Cast<Pathwalk>().Where(p => p.name.StartsWith(name)).ToArray();
    }

    [Fact]
    public void StartSpawnsTheFirstWaveAtTheStartAndTheCountdownTheNextInOrder()
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript maze = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        maze.waveList[0] = Wave(EnemyPrefab("Slow", moveSpeed: 1));
        maze.waveList[1] = Wave(EnemyPrefab("Second", number: 2));
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        // The info box: HP 21.375 (the curve's total at wave 0.5) at speed 1 rounds to 20; the
        // kill share 0.9 * 13 of wave 1's credit over 3 enemies rounds to 4.
        EngineHost.Run(0.5f);
        Assert.Equal("Slow", typewriterText.tt.fieldIn[0].text);
        Assert.Equal("HP: 20", typewriterText.tt.fieldIn[1].text);
        Assert.Equal("Value: $4", typewriterText.tt.fieldIn[2].text);
        Trackanim(0.5f * 1);

        menuControllerScript.mc.SendMessage("StartWave", 0);
        Vector3 start = sceneControllerScript.mazeInfo.startMarkerTransform.position;
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 1, 5));
        Assert.True((Enemies("Slow")[0].transform.position - start).magnitude < 0.5f);
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 3, 10));
        Assert.Empty(Enemies("Second"));
        // Wave 2 waits for its countdown (the maze's 5 s), then comes without a press.
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.waveNum == 2 && sceneControllerScript.startWave, 40));
        Assert.Equal("2/2", sc.waveInd.text);
        Assert.Equal("5", Countdown.cd.staticText.text);
        EngineHost.Run(1.5f);
        Assert.Equal("4", Countdown.cd.staticText.text);
        Trackanim(0.5f * 5);
        Assert.Empty(Enemies("Second"));
        Assert.True(EngineHost.RunUntil(() => Enemies("Second").Length == 2, 10));
        foreach (var e in EngineHost.exceptions) output.WriteLine(e.ToString());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void UnlimitedWavesComeShuffledFromTheGenericListAndTheTrialStopsThem()
    {
        sceneControllerScript sc = StartGame();
        sc.genericMaze.waveList = new[] { Wave(EnemyPrefab("A", 1, 1)), Wave(EnemyPrefab("B", 1, 1)), Wave(EnemyPrefab("C", 1, 1)) };
        // A completed maze offers the mode dialog.
        highScoreScript.mazeComplete[MazeGenerator.normalMazeIndex] = true;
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
            menuControllerScript.mc.SendMessage("StartWave", 0);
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
        sceneControllerScript sc = StartGame();
        GameObject heavy = EnemyPrefab("Heavy");
        ((Pathwalk)heavy.GetComponent(typeof(Pathwalk))).leakValue = 7;
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0] = Wave(heavy);
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
        Assert.True(EngineHost.RunUntil(() => Enemies("Heavy").Length == 1, 5));
        Pathwalk first = Enemies("Heavy")[0];
        System.Collections.Generic.List<int> cells = new System.Collections.Generic.List<int>();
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
        Assert.True(EngineHost.RunUntil(() => !sceneControllerScript.playing, 20));
        Assert.Equal(0, sceneControllerScript.lives);
        Assert.Equal("0", sc.livesIndicator.text);
        Assert.True(EngineHost.RunUntil(() => menuControllerScript.mc.gameOverObject.active, 20));
        foreach (var e in EngineHost.exceptions) output.WriteLine(e.ToString());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheFirstWaveSetsTheCreditKillsPayWithALabelAndLaterWavesAddALump()
    {
        sceneControllerScript sc = StartGame();
        sceneControllerScript.credit = 40;
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[1] = Wave(EnemyPrefab("Slow", 1));
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        // Whatever an earlier game left, wave 1 starts with the maze's initial credit.
        Assert.True(EngineHost.RunUntil(() => currencyScript.cs.currencyText.text == "$15", 5));
        menuControllerScript.mc.SendMessage("StartWave", 0);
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

    // A wave of slow circles on the normal maze, the first of them walking.
    static Pathwalk FirstEnemyWalking(int number = 3)
    {
        sceneControllerScript sc = StartGame();
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0] = Wave(EnemyPrefab("Slow", 1, number));
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 1, 5));
        EngineHost.Run(0.5f);
        return Enemies("Slow")[0];
    }

    [Fact]
    public void AFreezeSlowsAndTintsAnEnemyUntilItThaws()
    {
        Pathwalk p = FirstEnemyWalking();
        p.freezeColor = Color.red;
        Color light = p.childLight.color;
        // As an ice missile freezes: down to 0.2 of the speed over 1 s, back over 2 s.
        p.StartCoroutine_Auto(p.Freeze(0.2f, 1, 2, 0, p.freezeInfo.freezeT));
        EngineHost.Run(1);
        Assert.Equal(0.2f, p.freezeRelSpeed, 2);
        Assert.True(p.currentSpeed <= 0.2f * p.moveSpeed);
        Assert.Equal(p.currentFreezeMaterial.color.g, p.currentMaterial.color.g, 2);
        Assert.Equal(0, p.childLight.color.g, 2);
        EngineHost.Run(1);
        Assert.InRange(p.freezeRelSpeed, 0.3f, 0.9f);
        EngineHost.Run(1.2f);
        Assert.False(p.freezeInfo.frozen);
        Assert.Equal(1, p.freezeRelSpeed);
        Assert.Equal(1, p.currentMaterial.color.g);
        Assert.Equal(light.g, p.childLight.color.g);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void PoisonTicksUntilItsTimeRunsOutAndARepeatRefreshesIt()
    {
        Pathwalk p = FirstEnemyWalking();
        ParticleEmitter cloud = (ParticleEmitter)p.GetComponentInChildren(typeof(ParticleEmitter));
        Material mat = new Material(Shader.Find("Particles/Additive"));
        // As the poison cloud does: 1 HP every 0.5 s for 2 s, 4 ticks from 20 HP.
        p.StartCoroutine(p.Poison(2, 0.5f, 1, mat, 0));
        Assert.Equal("19", p.healthbar.textInd.text);
        Assert.True(cloud.emit);
        EngineHost.Run(2.2f);
        Assert.Equal("16", p.healthbar.textInd.text);
        Assert.False(p.poisonInfo.poisoned);
        Assert.False(cloud.emit);
        // Poisoned again, and after two ticks once more with 2 HP a tick: the running poison
        // takes the new damage and starts its 2 s again, 3 more ticks.
        p.StartCoroutine(p.Poison(2, 0.5f, 1, mat, 0));
        EngineHost.Run(0.7f);
        Assert.Equal("14", p.healthbar.textInd.text);
        p.StartCoroutine(p.Poison(2, 0.5f, 2, mat, 0));
        EngineHost.Run(1.6f);
        Assert.True(p.poisonInfo.poisoned);
        EngineHost.Run(0.4f);
        Assert.Equal("8", p.healthbar.textInd.text);
        Assert.False(p.poisonInfo.poisoned);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void AHitFlashesTheEnemyAndItsBarShowsTheHealthLeftInTheChosenMode()
    {
        Pathwalk p = FirstEnemyWalking();
        Healthbar bar = p.healthbar;
        // 20 HP: a bar of 7.5 * log10(20), rounded to 10 pixels, hidden until a mode shows it.
        Assert.Equal(10, bar.healthBar.pixelInset.width);
        Assert.False(bar.healthBar.enabled);
        p.ApplyDamage(5, 0, p.transform.position, 0, 0);
        EngineHost.Run(0.05f);
        Assert.True(p.flashing);
        Assert.True(p.currentMaterial.GetFloat("_Shininess") < 0.1f);
        Assert.True(EngineHost.RunUntil(() => !p.flashing, 1));
        Assert.Equal(0.5f, p.currentMaterial.GetFloat("_Shininess"));
        // 15 of 20 left: 7.5 pixels rounded to even, a quarter of the way to red.
        Assert.Equal(8, bar.healthBar.pixelInset.width);
        Assert.Equal(0.25f, bar.healthBar.color.r, 3);
        Assert.Equal("15", bar.textInd.text);
        // The bar rides over the enemy; the modes show nothing, the bar, the bar and number.
        Vector3 over = sceneControllerScript.mainCamera.WorldToViewportPoint(p.transform.position);
        Assert.Equal(over.x, bar.transform.position.x, 2);
        menuControllerScript.mc.SendMessage("ToggleHealth", 0);
        Assert.True(bar.healthBar.enabled && bar.bkgBar.enabled && !bar.textInd.enabled);
        menuControllerScript.mc.SendMessage("ToggleHealth", 0);
        Assert.True(bar.healthBar.enabled && bar.textInd.enabled && bar.textOutline.All(t => t.enabled));
        menuControllerScript.mc.SendMessage("ToggleHealth", 0);
        Assert.False(bar.healthBar.enabled || bar.bkgBar.enabled || bar.textInd.enabled);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheMarkerFollowsTheLeadEnemy()
    {
        Pathwalk first = FirstEnemyWalking();
        lastEnemy marker = Build<lastEnemy>("Lead marker", null, typeof(MeshRenderer));
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 3, 5));
        EngineHost.Frame();
        Assert.True(marker.renderer.enabled);
        Assert.Equal(first.transform.position, marker.transform.position);
        first.ApplyDamage(100, 0, first.transform.position, 0, 0);
        EngineHost.Run(0.1f);
        Pathwalk[] left = Enemies("Slow").Where(p => p.objectAlive).OrderBy(p => MazeGenerator.pathNodeOrder[p.gridIndex] * 1000 + MazeGenerator.pathGridOrder[p.gridIndex]).ToArray();
        output.WriteLine(string.Join(" ", left.Select(p => MazeGenerator.pathNodeOrder[p.gridIndex] + "/" + MazeGenerator.pathGridOrder[p.gridIndex])));
        Assert.Equal(left[0].transform.position, marker.transform.position);
        // Two in one cell: the healthier one leads.
        left[1].gridIndex = left[0].gridIndex;
        left[0].ApplyDamage(5, 0, left[0].transform.position, 0, 0);
        enemyListScript.UpdateTargets();
        Assert.Same(left[1], enemyListScript.lastEnemy);
        foreach (Pathwalk p in left) p.ApplyDamage(100, 0, p.transform.position, 0, 0);
        EngineHost.Run(0.1f);
        Assert.False(marker.renderer.enabled);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheLastWaveCompletesTheMazeAfterABossAlarmAndSlowMotion()
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript maze = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        maze.waveList[1].bossWave = true;
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        Assert.Equal(1, PlayerPrefs.GetInt(maze.mazeName));
        menuControllerScript.mc.SendMessage("StartWave", 0);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.waveNum == 2, 30));
        Assert.Equal(2, PlayerPrefs.GetInt(maze.mazeName));
        // The boss wave's alarm lights up while it waits, and fades out once it starts.
        alarmScript alarm = (alarmScript)sc.alarmObject.GetComponent(typeof(alarmScript));
        EngineHost.Run(1.5f);
        Assert.True(sc.alarmObject.active);
        Assert.Equal(alarm.lightIntensity, alarm.lightList[1].intensity);
        menuControllerScript.mc.SendMessage("StartWave", 0);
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
        sceneControllerScript sc = StartGame();
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0].bossWave = true;
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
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
        StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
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
        Assert.Equal(list.OrderBy(w => w.GetHashCode()), seven.Take(3).OrderBy(w => w.GetHashCode()));
        Assert.Equal(list.OrderBy(w => w.GetHashCode()), seven.Skip(3).Take(3).OrderBy(w => w.GetHashCode()));
        Assert.Contains(seven[6], list);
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
    public void HitPointsGrowForSlowAndSpacedEnemies()
    {
        // Fast: e^(1 - v); slow: 1 / v; spaced: 0.5 ln d + 1; close: sqrt d; none below epsilon.
        Assert.Equal(10 * Mathf.Exp(-1) * (0.5f * Mathf.Log(4) + 1), Pathwalk.AdjustedHP(10, 4, 2, 1), 4);
        Assert.Equal(10 * 2 * 0.5f, Pathwalk.AdjustedHP(10, 0.25f, 0.5f, 1), 4);
        Assert.Equal(10 * 3, Pathwalk.AdjustedHP(10, 0, 0, 3), 4);
    }

    [Fact]
    public void CreditAndHitPointsFollowTheMazesCurveAndTheDifficultyMode()
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript maze = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        maze.waveList[0] = Wave(EnemyPrefab("Slow", 1));
        menuControllerScript.mc.SendMessage("ChangeDifficulty", 0);
        LoadMaze(MazeGenerator.normalMazeIndex);
        // Casual mode: 21.375 * 0.666 at speed 1 rounds to 14 (20 in the original mode).
        Assert.True(EngineHost.RunUntil(() => typewriterText.tt.fieldIn[1].text == "HP: 14", 10));
        // Total(n) = slope n + initial + nonlinear n (n - 1) / 2, and a wave's share its step.
        sceneControllerScript.mazeInfo.waveSlope = 10;
        sceneControllerScript.mazeInfo.waveNonlinear = 2;
        Assert.Equal(136, sc.TotalCreditReceived(3, 100));
        Assert.Equal(14, sc.CreditDerivative(3, 100));
        // Amounts round in steps that grow with them, and never below 1.
        Assert.Equal(new[] { 0, 1, 4, 25, 330, 3350, 33300, 333500 },
            new[] { -5, 0.3f, 3.5f, 27, 333, 3333, 33333, 333333 }.Select(RenteRa.GameRounding));
    }

    [Fact]
    public void AnExplosionHurtsLessWithTheSquareOfTheDistanceButAtLeast1()
    {
        Pathwalk p = FirstEnemyWalking();
        p.Explosion(8, 0, p.transform.position + 0.5f * Vector3.right, 1, 0);
        Assert.Equal("14", p.healthbar.textInd.text);
        p.Explosion(8, 0, p.transform.position + 0.99f * Vector3.right, 1, 0);
        Assert.Equal("13", p.healthbar.textInd.text);
        p.Explosion(8, 0, p.transform.position + 1.5f * Vector3.right, 1, 0);
        Assert.Equal("13", p.healthbar.textInd.text);
    }

    static readonly string[] kinds =
    {
        "circleBastoidBehavior", "elementalCircleBehavior", "blobBastoidBehavior", "echoBastoidBehavior", "sparkBastoidBehavior",
        "stingerBastoidBehavior", "mechBastoidBehavior", "elementalBastoidBehavior", "ufoBastoidBehavior", "elementalUFOBehavior",
    };

    // What an enemy shows of its damage: its light's reach and the emission of its graphics' emitters.
    static float DamageShown(Pathwalk p)
    {
        float shown = p.childLight.range;
        foreach (ParticleEmitter e in Object.FindObjectsOfType(typeof(ParticleEmitter)))
            for (Transform t = e.transform; t; t = t.parent)
                if (t == p.graphicsTransform) shown += e.maxEmission;
        return shown;
    }

    [Fact]
    public void EachKindShowsItsDamageAndDiesItsOwnWay()
    {
        sceneControllerScript sc = StartGame();
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0] =
            Wave(kinds.Select(k => EnemyPrefab(k, moveSpeed: 1, number: 1, behavior: k)).ToArray());
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
        System.Collections.Generic.List<GameObject> remains = new System.Collections.Generic.List<GameObject>();
        foreach (string kind in kinds)
        {
            Assert.True(EngineHost.RunUntil(() => Enemies(kind).Length == 1, 5));
            Pathwalk p = Enemies(kind)[0];
            EngineHost.Run(0.2f);
            float healthy = DamageShown(p);
            p.ApplyDamage(15, 0, p.transform.position, 0, 0);
            EngineHost.Run(0.1f);
            Assert.True(DamageShown(p) > healthy, kind);
            // The kill starts the kind's death, which keeps its graphics until it is over.
            p.ApplyDamage(15, 0, p.transform.position, 0, 0);
            Assert.False(p.objectAlive);
            Assert.True((bool)UnityScript.Lang.UnityRuntimeServices.GetProperty(p.bastoidBehavior, "running"), kind);
            remains.Add(p.gameObject);
            remains.Add(p.instGraphicsObj);
        }
        // Each kill paid its share, 0.9 * 13 / 10 rounded to 1.
        Assert.Equal(15 + 10, sceneControllerScript.credit);
        Assert.True(EngineHost.RunUntil(() => remains.All(r => !r), 10));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void BlobAndMechSplitIntoChildrenThatShareTheirHitPointsAndCredit()
    {
        sceneControllerScript sc = StartGame();
        GameObject blob = EnemyPrefab("Blob", 1, 1, "blobBastoidBehavior", EnemyPrefab("Droplet", 1, 1, "blobBastoidBehavior"));
        GameObject mech = EnemyPrefab("Mech", 1, 1, "mechBastoidBehavior", EnemyPrefab("Core", 1, 1));
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0] = Wave(blob, mech);
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        menuControllerScript.mc.SendMessage("StartWave", 0);
        Assert.True(EngineHost.RunUntil(() => Enemies("Mech").Length == 1, 10));
        EngineHost.Frame();
        Pathwalk b = Enemies("Blob")[0], m = Enemies("Mech")[0];
        // Each splitting kind keeps half of the wave's base: HP 21.375 / 2 rounds to 11, credit
        // 0.9 * 13 / 2 groups / 2 to 3; its children start from that half.
        Assert.Equal("11", b.healthbar.textInd.text);
        Assert.Equal("11", m.healthbar.textInd.text);
        b.StartCoroutine(b.Freeze(0.2f, 1, 1, 0, b.freezeInfo.freezeT));
        EngineHost.Frame();
        Assert.Equal(3, Paid(() => b.ApplyDamage(100, 0, b.transform.position, 0, 0)));
        Vector3 death = b.transform.position - 2 * Pathwalk.colliderOffset;
        EngineHost.Frame();
        Pathwalk[] droplets = Enemies("Droplet");
        Assert.Equal(2, droplets.Length);
        foreach (Pathwalk d in droplets)
        {
            Assert.Equal("11", d.healthbar.textInd.text);
            Assert.True(d.freezeInfo.frozen);
            Assert.True((d.transform.position - death).magnitude < 0.1f);
        }
        // The blob's droplets split its half of the credit: 1.46 each rounds to 1.
        Assert.Equal(2, Paid(() => { foreach (Pathwalk d in droplets) d.ApplyDamage(100, 0, d.transform.position, 0, 0); }));
        // A poison that kills the mech passes on to its core, which its first tick kills at birth:
        // each pays its 3 once.
        int credit = sceneControllerScript.credit;
        m.StartCoroutine(m.Poison(2, 0.5f, 20, new Material(Shader.Find("Particles/Additive")), 0));
        Assert.False(Assert.Single(Enemies("Core")).objectAlive);
        EngineHost.Run(0.5f);
        Assert.Equal(credit + 6, sceneControllerScript.credit);
        Assert.Empty(EngineHost.exceptions);
    }

    static int Paid(System.Action kill)
    {
        int before = sceneControllerScript.credit;
        kill();
        return sceneControllerScript.credit - before;
    }

    // The info box's model walks at the wave's pace.
    static void Trackanim(float speed)
    {
        trackAnimation model = (trackAnimation)Assert.Single(Object.FindObjectsOfType(typeof(trackAnimation)));
        Assert.Equal(speed, model.animation["walk"].speed);
    }
}
