// A tower's first-person view (entering, looking, firing by hand, the HUD, leaving), the fire
// tower's fireballs, and riding the silo's missile.
using UnityEngine;
using Xunit;

public class FirstPersonTests : GameTest
{
    // Cells of the normal maze: (-2, 1) between two runs of the path, and (2, 1) away from it.
    const int TowerCell = 56, EmptyCell = 60;

    static void Tap(string button)
    {
        EngineHost.PressButton(button);
        EngineHost.Frame();
        EngineHost.ReleaseButton(button);
        EngineHost.Frame();
    }

    // Turns the view (with the mouse) until the ray the tower view shoots along passes through the point.
    static void AimAt(Vector3 point)
    {
        for (int i = 0; i < 5; i++)
        {
            Ray ray = sceneControllerScript.CameraRay();
            float yaw = Heading(point - ray.origin) - Heading(ray.direction), pitch = Elevation(point - ray.origin) - Elevation(ray.direction);
            EngineHost.SetAxis("Mouse X", Turn(yaw) / accelLookScript.sensitivity);
            EngineHost.SetAxis("Mouse Y", pitch / accelLookScript.sensitivity);
            EngineHost.Frame();
        }
        EngineHost.SetAxis("Mouse X", 0);
        EngineHost.SetAxis("Mouse Y", 0);
    }

    // Turns the fire tower's view until its aimer (where a fireball would land) is on the point.
    static void Lob(fireTowerScript fire, Vector3 point)
    {
        for (int i = 0; i < 40; i++)
        {
            Vector3 from = fire.fpsTransform.position, want = point - from, aim = fire.aimTransform.position - from;
            float yaw = Heading(want) - Heading(fire.fpsTransform.TransformDirection(Vector3.forward));
            EngineHost.SetAxis("Mouse X", Turn(yaw) / accelLookScript.sensitivity);
            EngineHost.SetAxis("Mouse Y", 10 * (Flat(want) - Flat(aim)) / accelLookScript.sensitivity);
            EngineHost.Frame();
        }
        EngineHost.SetAxis("Mouse X", 0);
        EngineHost.SetAxis("Mouse Y", 0);
        EngineHost.Frame();
    }

    static float Turn(float degrees) { return (degrees + 540) % 360 - 180; }

    static float Flat(Vector3 v) { return (float)System.Math.Sqrt(v.x * v.x + v.z * v.z); }

    static float Heading(Vector3 v) { return (float)(System.Math.Atan2(v.x, v.z) * 180 / System.Math.PI); }
    static float Elevation(Vector3 v) { return (float)(System.Math.Atan2(v.y, System.Math.Sqrt(v.x * v.x + v.z * v.z)) * 180 / System.Math.PI); }

    // Waits for the first enemy of the wave to come within reach of a tower, and gives it 1000 hit
    // points to spare; what it has lost of them since.
    static Pathwalk EnemyNear(towerInfo tower, float distance)
    {
        Assert.True(EngineHost.RunUntil(() => enemyListScript.lastEnemy && (enemyListScript.lastEnemy.thisTransform.position - tower.transform.position).magnitude < distance, 20));
        enemyListScript.lastEnemy.UpdateAmounts(1000, 0);
        return enemyListScript.lastEnemy;
    }

    static int Taken(Pathwalk enemy) { return 1000 - int.Parse(enemy.healthbar.textInd.text.Replace(",", "")); }

    // The game at the normal maze, whose prefab grants this credit to build with and whose enemies
    // walk at this speed.
    static sceneControllerScript PlayWithCredit(int credit, float enemySpeed = 5)
    {
        sceneControllerScript sc = StartGame();
        mazeInfoScript maze = (mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript));
        maze.initialCredit = credit;
        foreach (waveScript wave in maze.waveList)
            foreach (GameObject group in wave.bastoids) ((Pathwalk)group.GetComponent(typeof(Pathwalk))).moveSpeed = enemySpeed;
        LoadMaze(MazeGenerator.normalMazeIndex);
        return sc;
    }

    // Builds a tower of a kind on a cell and enters its view as the player does (Jump over it).
    static T EnterView<T>(int kind, int cell) where T : towerInfo
    {
        T tower = (T)BuildTower(kind, cell);
        MouseOver(CellPosition(cell));
        Tap("Jump");
        Assert.True(sceneControllerScript.fpsView);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        return tower;
    }

    static void LookUp(float degrees)
    {
        EngineHost.SetAxis("Mouse Y", degrees / accelLookScript.sensitivity);
        EngineHost.Frame();
        EngineHost.SetAxis("Mouse Y", 0);
        EngineHost.Frame();
    }

    [Fact]
    public void JumpEntersATurretsViewClickingShootsWhereItLooksAndLookingUpAndClickingLeaves()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        turretTowerScript turret = (turretTowerScript)BuildTower(Turret, TowerCell);
        Transform holder = Camera.main.transform.parent;
        MouseOver(CellPosition(TowerCell));
        Tap("Jump");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.Same(turret.fpsTransform, holder.parent);
        Assert.True(sc.fpsHUDObjects[Turret].active && angleIndicatorScript.ai.gameObject.active && Screen.lockCursor);
        Assert.Equal(2, turret.topCollider.layer);

        Pathwalk enemy = EnemyNear(turret, 3);
        AimAt(enemy.thisTransform.position);
        Tap("Fire1");
        int damage = Damage.damageMatrix[sceneControllerScript.numTowers * enemy.damageNumber + turret.attackNumber];
        Assert.Equal(damage, Taken(enemy));

        // The frame at the top of the view lights up under the mouse.
        Renderer frame = sc.fpsHUDObjects[Turret].GetComponentInChildren(typeof(exitFirstPersonScript)).renderer;
        MouseOver(frame.transform.position);
        Assert.Equal(Color.white, frame.material.color);

        LookUp(90);
        Assert.True(accelLookScript.exit);
        Tap("Fire1");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.False(sceneControllerScript.fpsView);
        Assert.Same(sc.originalCamMarker, holder.parent);
        Assert.False(sc.fpsHUDObjects[Turret].active || Screen.lockCursor);
        Assert.Equal(0, turret.topCollider.layer);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void OnlyACellWithATowerHasAViewAndItsMenuButtonEntersItToo()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        towerInfo turret = BuildTower(Turret, TowerCell);
        MouseOver(CellPosition(EmptyCell));
        Tap("Jump");
        EngineHost.Run(1);
        Assert.False(sceneControllerScript.fpsView);

        MouseOver(CellPosition(TowerCell));
        Tap("Fire3");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.True(sceneControllerScript.fpsView);
        Tap("Jump");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.False(sceneControllerScript.fpsView);

        SelectCell(TowerCell);
        Press(sc.sellButtons[2]);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.Same(turret.fpsTransform, Camera.main.transform.parent.parent);
    }

    [Fact]
    public void JumpDuringAnUnfinishedExitReturnsToTheTowerAndTheExitGivesUp()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        towerInfo turret = BuildTower(Turret, TowerCell);
        MouseOver(CellPosition(TowerCell));
        Tap("Jump");
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        MouseOver(CellPosition(EmptyCell));
        Tap("Jump");
        EngineHost.Run(0.2f);
        Assert.False(sceneControllerScript.fpsView || sceneControllerScript.fpsTransitionComplete);

        Tap("Jump");
        EngineHost.Run(2);
        Assert.True(sceneControllerScript.fpsView && sceneControllerScript.fpsTransitionComplete);
        Assert.Same(turret.fpsTransform, Camera.main.transform.parent.parent);
        Assert.Equal(Vector3.zero, Camera.main.transform.parent.localPosition);
        Assert.True(sc.fpsHUDObjects[Turret].active);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheHUDLocksOnTheEnemyInViewAndTheChargeRefillsAfterAShot()
    {
        StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        turretTowerScript turret = EnterView<turretTowerScript>(Turret, TowerCell);
        angleIndicatorScript ai = angleIndicatorScript.ai;
        Assert.False(ai.crosshairTexture.enabled);

        Pathwalk enemy = EnemyNear(turret, 3);
        AimAt(enemy.thisTransform.position);
        Vector3 onScreen = Camera.main.WorldToViewportPoint(enemy.thisTransform.position);
        Assert.True(ai.crosshairTexture.enabled);
        Assert.Equal(onScreen, ai.crosshairTransform.position);

        // The charge falls from full to empty in 0.2 s, then refills until the next shot is allowed.
        float interval = Damage.attackInterval[turret.attackNumber];
        Tap("Fire1");
        EngineHost.Run(0.1f - 2f / 60);
        Assert.InRange(angleIndicatorScript.chargeLevel, 0.45f, 0.55f);
        EngineHost.Run(0.1f + 0.5f * (interval - 0.2f));
        Assert.InRange(angleIndicatorScript.chargeLevel, 0.45f, 0.55f);

        // Looking away, the lock fades out over a second before the crosshair goes.
        LookUp(60);
        Assert.True(ai.crosshairTexture.enabled);
        EngineHost.Run(1.1f);
        Assert.False(ai.crosshairTexture.enabled);
    }

    [Fact]
    public void LookTakesItsPitchFromTheViewsAnglesLeavesAbove45DegreesAndStopsAtItsLimits()
    {
        accelLookScript.sensitivity = accelLookScript.defaultSensitivity;
        Transform tower = new GameObject("Tower").transform, yaw = new GameObject("Yaw").transform;
        yaw.parent = tower;
        accelLookScript look = Build<accelLookScript>("View", a =>
        {
            a.parentTransform = tower;
            a.xAxisTransform = yaw;
            a.yAxisTransform = new GameObject("Pitch").transform;
            a.yAxisTransform.parent = yaw;
            a.transform.parent = tower;
        });
        EngineHost.Frame();

        // Euler x 350 is 10 degrees up, x 20 is 20 degrees down.
        look.transform.localRotation = Quaternion.Euler(350, 30, 0);
        look.MouseLook(true);
        Assert.Equal(10, look.rotationY, 3);
        Assert.Equal(30, look.rotationX, 3);
        Assert.Equal(0.63625f * 70 / 105, accelLookScript.relAngle, 4);
        LookUp(40);
        Assert.True(accelLookScript.exit);
        Assert.Equal(0.63625f + 0.36375f * 5 / 35, accelLookScript.relAngle, 4);
        LookUp(100);
        Assert.Equal(80, look.rotationY, 3);
        Assert.Equal(1, accelLookScript.relAngle, 4);
        look.MouseLook(false);
        EngineHost.Frame();
        Assert.False(accelLookScript.exit);
        Assert.Same(tower, look.transform.parent);

        look.transform.localRotation = Quaternion.Euler(20, 0, 0);
        look.MouseLook(true);
        Assert.Equal(-20, look.rotationY, 3);
        Assert.Equal(-40, look.ClampAngle(-400, -360, 360));
        Assert.Equal(10, look.ClampAngle(370, -60, 80));
    }

    [Fact]
    public void AnIceTowerByHandSendsItsWholeRingAtTheEnemyInView()
    {
        StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        iceTowerScript ice = EnterView<iceTowerScript>(Ice, TowerCell);
        Assert.Equal(2, ice.towerCollider.layer);
        // Missiles faster than the enemies, so they can lead them.
        ((missileScript)ice.missile.GetComponent(typeof(missileScript))).finalVelocity = 8;
        Pathwalk enemy = EnemyNear(ice, 3);
        AimAt(enemy.thisTransform.position);
        Tap("Fire1");
        Assert.Equal(ice.numMissiles, Object.FindObjectsOfType(typeof(missileScript)).Length);
        Assert.True(EngineHost.RunUntil(() => enemy.freezeInfo.frozen, 3));
    }

    [Fact]
    public void AnElectricTowerByHandZapsTheEnemyInViewWithItsChargedDamage()
    {
        PlayWithCredit(100);
        elecTowerScript elec = EnterView<elecTowerScript>(Electric, TowerCell);
        Assert.Equal(2, elec.towerColliders[0].layer);
        Pathwalk enemy = EnemyNear(elec, 3);
        AimAt(enemy.thisTransform.position);
        Tap("Fire1");
        int damage = Mathf.RoundToInt(elec.relManualDamage * elec.relManualInterval * Damage.damageMatrix[sceneControllerScript.numTowers * enemy.damageNumber + elec.attackNumber]);
        Assert.Equal(damage, Taken(enemy));
    }

    [Fact]
    public void APoisonTowerByHandPuffsPoisonOnTheEnemiesAroundIt()
    {
        PlayWithCredit(100);
        poisonTowerScript poison = EnterView<poisonTowerScript>(Poison, TowerCell);
        Pathwalk enemy = EnemyNear(poison, 1.5f);
        Tap("Fire1");
        Assert.True(EngineHost.RunUntil(() => enemy.poisonInfo.poisoned, 2));
    }

    [Fact]
    public void TheFireTowerByHandLobsAFireballOntoItsAimerAndBurnsTheEnemyThere()
    {
        PlayWithCredit(100, 0.5f);
        fireTowerScript fire = EnterView<fireTowerScript>(Fire, TowerCell);
        Pathwalk enemy = EnemyNear(fire, 2);
        Lob(fire, enemy.thisTransform.position);
        Assert.True(enemy.healthbar.indicator.enabled);

        Tap("Fire1");
        Assert.Single(Object.FindObjectsOfType(typeof(Fireball)));
        Assert.True(EngineHost.RunUntil(() => Taken(enemy) > 0, 1));
    }

    [Fact]
    public void AFireballLandsWhereTheAimerWorkedOutItWould()
    {
        PlayWithCredit(100);
        fireTowerScript fire = EnterView<fireTowerScript>(Fire, TowerCell);
        // Looking level, the fireball leaves at 10 m/s, 10 degrees up, from the view's height.
        Vector3 from = fire.fpsTransform.position, ahead = fire.fpsTransform.TransformDirection(Vector3.forward);
        float up = 10 * Mathf.Sin(10 * Mathf.Deg2Rad), along = 10 * Mathf.Cos(10 * Mathf.Deg2Rad);
        float time = (up + Mathf.Sqrt(up * up + 2 * 9.81f * from.y)) / 9.81f;
        Vector3 landing = from + along * time * ahead;
        Assert.True((fire.aimTransform.position - new Vector3(landing.x, fireTowerScript.aimerOffset, landing.z)).magnitude < 1e-3f);

        Tap("Fire1");
        Fireball ball = (Fireball)Object.FindObjectsOfType(typeof(Fireball))[0];
        Assert.True(EngineHost.RunUntil(() => !ball.thisRigidbody, 2));
        // It bursts on the maze's board, a tenth above the ground, so that much short.
        float onBoard = (up + Mathf.Sqrt(up * up + 2 * 9.81f * (from.y - 0.1f))) / 9.81f;
        Assert.InRange(Flat(ball.transform.position - from - along * onBoard * ahead), 0, 0.15f);
    }

    [Fact]
    public void AFireballThroughAnEnemyHurtsItOnceItsSplashAddsTheFalloffAndTheFireTheFullHit()
    {
        sceneControllerScript sc = PlayWithCredit(100, 0.5f);
        fireTowerScript fire = (fireTowerScript)((meleeButtonScript)sc.buyButtons[Fire].GetComponent(typeof(meleeButtonScript))).tower.GetComponent(typeof(fireTowerScript));
        Assert.True(EngineHost.RunUntil(() => enemyListScript.lastEnemy, 20));
        Pathwalk enemy = enemyListScript.lastEnemy;
        enemy.UpdateAmounts(1000, 0);
        // Thrown level across the enemy's way at 10 units a second, so that the rays of two physics
        // steps (each ray 1.5 steps long) meet it; it falls onto the board beyond.
        Vector3 start = enemy.thisTransform.position + new Vector3(-0.74f, 0.2f, 0);
        Fireball ball = (Fireball)((GameObject)Object.Instantiate(fire.fireManualObject, start, Quaternion.identity)).GetComponent(typeof(Fireball));
        ball.StartCoroutine(ball.Initialize(fire.relManualInterval, fire.attackNumber, 1, 10 * Vector3.right));
        Assert.True(EngineHost.RunUntil(() => !ball.thisRigidbody, 1));

        // A hit is the damage of ten automatic attacks at half strength; the splash falls off with
        // the square of the distance over its radius of 1 from the burst, where the trail was left.
        int hit = Mathf.RoundToInt(0.5f * fire.relManualInterval * Damage.damageMatrix[sceneControllerScript.numTowers * enemy.damageNumber + fire.attackNumber]);
        int splash = Mathf.Max(1, Mathf.RoundToInt((1 - (enemy.thisTransform.position - ball.trail.transform.position).sqrMagnitude) * hit));
        int taken = Taken(enemy);
        Assert.InRange(taken, hit + splash - 1, hit + splash + 1);
        EngineHost.Run(1);
        Assert.Equal(taken + hit, Taken(enemy));
    }

    [Fact]
    public void TheClickThatLeavesTheFireTowerThrowsNoFireball()
    {
        PlayWithCredit(100);
        fireTowerScript fire = EnterView<fireTowerScript>(Fire, TowerCell);
        LookUp(90);
        Tap("Fire1");
        Assert.Empty(Object.FindObjectsOfType(typeof(Fireball)));
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.fpsTransitionComplete, 2));
        Assert.False(sceneControllerScript.fpsView || fire.aimCollider.active);
    }

    [Fact]
    public void FromTheSilosViewThePlayerRidesItsMissileSteersItAndIsBackAtTheSiloAfterTheBlast()
    {
        PlayWithCredit(100);
        ballisticSiloScript silo = EnterView<ballisticSiloScript>(Silo, TowerCell);
        Assert.True(EngineHost.RunUntil(() => ballisticSiloScript.fpsMisControl && ballisticSiloScript.fpsMisControl.launchComplete, 20));
        ballisticMissileScript missile = ballisticSiloScript.fpsMisControl;
        EngineHost.Frame();
        Assert.Equal(missile.cameraMarker.position, silo.fpsAssembly.position);

        // Looking level along -x, the missile turns to fly where the view looks.
        AimAt(silo.fpsTransform.position - 20 * Vector3.right);
        EngineHost.Run(0.5f);
        Assert.True(Vector3.Angle(missile.transform.TransformDirection(Vector3.forward), silo.fpsTransform.TransformDirection(Vector3.forward)) < 2);
        Assert.InRange(Heading(missile.transform.TransformDirection(Vector3.forward)), -92, -88);
        Assert.Equal(missile.cameraMarker.position, silo.fpsAssembly.position);

        // Diving onto the board, it bursts; the view glides back to the silo and waits for the next.
        LookUp(-60);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(shockwaveAutoDestruct)).Length > 0, 3));
        Assert.True(EngineHost.RunUntil(() => silo.fpsAssembly.position == silo.fpsAssemblyMarker.position, 5));
        Assert.True(sceneControllerScript.fpsView && sceneControllerScript.fpsTransitionComplete);
        Assert.Same(silo.fpsTransform, Camera.main.transform.parent.parent);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheSiloViewGlidesBackOnAnArcButNotIntoARoundAfterTheOneItsMissileFlewIn()
    {
        PlayWithCredit(100);
        ballisticSiloScript silo = EnterView<ballisticSiloScript>(Silo, TowerCell);
        // The arc's centre lies a quarter of the distance below the midpoint: between two points 4
        // apart at height 1 it is at height 0, and halfway the view is the radius, root 5, above it.
        Vector3 halfway = silo.SlerpAssemblyPosition(new Vector3(0, 1, 0), new Vector3(4, 1, 0), 4, 0.5f);
        Assert.True((halfway - new Vector3(2, Mathf.Sqrt(5), 0)).magnitude < 1e-4f);

        // A new round started while the missile flies (as loading a maze does): after the blast
        // the view is neither left nor entered again.
        Assert.True(EngineHost.RunUntil(() => ballisticSiloScript.fpsMisControl && ballisticSiloScript.fpsMisControl.launchComplete, 20));
        sceneControllerScript.currentRound++;
        int views = sceneControllerScript.fpsViewIndex;
        LookUp(-60);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(shockwaveAutoDestruct)).Length > 0, 3));
        EngineHost.Run(2);
        Assert.Equal(views, sceneControllerScript.fpsViewIndex);
        Assert.NotEqual(silo.fpsAssemblyMarker.position, silo.fpsAssembly.position);
    }
}
