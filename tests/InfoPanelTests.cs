// Info panel and menu buttons: hovering a menu button, a wave start, a tower and its sell
// button show their boxes typed out by typewriterText; menuButtonScript, customCursor.
using UnityEngine;
using Xunit;

public partial class MenuTests
{
    // A display box as the scene's prefab holds one: general info for the panel.
    static GameObject InfoBox(string title, string line2, string line3)
    {
        GameObject box = new GameObject(title + " box") { active = false };
        generalBox info = (generalBox)box.AddComponent(typeof(generalBox));
        info.description = title;
        info.line2 = line2;
        info.line3 = line3;
        return EngineHost.MakePrefab(box);
    }

    /// <summary>
    /// Reads the text now shown in each incoming typewriter field, in field order, so the tests can
    /// compare the panel against five expected strings, the title first.
    /// </summary>
    static string[] Typed() { return System.Array.ConvertAll(typewriterText.tt.fieldIn, t => t.text); }

    [Fact]
    public void HoveringAMenuButtonTypesItsBoxAndReleasingItSendsItsActionWithSounds()
    {
        StartGame();
        // The cursor starts at zero scale with a GUITexture; the check below expects its local
        // position to follow the mouse into viewport units.
        customCursor cursor = Build<customCursor>("Cursor", c => c.transform.localScale = Vector3.zero, typeof(GUITexture));
        mc.buttonSourceObject.active = true;
        menuButtonScript button = mc.mainMenuButton;
        button.action = "MainMenu";
        button.displayBox = InfoBox("Main menu", "Settings and help", "Esc");
        button.textureGraphics = (GUITexture)button.gameObject.AddComponent(typeof(GUITexture));
        // The button is centred at viewport (0.5, 0.05), the point the cursor check expects the
        // mouse (307, 38.4) to map to, so the mouse lands inside the button.
        button.transform.position = new Vector3(0.5f, 0.05f, 5);
        button.transform.localScale = new Vector3(0.2f, 0.05f, 1);

        // Hovering: highlight, the enter sound, the cursor at the mouse, the button's box typed out.
        EngineHost.SetMouse(307, 38.4f);
        EngineHost.Frame();
        Assert.True(menuControllerScript.mouseOverMenu);
        Assert.Equal(0.5f * menuButtonScript.highlightedColor, button.textureGraphics.color);
        // One AudioSource under the source object is the enter sound; the release adds the up
        // sound, giving two.
        Assert.Single(mc.buttonSourceObject.GetComponentsInChildren(typeof(AudioSource)));
        Assert.Equal(new Vector3(0.5f, 0.05f, 0), cursor.transform.localPosition);
        // The title types first, within one second; the extra 0.3 seconds lets the later lines
        // finish.
        Assert.True(EngineHost.RunUntil(() => Typed()[0] == "Main menu", 1));
        EngineHost.Run(0.3f);
        // A general box fills fields 0, 2 and 4 with the title, line2 and line3, and leaves 1 and
        // 3 blank.
        Assert.Equal(new[] { "Main menu", "", "Settings and help", "", "Esc" }, Typed());
        Assert.Equal(1f, typewriterText.tt.fieldInMaterial[0].color.a);

        // Press and release: the action is sent, with the up sound; leaving drops the box.
        EngineHost.PressButton("Fire1");
        EngineHost.Frame();
        Assert.Equal(0.5f * menuButtonScript.selectedColor, button.textureGraphics.color);
        EngineHost.ReleaseButton("Fire1");
        EngineHost.Frame();
        // The "MainMenu" action shows up as the menu object becoming active.
        Assert.True(mc.menuObject.active);
        Assert.Equal(2, mc.buttonSourceObject.GetComponentsInChildren(typeof(AudioSource)).Length);

        // Moving far below the button leaves its rectangle, which clears the shared display box
        // and deselects the button.
        EngineHost.SetMouse(307, 400);
        EngineHost.Frame();
        Assert.False(menuControllerScript.mouseOverMenu);
        Assert.Null(sceneControllerScript.buttonDisplayBox);
        Assert.Equal(0.5f * menuButtonScript.deselectedColor, button.textureGraphics.color);
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void AWaveStartTypesItsBoxWithTheEnemiesHpAndValueAndNarrowsALongName()
    {
        sceneControllerScript sc = StartGame();
        GameObject box = new GameObject("Wave box") { active = false };
        waveInfoBox info = (waveInfoBox)box.AddComponent(typeof(waveInfoBox));
        info.enemyName = "Circle bastoids of the deep";
        info.enemySpeed = "Slow";
        info.description = "Three in a ring";
        ((mazeInfoScript)sc.mazes[MazeGenerator.normalMazeIndex].GetComponent(typeof(mazeInfoScript))).waveList[0].displayBox = EngineHost.MakePrefab(box);
        LoadMaze(MazeGenerator.normalMazeIndex);
        Assert.True(EngineHost.RunUntil(() => Typed()[0] == info.enemyName, 5));
        Assert.Equal(new[] { info.enemyName, "HP: " + waveInfoBox.enemyHP, "Value: $" + waveInfoBox.enemyCredit, "Speed: Slow", "Three in a ring" }, Typed());
        // The 27-character name is 12 characters past the 15-character limit, so its scale is 1 -
        // 12 * 0.5 / 15 = 0.6.
        Assert.Equal(1 - 12 * 0.5f / 15, typewriterText.tt.nameTransformIn.localScale.x, 3);
    }

    [Fact]
    public void HoveringATowerTypesItsBoxAndItsSellButtonTheSalePrice()
    {
        sceneControllerScript sc = StartGame();
        LoadMaze(MazeGenerator.normalMazeIndex);
        int cell = 0;
        while (MazeGenerator.gridPath[cell] || MazeGenerator.gridEmpty[cell]) cell++;
        ((meleeButtonScript)sc.buyButtons[Turret].GetComponent(typeof(meleeButtonScript))).towerInformation.displayBox = InfoBox("Turret", "Damage 10", "Shoots the lead enemy");
        towerInfo tower = BuildTower(Turret, cell);
        Assert.NotNull(tower);
        Assert.True(EngineHost.RunUntil(() => Typed()[0] == "Turret", 2));

        // The tower's sell menu: hovering its sell button, as its relay passes the mouse on.
        SelectCell(cell);
        // The sell button is hovered through the relay that points at it, as the mouse would reach
        // it in play.
        foreach (buttonRelayScript relay in Object.FindObjectsOfType(typeof(buttonRelayScript)))
            if (relay.theButton == sc.sellButtons[0]) relay.SendMessage("OnMouseOver", null);
        Assert.True(EngineHost.RunUntil(() => Typed()[0].StartsWith("Sell"), 2));
        // The expected price is the tower's cost times the maze's sale ratio, rounded with
        // GameRounding as the panel shows it.
        float sale = Damage.towerCost[tower.attackNumber] * sceneControllerScript.mazeInfo.towerSaleRatio;
        Assert.Equal(new[] { "Sell tower for $" + RenteRa.GameRounding(sale), "", "This is 90% of its total value", "", "" }, Typed());
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TypewriterLeavesAFieldAloneWhenItsTextIsUnchangedAndNarrowsOnlyTitlesPastFifteenCharacters()
    {
        StartGame();
        typewriterText tt = typewriterText.tt;
        tt.DisplayWaveInfo("Twenty one characters", "10", "5", "Fast", "First");
        // Twenty-one characters is 6 past 15, so the title narrows to 1 - 6 * 0.5 / 15 = 0.8.
        Assert.Equal(0.8f, tt.nameTransformIn.localScale.x, 3);
        EngineHost.Run(0.1f);
        // Only the description changes, so the title gets no outgoing copy, while "First" moves
        // into the outgoing description field.
        tt.DisplayWaveInfo("Twenty one characters", "10", "5", "Fast", "Second");
        Assert.Equal("", tt.fieldOut[0].text);
        Assert.Equal("First", tt.fieldOut[4].text);
        EngineHost.Run(0.2f);
        // The title was left alone and stays fully opaque; the new description is still fading in.
        Assert.Equal(1f, tt.fieldInMaterial[0].color.a);
        Assert.InRange(tt.fieldInMaterial[4].color.a, 0.6f, 0.95f);

        // Exactly 15 characters is not past the limit, so the title keeps full scale, while the
        // outgoing copy keeps the 0.8 of the previous title.
        tt.DisplayGeneralInfo("Fifteen chars!!", "", "");
        Assert.Equal(1f, tt.nameTransformIn.localScale.x);
        Assert.Equal(0.8f, tt.nameTransformOut.localScale.x, 3);
    }
}
