// Each tower kind attacking the enemies of a wave from where the player built it, and
// the shot effects and tower fades cleaning up after themselves.
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerAttackTests : TowerTest
{
    // The turn from one bearing to another, -180 to 180 degrees.
    static float Turn(float from, float to) { return ((to - from) % 360 + 540) % 360 - 180; }

    [Fact]
    public void TurretShootsTheLeadEnemyInRange()
    {
        PlayNormalMaze();
        turretTowerScript turret = (turretTowerScript)BuildTower(Turret, PathSide);
        // The first damage comes only once an enemy walks into range.
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 20));
        Pathwalk hit = Enemies().Single(p => p.relHealth < 1);
        // The enemy hit is the enemy list's lead, it loses exactly the turret's damage,
        // damageMatrix[0], and one line effect shows the shot.
        Assert.Same(enemyListScript.lastEnemy, hit);
        Assert.Equal(Damage.damageMatrix[0], Lost(hit));
        Assert.Single(Object.FindObjectsOfType(typeof(lineAutoDestruct)));
        // The next shot waits the turret's attack interval.
        EngineHost.Run(Damage.attackInterval[0] - 0.1f);
        Assert.Equal(Damage.damageMatrix[0], Lost(hit));
        // The second shot lands within half a second after that and doubles the loss.
        Assert.True(EngineHost.RunUntil(() => Lost(hit) == 2 * Damage.damageMatrix[0], 0.5f));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TurretDamagesOnlyWhatItsRayHits()
    {
        // Enemies that all but stand on the start cell, so the ray can be aimed by hand.
        PlayNormalMaze(moveSpeed: 0.001f, spacing: 0.001f);
        turretTowerScript turret = (turretTowerScript)BuildTower(Turret, PathSide);
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 20));
        Pathwalk target = Enemies().Single(p => p.relHealth < 1);
        // The counts are taken before the hand-aimed shots. StartCoroutine runs Attack up to its
        // first yield at once, so the checks right after it already see any hit.
        int lost = Lost(target), lines = Object.FindObjectsOfType(typeof(lineAutoDestruct)).Length;
        // Aimed beside it, the ray meets the ground: no shot.
        turret.gun.LookAt(target.transform.position + turret.gun.TransformDirection(Vector3.right));
        turret.StartCoroutine(turret.Attack());
        Assert.Equal(lost, Lost(target));
        Assert.Equal(lines, Object.FindObjectsOfType(typeof(lineAutoDestruct)).Length);
        // Aimed at the enemy's transform, the same call deals one turret damage and leaves one
        // more line.
        turret.gun.LookAt(target.transform);
        turret.StartCoroutine(turret.Attack());
        Assert.Equal(lost + Damage.damageMatrix[0], Lost(target));
        Assert.Equal(lines + 1, Object.FindObjectsOfType(typeof(lineAutoDestruct)).Length);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TurretTakesTheWeakestOfTheLeadCellAndTheLeadMarkerItsStrongest()
    {
        PlayNormalMaze(moveSpeed: 0.001f, spacing: 0.001f);
        turretTowerScript turret = (turretTowerScript)BuildTower(Turret, PathSide);
        int start = sceneControllerScript.mazeInfo.startIndex;
        // Waits for three live enemies standing on the start cell.
        Assert.True(EngineHost.RunUntil(() => Enemies().Count(p => p.objectAlive && p.gridIndex == start) == 3, 20));
        // Three standing on the start cell, the lead cell: one hurt a little, one whole, one half dead.
        Pathwalk[] group = Enemies();
        // group[0] loses a tenth of its health, group[2] loses half, and group[1] loses nothing.
        group[0].ApplyDamage(FullHP(group[0]) / 10, 0, Vector3.zero, 0, 0);
        group[2].ApplyDamage(FullHP(group[2]) / 2, 0, Vector3.zero, 0, 0);
        // The turret then turns to within half a degree of group[2], the weakest, while the list's
        // lead marker goes to group[1], the one at full health.
        turret.UpdateTargets();
        Assert.True(EngineHost.RunUntil(() => Vector3.Angle(turret.gun.TransformDirection(Vector3.forward), group[2].transform.position - turret.gun.position) < 0.5f, 3));
        enemyListScript.UpdateTargets();
        Assert.Same(group[1], enemyListScript.lastEnemy);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ATowerBuiltOrUpgradedBesideEnemiesInItsRangeShootsThem()
    {
        sceneControllerScript sc = PlayNormalMaze(moveSpeed: 0.001f, spacing: 0.001f);
        // 65 credit pays for the turret and for the change made through sellButtons[1].
        sceneControllerScript.credit = 65;
        int start = sceneControllerScript.mazeInfo.startIndex;
        // Three enemies stand on the start cell before any tower is built.
        Assert.True(EngineHost.RunUntil(() => Enemies().Count(p => p.gridIndex == start) == 3, 20));
        towerInfo tower = BuildTower(Turret, PathSide);
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 2));
        // Pressing sellButtons[1] on the selected turret replaces its object within a second. The
        // total damage still rises within two seconds, so the tower in its place fires at enemies
        // already in range.
        SelectCell(PathSide);
        Press(sc.sellButtons[1]);
        Assert.True(EngineHost.RunUntil(() => !tower, 1));
        int lost = Enemies().Sum(Lost);
        Assert.True(EngineHost.RunUntil(() => Enemies().Sum(Lost) > lost, 2));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void FireTowerBurnsTheEnemiesInItsCone()
    {
        PlayNormalMaze();
        // 35 credit pays for a fire tower.
        sceneControllerScript.credit = 35;
        fireTowerScript fire = (fireTowerScript)BuildTower(Fire, PathSide);
        // With instantKillProb at 0 no critical hit occurs, so the loss is exactly
        // damageMatrix[7].
        fire.instantKillProb = 0;
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 20));
        Pathwalk burnt = Enemies().Single(p => p.relHealth < 1);
        Assert.Equal(Damage.damageMatrix[7], Lost(burnt));
        Assert.True(fire.fireEmitter.emit && fire.fireLight.enabled);
        // Both directions are flattened onto the ground plane, so only the horizontal angle is
        // checked against coneHalfAngle.
        Vector3 aim = fire.gun.TransformDirection(Vector3.forward), toBurnt = burnt.transform.position - fire.gun.position;
        aim.y = toBurnt.y = 0;
        Assert.True(Vector3.Angle(aim, toBurnt) < fire.coneHalfAngle);
        // It keeps burning at its attack interval.
        Assert.True(EngineHost.RunUntil(() => Lost(burnt) == 2 * Damage.damageMatrix[7], Damage.attackInterval[7] + 0.05f));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void FireHitsOnlyInsideItsConeAndACriticalHitStrikesLater()
    {
        PlayNormalMaze();
        sceneControllerScript.credit = 35;
        fireTowerScript fire = (fireTowerScript)BuildTower(Fire, PathSide);
        // With a zero cone the flames run, but for two seconds no enemy loses health.
        fire.coneHalfAngle = 0;
        Assert.True(EngineHost.RunUntil(() => fire.fireEmitter.emit, 20));
        EngineHost.Run(2);
        Assert.All(Enemies(), p => Assert.Equal(1, p.relHealth));

        // A critical hit follows its enemy and deals a hundred times the damage after its delay.
        fire.coneHalfAngle = 20;
        // instantKillProb 1 makes every hit critical.
        fire.instantKillProb = 1;
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(fireCriticalScript)).Length > 0, 2));
        fireCriticalScript critical = (fireCriticalScript)Object.FindObjectsOfType(typeof(fireCriticalScript))[0];
        // A quarter second after the critical appears, it sits exactly on one enemy's position,
        // and that enemy is still at full health.
        EngineHost.Run(0.25f);
        Pathwalk target = Enemies().Single(p => p.transform.position == critical.transform.position);
        Assert.Equal(1, target.relHealth);
        // A hundred fire damages cover the target's full HP, so the strike kills it within
        // initDelay, and the critical is gone 0.1 s later.
        Assert.True(100 * Damage.damageMatrix[7] >= FullHP(target));
        Assert.True(EngineHost.RunUntil(() => !target.objectAlive, critical.initDelay));
        Assert.True(EngineHost.RunUntil(() => !critical, 0.1f));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void IceVolleyHitsAndSlowsTheEnemy()
    {
        PlayNormalMaze();
        iceTowerScript ice = (iceTowerScript)BuildTower(Ice, PathSide);
        // All missiles of a volley exist at the same time, numMissiles of them.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(missileScript)).Length > 0, 20));
        Assert.Equal(ice.numMissiles, Object.FindObjectsOfType(typeof(missileScript)).Length);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(missileScript)).Length == 0, 5));
        // Only one enemy was hit. It loses damageMatrix[4] per missile, is frozen, and is slowed
        // below full speed.
        Pathwalk hit = Enemies().Single(p => p.relHealth < 1);
        Assert.Equal(ice.numMissiles * Damage.damageMatrix[4], Lost(hit));
        Assert.True(hit.freezeInfo.frozen);
        Assert.True(hit.freezeRelSpeed < 1);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void IceVolleyIsSharedInLeadOrderFromARingAlignedWithItsLead()
    {
        sceneControllerScript sc = PlayNormalMaze();
        ((iceTowerScript)((meleeButtonScript)sc.buyButtons[Ice].GetComponent(typeof(meleeButtonScript))).towerInformation).numMissiles = 5;
        // numMissiles was set to 5 on the tower information held by the ice buy button, before
        // building, so the tower built from it fires five.
        iceTowerScript ice = (iceTowerScript)BuildTower(Ice, PathSide);
        System.Func<int> missiles = () => Object.FindObjectsOfType(typeof(missileScript)).Length;
        Pathwalk[] lead;
        int[] shares;
        // Volleys are watched one at a time until at least two enemies share one. Each pass waits
        // for the previous missiles to be gone, then for the next volley.
        do
        {
            Assert.True(EngineHost.RunUntil(() => missiles() == 0, 10));
            Assert.True(EngineHost.RunUntil(() => missiles() > 0, 10));
            // Lead first: the least path node order, then the least grid order.
            lead = Enemies().Where(p => p.objectAlive).OrderBy(p => MazeGenerator.pathNodeOrder[p.gridIndex]).ThenBy(p => MazeGenerator.pathGridOrder[p.gridIndex]).ToArray();
            // Losses and offsets from the tower are taken at launch, to compare with the values
            // after the volley lands.
            int[] lost = lead.Select(Lost).ToArray();
            Vector3[] at = lead.Select(p => p.transform.position - ice.transform.position).ToArray();
            // Five slots of a ring 72 degrees apart, whichever enemies they go to.
            float[] yaws = Object.FindObjectsOfType(typeof(missileScript)).Select(m => ((missileScript)m).transform.eulerAngles.y).ToArray();
            Assert.Equal(5, yaws.Length);
            // Turn gives the signed difference in the range -180 to 180. C#'s % keeps the sign of
            // its left operand, so 540 is added before the second %: from 350 to 10 gives (-340 +
            // 540) % 360 - 180 = 20. Each yaw lies on a multiple of 72, and the five multiples
            // differ, so each of the five slots is filled once.
            Assert.All(yaws, yaw => Assert.Equal(0, Turn(yaw, Mathf.Round(yaw / 72) * 72), 1));
            Assert.Equal(5, yaws.Select(yaw => Mathf.RoundToInt(Mathf.Repeat(yaw, 360) / 72) % 5).Distinct().Count());
            Assert.True(EngineHost.RunUntil(() => missiles() == 0, 5));
            // The missiles each enemy took are its lost health divided by one ice damage.
            shares = lead.Select((p, i) => (Lost(p) - lost[i]) / Damage.damageMatrix[4]).ToArray();
            // The first missile's slot is the one nearest the bearing of the tower's lead.
            int first = System.Array.FindIndex(shares, n => n > 0);
            // Atan2(x, z) measures from +z toward +x, the same way the yaw turns, and 36 degrees
            // is half a slot. For a lead straight along +x, at 90 degrees, only the slot at 72 is
            // close enough.
            Assert.True(Mathf.Abs(Turn(yaws[0], (float)System.Math.Atan2(at[first].x, at[first].z) * Mathf.Rad2Deg)) <= 36);
            shares = shares.Where(n => n > 0).ToArray();
        } while (shares.Length < 2);
        // Five among two is three and two, among three two, two and one.
        Assert.Equal(shares.Length == 2 ? new[] { 3, 2 } : new[] { 2, 2, 1 }, shares);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void PoisonCloudPoisonsTheEnemiesInRange()
    {
        PlayNormalMaze();
        // 20 credit pays for a poison tower, and the first poisoning also plays its puff
        // animation.
        sceneControllerScript.credit = 20;
        poisonTowerScript poison = (poisonTowerScript)BuildTower(Poison, PathSide);
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.poisonInfo.poisoned), 20));
        Assert.True(poison.anim["puff"].enabled);
        Pathwalk poisoned = Enemies().Single(p => p.poisonInfo.poisoned);
        // The damage spread over the poison's ticks: 45 over 3 s in ticks of 0.2 s is 3 a tick.
        int tick = Mathf.RoundToInt(poison.poisonDelay * Damage.damageMatrix[13] / poison.poisonTime);
        Assert.Equal(tick, poisoned.poisonInfo.damage);
        Assert.Equal(tick, Lost(poisoned));
        // The next tick lands one poisonDelay later and doubles the loss.
        Assert.True(EngineHost.RunUntil(() => Lost(poisoned) == 2 * tick, poison.poisonDelay + 0.05f));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ElectricTowersAcrossThePathZapWhatCrossesTheirArcUntilOneIsSold()
    {
        sceneControllerScript sc = PlayNormalMaze();
        // 50 credit pays for two electric towers placed two cells apart with the path between
        // them.
        sceneControllerScript.credit = 50;
        elecTowerScript west = (elecTowerScript)BuildTower(Electric, PathSide - 2), east = (elecTowerScript)BuildTower(Electric, PathSide);
        // One arc serves both towers: each lists it first, and it hangs at the midpoint of the two
        // cells, raised by electricityYOffset.
        electricity arc = (electricity)Object.FindObjectsOfType(typeof(electricity)).Single();
        Assert.Same(arc, west.electricityList[0]);
        Assert.Same(arc, east.electricityList[0]);
        Assert.Equal(0.5f * (CellPosition(PathSide - 2) + CellPosition(PathSide)) + east.electricityYOffset * Vector3.up, arc.transform.position);
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 20));
        Pathwalk zapped = Enemies().Single(p => p.relHealth < 1);
        // An enemy loses one arc damage, damageMatrix[16], and loses it again after
        // attackInterval[16].
        Assert.Equal(Damage.damageMatrix[16], Lost(zapped));
        Assert.True(EngineHost.RunUntil(() => Lost(zapped) == 2 * Damage.damageMatrix[16], Damage.attackInterval[16] + 0.05f));

        // Selecting one shows its partner's range; selling it takes the arc from its partner, and the
        // arc fades out and goes.
        SelectCell(PathSide - 2);
        // Selecting the west tower shows rangeIndicators[electricA] at the east tower's cell.
        Assert.True(sc.rangeIndicators[Damage.electricA].rangeRenderers[0].enabled);
        Assert.Equal(CellPosition(PathSide), sc.rangeIndicators[Damage.electricA].transform.position);
        Press(sc.sellButtons[0]);
        // Selling empties the east tower's list at once, and the arc is destroyed within a second.
        Assert.Equal(0, east.electricityList.length);
        Assert.True(EngineHost.RunUntil(() => !arc, 1));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ArcDealsTheMeanOfItsTowersDamageOnceAnEnemyEvenIfItEntersTwice()
    {
        sceneControllerScript sc = PlayNormalMaze();
        // 50 credit pays for two electric towers, and 250 more pays for the change to attack 17.
        sceneControllerScript.credit = 50 + 250;
        BuildTower(Electric, PathSide - 2);
        BuildTower(Electric, PathSide);
        SelectCell(PathSide);
        Press(sc.sellButtons[1]);
        // Waits until the east cell holds the attack 17 tower and exactly one arc exists again.
        Assert.True(EngineHost.RunUntil(() => ((towerInfo)sceneControllerScript.gridTower[PathSide]).attackNumber == 17 && Object.FindObjectsOfType(typeof(electricity)).Length == 1, 2));
        electricity arc = (electricity)Object.FindObjectsOfType(typeof(electricity)).Single();
        Assert.True(EngineHost.RunUntil(() => Enemies().Any(p => p.relHealth < 1), 20));
        Pathwalk zapped = Enemies().Single(p => p.relHealth < 1);
        // The int cast truncates the mean: damages of 15 and 24 would give (int)19.5 = 19.
        int damage = (int)(0.5f * (Damage.damageMatrix[16] + Damage.damageMatrix[17]));
        Assert.Equal(damage, Lost(zapped));
        // After the enemy enters again and the next interval passes, its loss is twice the mean,
        // so the repeated entry adds no hit of its own.
        arc.SendMessage("OnTriggerEnter", zapped.collider);
        Assert.True(EngineHost.RunUntil(() => Lost(zapped) > damage, Damage.attackInterval[16] + 0.05f));
        Assert.Equal(2 * damage, Lost(zapped));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void SiloLaunchesOnlyAtALiveLeadEnemyAndItsMissileExplodesAroundIt()
    {
        sceneControllerScript sc = PlayNormalMaze();
        // 50 credit pays for a silo, built away from the path.
        sceneControllerScript.credit = 50;
        Transform holder = Camera.main.transform.parent;
        Vector3 view = Camera.main.transform.position;
        ballisticSiloScript silo = (ballisticSiloScript)BuildTower(Silo, NotNearPath);
        // In the first two seconds nothing launches and the silo is silent. A launch comes later,
        // and the list's lead enemy is alive when it does.
        Assert.False(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(ballisticMissileScript)).Length > 0 || silo.audio.isPlaying, 2));

        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(ballisticMissileScript)).Length > 0, 20));
        Assert.True(enemyListScript.lastEnemy.objectAlive);
        ballisticMissileScript missile = (ballisticMissileScript)Object.FindObjectsOfType(typeof(ballisticMissileScript))[0];
        // The missile rises from the silo's own x and z.
        Assert.Equal(silo.transform.position.x, missile.transform.position.x, 3);
        Assert.Equal(silo.transform.position.z, missile.transform.position.z, 3);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(shockwaveAutoDestruct)).Length > 0, 10));

        // Damage falls off with the squared distance from the blast, to none at its radius.
        shockwaveAutoDestruct shock = (shockwaveAutoDestruct)Object.FindObjectsOfType(typeof(shockwaveAutoDestruct))[0];
        float r2 = missile.explosionRadius * missile.explosionRadius;
        Assert.Contains(Enemies(), p => p.relHealth < 1);
        foreach (Pathwalk p in Enemies().Where(p => p.objectAlive))
        {
            // An enemy at half the radius is at 0.25 of r2, so its fall-off is 0.75 and it should
            // lose 0.75 * damageMatrix[10]. Any enemy inside the radius loses at least 1, and the
            // check allows 2 either way.
            float fallOff = 1 - (p.transform.position - shock.transform.position).sqrMagnitude / r2;
            int expected = fallOff > 0 ? Mathf.Max(1, Mathf.RoundToInt(fallOff * Damage.damageMatrix[10])) : 0;
            Assert.InRange(Lost(p), expected - 2, expected + 2);
        }
        // The blast shakes the camera under a shaker, then gives it back to its holder.
        Assert.Equal("shaker", Camera.main.transform.parent.name);
        // The shockwave is gone after lifeTime. Within shakeTime the camera is back under its
        // holder, at its old position.
        Assert.True(EngineHost.RunUntil(() => !shock, shock.lifeTime + 0.1f));
        Assert.True(EngineHost.RunUntil(() => Camera.main.transform.parent == holder, missile.shakeTime));
        Assert.True((view - Camera.main.transform.position).magnitude < 1e-4f);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void ShotEffectsFadeAndGoAndASoldTowerTakesItsMaterialsAlong()
    {
        sceneControllerScript sc = PlayNormalMaze();
        towerInfo turret = BuildTower(Turret, PathSide);
        // The body's material glows at the colour that colorLerpParameter picks between
        // glow.startColor and glow.endColor.
        Material body = ((transparencyControl)turret).towerRenderers[0].material;
        glowEmissiveScript glow = (glowEmissiveScript)turret.GetComponentInChildren(typeof(glowEmissiveScript));
        Assert.Equal(Color.Lerp(glow.startColor, glow.endColor, sceneControllerScript.colorLerpParameter), body.GetColor("_Emission"));

        Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType(typeof(lineAutoDestruct)).Length > 0, 20));
        lineAutoDestruct line = (lineAutoDestruct)Object.FindObjectsOfType(typeof(lineAutoDestruct))[0];
        lightFadeOut sparks = (lightFadeOut)Object.FindObjectsOfType(typeof(lightFadeOut))[0];
        // The line's renderer holds its own material, not the shared thisMaterials[0]. That
        // material is destroyed with the line once lifeTime passes, and the sparks' light ends at
        // zero.
        Material lineMaterial = line.thisRenderer.material;
        Assert.NotSame(line.thisMaterials[0], lineMaterial);
        Assert.True(sparks.shotLight.intensity > 0);
        Assert.True(EngineHost.RunUntil(() => !line, line.lifeTime + 0.05f));
        Assert.False(lineMaterial);
        Assert.Equal(0, sparks.shotLight.intensity);

        // Switched off and on again, the tower keeps its materials and their glow.
        turret.gameObject.SetActiveRecursively(false);
        turret.gameObject.SetActiveRecursively(true);
        EngineHost.Frame();
        Assert.True(body);
        Assert.Equal(Color.Lerp(glow.startColor, glow.endColor, sceneControllerScript.colorLerpParameter), body.GetColor("_Emission"));

        // Selling destroys the tower and its body material along with it.
        SelectCell(PathSide);
        Press(sc.sellButtons[0]);
        Assert.False(turret);
        Assert.False(body);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TowersFadeToTransparentShadersAndBackOnceWithTheSelectedFireTowersAimShown()
    {
        sceneControllerScript sc = PlayNormalMaze();
        // 100 credit pays for the three towers.
        sceneControllerScript.credit = 100;
        towerInfo[] towers = { BuildTower(Turret, PathSide), BuildTower(Silo, NotNearPath), BuildTower(Fire, PathSide - 2) };
        Material[] bodies = towers.Select(t => ((transparencyControl)t).towerRenderers[0].material).ToArray();
        fireTowerScript fire = (fireTowerScript)towers[2];
        sc.SetTowerShaders(true);
        // Called twice, the second switch to transparent changes nothing more, and passing false
        // afterwards restores Specular.
        sc.SetTowerShaders(true);
        Assert.All(bodies, m => Assert.Equal("Transparent/Specular", m.shader.name));
        // The fire tower last selected shows its aim, its texture scrolling.
        Assert.True(fire.aimRenderer.enabled && fire.aimScrollControl.enabled);
        // After half a second, the aim texture's offset is 0.5 * scrollSpeed.y wrapped into 0 to
        // 1, checked to one decimal place.
        EngineHost.Run(0.5f);
        Assert.Equal(Mathf.Repeat(0.5f * fire.aimScrollControl.scrollSpeed.y, 1), fire.aimRenderer.material.mainTextureOffset.y, 1);
        sc.SetTowerShaders(false);
        Assert.All(bodies, m => Assert.Equal("Specular", m.shader.name));
        // Switching back hides the aim and stops its scrolling.
        Assert.False(fire.aimRenderer.enabled || fire.aimScrollControl.enabled);
        Assert.Empty(EngineHost.exceptions);
    }
}
