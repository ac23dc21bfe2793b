// Each enemy kind's damage effects and death, blob and mech children; freeze, poison and
// flash, health bars, the lead-enemy marker; the hit point rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : WaveTest
{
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
        NormalMaze(maze => maze.waveList[0] = Wave(kinds.Select(k => EnemyPrefab(k, 1, 1, k)).ToArray()));
        PressStart();
        List<GameObject> remains = new List<GameObject>();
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
        NormalMaze(maze => maze.waveList[0] = Wave(
            EnemyPrefab("Blob", 1, 1, "blobBastoidBehavior", EnemyPrefab("Droplet", 1, 1, "blobBastoidBehavior")),
            EnemyPrefab("Mech", 1, 1, "mechBastoidBehavior", EnemyPrefab("Core", 1, 1))));
        PressStart();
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
        // Then the one nearest the exit by the path's order.
        Pathwalk[] left = Enemies("Slow").Where(p => p.objectAlive).OrderBy(p => MazeGenerator.pathNodeOrder[p.gridIndex]).ThenBy(p => MazeGenerator.pathGridOrder[p.gridIndex]).ToArray();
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
    public void AnEnemyDeepInsideAnotherIsPushedAwayWithTheFullWeight()
    {
        Pathwalk first = FirstEnemyWalking();
        Assert.True(EngineHost.RunUntil(() => Enemies("Slow").Length == 2, 5));
        Pathwalk second = Enemies("Slow").Single(p => p != first);
        avoidanceBehavior avoid = (avoidanceBehavior)first.GetComponentInChildren(typeof(avoidanceBehavior));
        Collider other = second.GetComponentInChildren(typeof(avoidanceBehavior)).collider;
        // A tenth of the other's radius from its centre.
        first.thisTransform.position = other.transform.position + 0.1f * ((SphereCollider)other).radius * Vector3.right;
        avoid.FixedUpdate();
        first.weightSum = 0;
        avoid.OnTriggerStay(other);
        Assert.Equal(avoidanceBehavior.maxEnemyWeight, first.weightSum);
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
}
