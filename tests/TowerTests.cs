// Build (buy buttons, availability, cost, ghosts, range indicators), upgrade, sell, and the
// damage tables they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

// The towers' tests start on the normal maze (the enemies walk from cell 73 up the column x = -3),
// with its waves' enemies made as slow, tough and close together as a test needs.
public abstract class TowerTest : GameTest
{
    // Cells: beside the path (melee cells 63 and 67 across it), with no path near, and beside the path
    // with no melee cell across it.
    protected const int PathSide = 65, NotNearPath = 14, NoPartner = 0;

    protected static sceneControllerScript PlayNormalMaze(float moveSpeed = 1, float difficulty = 10, float spacing = 1)
    {
        sceneControllerScript sc = StartGame();
        foreach (waveScript wave in ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList)
            foreach (GameObject enemy in wave.bastoids)
            {
                Pathwalk p = (Pathwalk)enemy.GetComponent(typeof(Pathwalk));
                p.moveSpeed = moveSpeed;
                p.difficulty = difficulty;
                p.spacing = spacing;
            }
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.startWave, 10));
        return sc;
    }

    // An enemy's hit points when it was spawned, and what it has lost since.
    protected static int FullHP(Pathwalk p)
    {
        return RenteRa.GameRounding(Pathwalk.AdjustedHP(p.GetBaseHP(), p.spacing, p.moveSpeed, p.difficulty));
    }

    protected static int Lost(Pathwalk p) { return Mathf.RoundToInt((1 - p.relHealth) * FullHP(p)); }

    protected static Pathwalk[] Enemies()
    {
        return (Pathwalk[])Object.FindObjectsOfType(typeof(Pathwalk));
    }
}

public class TowerTests : TowerTest
{
    [Fact]
    public void BuyButtonShowsTheGhostThenBuildsTheTowerForItsCost()
    {
        sceneControllerScript sc = PlayNormalMaze();
        int credit = sceneControllerScript.credit;
        SelectCell(PathSide);
        buttonScript button = sc.buyButtons[Turret];
        ghostScript ghost = ((meleeButtonScript)button.GetComponent(typeof(meleeButtonScript))).ghostControl;
        Assert.False(ghost.ghostRenderers[0].enabled);

        Mouse(button, "OnMouseOver");
        Assert.True(ghost.ghostRenderers[0].enabled && ghost.rangeRenderers[0].enabled);
        Assert.Equal(CellPosition(PathSide), ghost.transform.position);
        Assert.True(sceneControllerScript.gridCanBuild);

        Mouse(button, "OnMouseDown", "OnMouseUp");
        towerInfo tower = (towerInfo)sceneControllerScript.gridTower[PathSide];
        Assert.IsType<turretTowerScript>(tower);
        Assert.Equal(CellPosition(PathSide), tower.transform.position);
        Assert.True(sceneControllerScript.gridOccupied[PathSide]);
        Assert.Equal(PathSide, tower.gridIndex);
        Assert.Equal(credit - 5, sceneControllerScript.credit);
        EngineHost.Run(0.5f);
        Assert.False(ghost.ghostRenderers[0].enabled);

        // Selecting the tower opens the sell menu and shows its range.
        SelectCell(PathSide);
        Assert.True(sc.sellButtonObject.active && !sc.buyButtonObject.active);
        ghostScript range = sc.rangeIndicators[tower.attackNumber];
        Assert.True(range.rangeRenderers[0].enabled && !range.ghostRenderers[0].enabled);
        Assert.Equal(CellPosition(PathSide), range.transform.position);
        Assert.Empty(EngineHost.exceptions);
    }

    // Which buy buttons a cell's menu offers, as the buttons poll their build scripts.
    static bool[] Offered(sceneControllerScript sc)
    {
        EngineHost.Frame();
        bool[] offered = new bool[6];
        for (int kind = 0; kind < 6; kind++) offered[kind] = sc.buyButtons[kind].buttonActive;
        return offered;
    }

    [Fact]
    public void BuyButtonsNeedAMeleeCellTheCostAndForElectricAPartnerAcrossThePath()
    {
        sceneControllerScript sc = PlayNormalMaze();
        sceneControllerScript.credit = 50;
        // Turret, fire, ice, poison, silo, electric: 5, 35, 10, 20, 50, 25.
        SelectCell(PathSide);
        Assert.Equal(new[] { true, true, true, true, true, true }, Offered(sc));
        sceneControllerScript.credit = 34;
        Assert.Equal(new[] { true, false, true, true, false, true }, Offered(sc));

        // Away from the path only the silo can stand.
        sceneControllerScript.credit = 50;
        SelectCell(NotNearPath);
        Assert.Equal(new[] { false, false, false, false, true, false }, Offered(sc));
        Mouse(sc.buyButtons[Turret], "OnMouseOver");
        Assert.False(sceneControllerScript.gridCanBuild);
        Mouse(sc.buyButtons[Turret], "OnMouseExit");
        Mouse(sc.buyButtons[Silo], "OnMouseOver");
        Assert.True(sceneControllerScript.gridCanBuild);
        Mouse(sc.buyButtons[Silo], "OnMouseExit");

        // Beside the path, but with no melee cell two away across a path cell.
        SelectCell(NoPartner);
        Assert.Equal(new[] { true, true, true, true, true, false }, Offered(sc));

        // A partner cell across the path: the ghosts stand on both sides, facing this cell.
        SelectCell(PathSide);
        elecButtonScript electric = (elecButtonScript)sc.buyButtons[Electric].GetComponent(typeof(elecButtonScript));
        Assert.Equal(1, elecButtonScript.numGhosts);
        Mouse(sc.buyButtons[Electric], "OnMouseOver");
        Assert.True(electric.mainGhost.ghostRenderers[0].enabled);
        foreach (int i in new[] { 0, 1 })
        {
            Vector3 partner = electric.ghostControls[i].transform.position;
            Assert.True(electric.ghostControls[i].ghostRenderers[0].enabled);
            Assert.Equal(2, Vector3.Distance(partner, CellPosition(PathSide)), 3);
            Assert.Equal(0, Vector3.Angle(electric.ghostControls[i].transform.TransformDirection(Vector3.forward), CellPosition(PathSide) - partner), 2);
        }
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void DamageTablesFollowTheUpgradeCosts()
    {
        Damage.damage = null;
        Damage.BuildArray();
        Assert.Equal(new[] { 5, 65, 665, 6665, 10, 110, 1110, 35, 385, 3885, 50, 550, 5550, 20, 220, 2220, 25, 275, 2775 }, Damage.towerCost);
        Assert.Equal(new[] { 1f, 1, 1, 1, 3, 3, 3, 0.2f, 0.2f, 0.2f, 8, 8, 8, 5, 5, 5, 0.2f, 0.2f, 0.2f }, Damage.attackInterval);
        int n = sceneControllerScript.numTowers;
        Assert.Equal(7 * n, Damage.damageMatrix.Length);
        // Base damage from cost, interval and charge time, in game rounding steps.
        Assert.Equal(new[] { 5, 55, 510, 4700, 4, 35, 310, 3, 30, 280, 70, 690, 6300, 45, 450, 4100, 14, 135, 1210 }, Damage.damageMatrix[..n]);
        // Each enemy row: resisted (a tenth, never below 1) or weak to one group (four times, eight for ice).
        Assert.Equal(new[] { 1, 6, 50, 470, 1, 4, 30, 12, 120, 1120, 7, 70, 630, 4, 45, 410, 1, 14, 120 }, Damage.damageMatrix[n..(2 * n)]);
        Assert.Equal(new[] { 30, 280, 2500 }, Damage.damageMatrix[(2 * n + 4)..(2 * n + 7)]);
        Assert.Equal(new[] { 20, 220, 2050, 18800 }, Damage.damageMatrix[(6 * n)..(6 * n + 4)]);

        // A scene's own upgrade costs replace the defaults only with one per tower and useDefault off.
        int[] custom = new int[n];
        for (int i = 0; i < n; i++) custom[i] = i + 1;
        Damage own = Build<Damage>("Damage", d => { d.upgrades = custom; d.useDefault = false; });
        Damage.BuildArray();
        Assert.Equal(1 + 2 + 3 + 4, Damage.towerCost[3]);
        Assert.Equal(17 + 18 + 19, Damage.towerCost[18]);
        own.useDefault = true;
        Damage.BuildArray();
        Assert.Equal(6665, Damage.towerCost[3]);

        int[] groups = { 0, 4, 7, 10, 13, 16 };
        for (int i = 0; i < n; i++) Assert.Equal(i - groups.Last(first => first <= i), Damage.GetUpgradeLevel(i));
        Damage.damage = null;
    }

    [Fact]
    public void SellButtonShowsTheRefundThenSellsTheTowerForIt()
    {
        sceneControllerScript sc = PlayNormalMaze();
        towerInfo tower = BuildTower(Turret, PathSide);
        int credit = sceneControllerScript.credit;
        SelectCell(PathSide);
        Mouse(sc.sellButtons[0], "OnMouseOver");
        EngineHost.Run(0.5f);
        // 90% of 5 is 4.5, which rounds to the even 4.
        Assert.Equal("Sell tower for " + currencyScript.currSymbol + "4", typewriterText.tt.fieldIn[0].text);
        Assert.Equal("This is 90% of its total value", typewriterText.tt.fieldIn[2].text);

        Mouse(sc.sellButtons[0], "OnMouseDown", "OnMouseUp");
        Assert.False(tower);
        Assert.False(sceneControllerScript.gridOccupied[PathSide]);
        Assert.True(sceneControllerScript.gridAvailable[PathSide]);
        Assert.Equal(credit + 4, sceneControllerScript.credit);
        SelectCell(PathSide);
        Assert.True(sc.buyButtonObject.active);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void UpgradeButtonReplacesTheTowerWithItsNextLevelForTheUpgradeCost()
    {
        sceneControllerScript sc = PlayNormalMaze();
        sceneControllerScript.credit = 65;
        towerInfo tower = BuildTower(Turret, PathSide);
        SelectCell(PathSide);
        Press(sc.sellButtons[1]);
        Assert.True(EngineHost.RunUntil(() => sceneControllerScript.gridTower[PathSide] != (object)tower, 1));
        turretTowerScript upgraded = (turretTowerScript)sceneControllerScript.gridTower[PathSide];
        Assert.False(tower);
        Assert.Equal(1, upgraded.attackNumber);
        Assert.True(upgraded.isUpgrade);
        Assert.Equal(PathSide, upgraded.gridIndex);
        Assert.Equal(CellPosition(PathSide), upgraded.transform.position);
        Assert.Equal(0, sceneControllerScript.credit);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void UpgradeIsOfferedForItsCostUntilTheTopLevel()
    {
        sceneControllerScript sc = PlayNormalMaze();
        sceneControllerScript.credit = 20 + 199;
        BuildTower(Poison, PathSide);
        SelectCell(PathSide);
        EngineHost.Frame();
        Assert.False(sc.sellButtons[1].buttonActive);
        sceneControllerScript.credit = 200;
        EngineHost.Frame();
        Press(sc.sellButtons[1]);
        Assert.True(EngineHost.RunUntil(() => ((towerInfo)sceneControllerScript.gridTower[PathSide]).attackNumber == 14, 2));
        Assert.Equal(0, sceneControllerScript.credit);

        sceneControllerScript.credit = 2000;
        SelectCell(PathSide);
        Press(sc.sellButtons[1]);
        Assert.True(EngineHost.RunUntil(() => ((towerInfo)sceneControllerScript.gridTower[PathSide]).attackNumber == 15, 2));

        // The top level cannot upgrade: its cost stands at 1,000,000, out of reach even then.
        sceneControllerScript.credit = 1000000;
        SelectCell(PathSide);
        EngineHost.Frame();
        Assert.False(sc.sellButtons[1].buttonActive);
        Assert.True(sc.sellButtons[0].buttonActive);
        Assert.Empty(EngineHost.exceptions);
    }
}
