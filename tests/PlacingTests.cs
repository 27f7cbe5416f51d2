/*
 * Drives the battle scene through EngineHost: each test sets saved progress or Scenes flags, loads
 * the battle, chooses a shop button, then drags or presses over grid cells. The results are
 * checked in the HUD cash and member labels, in each CellInfo's occupied flag, in the children of
 * TeamAObjects and TeamBObjects, and in NPCManager's team lists. NewPlayer wipes the save and
 * restarts, so SaveData starts from defaults. Tests then edit SaveData.Instance between NewPlayer
 * and LoadBattle, so the battle scene reads those edits. Drag, Press and ScreenPoint are inherited
 * from SceneTest.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

/// <summary>
/// The battle scene's shop, the choice of a unit, placing units on the grid, and the level's setup
/// (jobs 3, 4, 5 and 6; issue 8's aircraft on a cell and placing on one plane).
/// </summary>
public class PlacingTests : SceneTest
{
    /// <summary>A new player on this device: no save, the program started afresh, the team picked in the menu.</summary>
    void NewPlayer(bool police)
    {
        // The save file is removed before Restart, so the fresh start finds no earlier progress to
        // read back.
        File.Delete(Path.Combine(Application.persistentDataPath, "SaveData.json"));
        Restart();
        EngineHost.LoadScene(0);
        // The team is set by calling SetTeam directly instead of clicking. Passing police as true
        // makes the shop show each character's IconTeamA, and passing false shows IconTeamB.
        Find<TeamSelection>("TeamSelection").SetTeam(police);
    }

    static void LoadBattle()
    {
        // Three frames run after the load so the grids, shop buttons and level enemies exist
        // before any test reads them.
        EngineHost.LoadScene(1);
        EngineHost.Frames(3);
    }

    /// <summary>
    /// A panel's buttons are its children in shop order. Counting across the panels in order gives
    /// the character id, so SquadPanel holds ids 0 to 3 and SpecialPanel 2 is id 6.
    /// </summary>
    static Transform ShopButton(string panel, int i) => GameObject.Find(panel).transform.GetChild(i);

    static void Choose(string panel, int i) => EngineHost.Click(ShopButton(panel, i).GetComponent<Button>());

    /// <summary>A grid's shown cells (grid B also holds LevelManager's hidden copies).</summary>
    static Transform[] Cells(GameObject grid) =>
        Enumerable.Range(0, grid.transform.childCount).Select(grid.transform.GetChild).Where(c => c.gameObject.activeSelf).ToArray();

    /// <summary>
    /// Checks one side's two HUD texts. For example, two Tanks at 450 bought from 1000 cash give
    /// "100" and "2/6".
    /// </summary>
    static void Labels(string teamPrice, string price, string teamMembers, string members)
    {
        Assert.Equal(price, Find<Text>(teamPrice).text);
        Assert.Equal(members, Find<Text>(teamMembers).text);
    }

    /// <summary>
    /// Reads the flag CellInfo keeps rather than looking for a unit over the cell, so it reports
    /// what the spawner recorded.
    /// </summary>
    static bool Occupied(Transform cell) => cell.GetComponent<CellInfo>().GetBoolOccupied();

    static Transform[] Units(string parent)
    {
        var t = GameObject.Find(parent).transform;
        // Every child counts, active or not; placed and spawned units are parented under their
        // team's object.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
    }

    /// <summary>
    /// Fails on any logged line containing "Exception", so errors Unity only logs, without throwing
    /// into the test, still fail it.
    /// </summary>
    static void NoException() => Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Exception"));

    [Fact]
    public void ShopShowsAButtonPerCharacterWithTheSavedTeamsIconAndPriceAndLockedEpics()
    {
        NewPlayer(police: false);
        // These edits come after NewPlayer and before LoadBattle, so the shop built on load
        // reflects them.
        SaveData.Instance.CharacterIDs[5].UpgradeID = 2;      // Lancer bought up to level 2
        SaveData.Instance.EpicCharacters[1].Unlock = true;    // Battleship unlocked, Titan not
        LoadBattle();

        var meta = GameMeta.GetMetaList();
        // Expected price labels in shop order. The first epic is still locked, so its slot shows
        // the locked label instead of a price.
        var prices = new[]
        {
            ("SquadPanel", new[] { "100", "80", "150", "180" }),
            ("SpecialPanel", new[] { "120", "308", "200", "350" }),
            ("AirPanel", new[] { "300", "280", "400", "320" }),
            ("VehiclePanel", new[] { "250", "450", "350", "380" }),
            ("EpicPanel", new[] { "锁定", "700" }),
        };
        int id = 0;
        foreach (var (panel, texts) in prices)
        {
            Assert.Equal(texts.Length, GameObject.Find(panel).transform.childCount);
            // id advances across all panels, so each button's characterId must equal its overall
            // position in the meta list.
            for (int i = 0; i < texts.Length; i++, id++)
            {
                var button = ShopButton(panel, i).GetComponent<ShowImageOnButtons>();
                Assert.Equal(id, button.characterId);
                Assert.Same(meta[id].IconTeamB, button.img.sprite);
                Assert.Equal(texts[i], button.PriceTextBox.text);
            }
        }
        // After the loop, id equals the number of buttons, so each meta entry has exactly one
        // button: 4 panels of 4, plus 2 epics, gives 18.
        Assert.Equal(meta.Count, id);

        // The police side shows its own icons, for regular and epic characters alike.
        NewPlayer(police: true);
        // NewPlayer wipes the save again, so the Lancer upgrade and the Battleship unlock made
        // above no longer apply here.
        LoadBattle();
        Assert.Same(GameMeta.GetMetaList()[0].IconTeamA, ShopButton("SquadPanel", 0).GetComponent<ShowImageOnButtons>().img.sprite);
        // Meta entry 16 is the first epic, and it fills slot 0 of EpicPanel.
        Assert.Same(GameMeta.GetMetaList()[16].IconTeamA, ShopButton("EpicPanel", 0).GetComponent<ShowImageOnButtons>().img.sprite);
        NoException();
    }

    [Fact]
    public void ChoosingAUnitShowsItsStatsAndHandsItToTheGameManagerButALockedEpicShowsThePopUp()
    {
        NewPlayer(police: true);
        SaveData.Instance.CharacterIDs[6].UpgradeID = 1;      // Sniper at level 1
        SaveData.Instance.EpicCharacters[1].Unlock = true;    // Battleship unlocked
        LoadBattle();
        var spec = Find<ShowSpecificationOfArmyMan>("Specification");
        var gm = GameManager.Instance;
        var meta = GameMeta.GetMetaList();
        var steps = Find<GameTutorial>("Tutorial").Instructions;

        // Sniper is id 6 at its saved level 1, priced 240. The stats come from Upgrades[1], and
        // the police side gets PrefabTeamA.
        Choose("SpecialPanel", 2);   // Sniper
        Assert.True(spec.gameObject.activeSelf);
        Assert.Equal(new[] { "42", "4", "100", "7.2" }, new[] { spec.damage.text, spec.speed.text, spec.health.text, spec.damageRate.text });
        Assert.Same(meta[6].PrefabTeamA, gm.Prefab_to_Instantiate);
        Assert.Equal("Sniper", gm.MetaOfPlayer.CharacterName);
        Assert.Same(meta[6].Upgrades[1], gm.MetaOfPlayer.CharacterAttributes);
        Assert.Equal((6, 1, 240), (gm.characterId, gm.UpgradeId, gm.PriceOfObjectToInstantiate));
        // After a unit is chosen, only the tutorial's second instruction is showing.
        Assert.Equal(new[] { false, true, false }, steps.Select(s => s.activeSelf));

        // A locked epic: the locked pop-up instead of its stats, and the choice stays.
        Choose("EpicPanel", 0);      // Titan, locked
        var locked = NPCManager.Instance.Locked.PopUp;
        Assert.True(locked.activeSelf);
        Assert.Equal("锁定", locked.transform.GetChild(0).GetComponent<Text>().text);
        Assert.False(spec.gameObject.activeSelf);
        // The locked epic does not replace the earlier choice, so the GameManager still holds id
        // 6.
        Assert.Equal(6, gm.characterId);

        // An unlocked epic is chosen like any other unit.
        Choose("EpicPanel", 1);      // Battleship
        Assert.False(locked.activeSelf);
        Assert.True(spec.gameObject.activeSelf);
        Assert.Equal(new[] { "10", "500" }, new[] { spec.damage.text, spec.health.text });
        Assert.Same(meta[17].PrefabTeamA, gm.Prefab_to_Instantiate);
        // The Battleship is id 17 at upgrade 0, and its price of 700 matches its shop label.
        Assert.Equal((17, 0, 700), (gm.characterId, gm.UpgradeId, gm.PriceOfObjectToInstantiate));
        NoException();
    }

    [Fact]
    public void ShopTabsShowOnePanelAndMoveTheHighlightAndClassButtonsChooseTheirSavedCharacter()
    {
        NewPlayer(police: false);
        SaveData.Instance.CharacterIDs[2].UpgradeID = 2;      // Grenadier at level 2
        LoadBattle();
        var army = Find<ArmySelection>("Tabs");

        // AirTab is clicked first and SquadTab second, so the check shows the panel and the
        // highlight moving back as well as away.
        foreach (var tab in new[] { "AirTab", "SquadTab" })
        {
            var button = Find<Button>(tab);
            EngineHost.Click(button);
            // A panel's name follows from its tab's name; for example, "AirTab" gives "AirPanel".
            string panel = tab.Replace("Tab", "Panel");
            Assert.Equal(new[] { panel }, army.armyClass.Where(p => p.activeSelf).Select(p => p.name));
            Assert.Same(button.transform, army.HighlightedImage.transform.parent);
            // The highlight is reparented to the clicked tab with a zero local position, so it
            // sits exactly on that tab.
            Assert.Equal(Vector3.zero, army.HighlightedImage.GetComponent<RectTransform>().localPosition);
        }

        // Class2 chooses character 2 at its saved upgrade 2, priced 210. This non-police player
        // gets PrefabTeamB.
        EngineHost.Click(Find<Button>("Class2"));
        var spec = Find<ShowSpecificationOfArmyMan>("Specification");
        Assert.Equal(new[] { "28", "165" }, new[] { spec.damage.text, spec.health.text });
        Assert.Same(GameMeta.GetMetaList()[2].PrefabTeamB, GameManager.Instance.Prefab_to_Instantiate);
        Assert.Equal((2, 2, 210), (GameManager.Instance.characterId, GameManager.Instance.UpgradeId, GameManager.Instance.PriceOfObjectToInstantiate));
        NoException();
    }

    [Fact]
    public void DraggingOverCellsPlacesUntilTheCashOrTheCapRunsOutAndPressingAUnitRemovesAndRefundsIt()
    {
        // Without NewPlayer or Scenes flags, the battle opens as level 1 with 1000 cash and a cap
        // of 6.
        LoadBattle();   // level 1: 1000 cash, 6 units
        var cells = Cells(NPCManager.Instance.GridA);
        Labels("TeamA_Price", "1000", "TeamA_Members", "0/6");

        Choose("VehiclePanel", 1);   // Tank, 450
        // Tanks at 450 take the cash from 1000 to 550 to 100. At 100 the third cell is refused for
        // want of cash.
        Drag(cells[0], cells[1], cells[2]);
        Assert.Equal(new[] { true, true, false }, cells.Take(3).Select(Occupied));
        Labels("TeamA_Price", "100", "TeamA_Members", "2/6");
        var tank = cells[0].GetComponent<CellInfo>().GetObjectOccupied().transform;
        Assert.Equal("Tank", tank.name);
        Assert.Same(GameObject.Find("TeamAObjects").transform, tank.parent);
        // A ground unit stands 2 units above its cell.
        Assert.Equal(cells[0].position + new Vector3(0, 2, 0), tank.position);
        var npc = tank.GetComponent<NPCBehaviour>();
        // The Tank sits at VehiclePanel index 1, which is id 12 + 1 = 13.
        Assert.Equal((NPCTeams.TeamA, 13, 400f, 30f), (npc.Team, npc.CharacterId, npc.Health, npc.Damage));
        // Team A units go on layer 10 and team B units on layer 11, as the sandbox test checks.
        Assert.Equal(10, tank.gameObject.layer);

        // A press on an occupied cell removes its unit and gives its price back.
        Drag(cells[0]);
        Assert.False(Occupied(cells[0]));
        Assert.Single(Units("TeamAObjects"));
        // Removing the Tank refunds its 450, so the cash goes from 100 to 550.
        Labels("TeamA_Price", "550", "TeamA_Members", "1/6");

        Choose("SquadPanel", 0);     // Rifleman, 100
        // Five Riflemen take the cash from 550 to 50 and the members to 6/6. Here both the cap and
        // the cash stop the sixth cell.
        Drag(cells.Skip(3).Take(8).ToArray());
        Assert.Equal(new[] { true, true, true, true, true, false, false, false }, cells.Skip(3).Take(8).Select(Occupied));
        Labels("TeamA_Price", "50", "TeamA_Members", "6/6");
        Assert.Equal(6, NPCManager.Instance.TeamA_NPCManager.Count);

        EngineHost.Click(Find<Button>("RemoveAllButton"));
        // One frame passes after the click before labels, children and cells are checked.
        EngineHost.Frame();
        Labels("TeamA_Price", "1000", "TeamA_Members", "0/6");
        Assert.Empty(Units("TeamAObjects"));
        Assert.Empty(NPCManager.Instance.TeamA_NPCManager);
        Assert.DoesNotContain(cells, Occupied);

        // A release with the pointer off the window, over nothing, ends the drag: passing over a cell then places nothing.
        EngineHost.Press(ScreenPoint(cells[0].position));
        EngineHost.Frame();
        EngineHost.Release(ScreenPoint(new Vector3(0, 60, 60)));
        EngineHost.Frame();
        EngineHost.MoveMouse(ScreenPoint(cells[1].position));
        EngineHost.Frames(2);
        // The press alone placed the unit on cell 0, and cell 1 stays empty.
        Assert.Equal(new[] { true, false }, cells.Take(2).Select(Occupied));
        NoException();
    }

    [Fact]
    public void SandboxStartsEmptyAndPlacesBothTeamsUpToTheirCaps()
    {
        // The flag is set before loading, so the scene opens with grid B shown, no enemies, and
        // both sides at 0 cash and a cap of 12.
        Scenes.Sandbox = true;
        LoadBattle();
        var m = NPCManager.Instance;
        Assert.True(m.GridB.activeSelf);
        Assert.Empty(Units("TeamBObjects"));
        Assert.Equal("沙盒模式", Find<Text>("InstructionForSandBox").text);
        Labels("TeamA_Price", "0", "TeamA_Members", "0/12");
        Labels("TeamB_Price", "0", "TeamB_Members", "0/12");
        var a = Cells(m.GridA);
        var b = Cells(m.GridB);
        Assert.Equal(24, b.Length);

        Choose("SquadPanel", 1);     // Brawler, 80
        Drag(a);
        Assert.Equal(12, a.Count(Occupied));
        // In sandbox the price label adds up what is placed instead of counting down: 12 Brawlers
        // at 80 make 960.
        Labels("TeamA_Price", "960", "TeamA_Members", "12/12");

        // The same chosen Brawler, dragged over grid B, becomes a team B unit with id 1.
        Drag(b[0], b[1]);
        var units = Units("TeamBObjects");
        Assert.Equal(2, units.Length);
        foreach (var unit in units)
        {
            Assert.Equal((NPCTeams.TeamB, 1), (unit.GetComponent<NPCBehaviour>().Team, unit.GetComponent<NPCBehaviour>().CharacterId));
            Assert.Equal(11, unit.gameObject.layer);
        }
        Labels("TeamB_Price", "160", "TeamB_Members", "2/12");
        Assert.Equal(2, m.TeamB_NPCManager.Count);

        Drag(b[0]);
        Assert.Single(Units("TeamBObjects"));
        // Removing from grid B takes that side's total down by 80, from 160 to 80. Team A is
        // untouched until its own cell is pressed, which takes 960 to 880.
        Labels("TeamB_Price", "80", "TeamB_Members", "1/12");
        Drag(a[0]);
        Labels("TeamA_Price", "880", "TeamA_Members", "11/12");

        EngineHost.Click(Find<Button>("RemoveAllButton"));
        EngineHost.Frame();
        Assert.Empty(Units("TeamAObjects"));
        Assert.Empty(Units("TeamBObjects"));
        Labels("TeamA_Price", "0", "TeamA_Members", "0/12");
        Labels("TeamB_Price", "0", "TeamB_Members", "0/12");
        Assert.DoesNotContain(a.Concat(b), Occupied);
        NoException();
    }

    [Fact]
    public void NothingIsPlacedBeforeAUnitIsChosenOrWhileTheUiIsToggledOff()
    {
        LoadBattle();
        var cells = Cells(NPCManager.Instance.GridA);
        var spawner = NPCSpawner.Instance;

        Drag(cells[0]);
        Assert.False(Occupied(cells[0]));

        Choose("SquadPanel", 0);
        var button = ShopButton("SquadPanel", 0).GetComponent<ShowImageOnButtons>();
        button.ToogleUI();
        Drag(cells[0]);
        Assert.False(Occupied(cells[0]));
        Labels("TeamA_Price", "1000", "TeamA_Members", "0/6");

        button.ToogleUI();
        // The add / remove button only swaps its picture.
        EngineHost.Click(Find<Button>("AddRemoveButton"));
        Assert.Same(spawner.Place, spawner.AddRemoveButton.sprite);
        EngineHost.Click(Find<Button>("AddRemoveButton"));
        Assert.Same(spawner.Remove, spawner.AddRemoveButton.sprite);
        Drag(cells[0]);
        Assert.True(Occupied(cells[0]));
        Labels("TeamA_Price", "900", "TeamA_Members", "1/6");
        NoException();
    }

    [Fact]
    public void ALevelSetsUpCheckeredGridsItsEnemiesOnGridBWithTheirLevelsStatsAndItsCashAndCap()
    {
        // Each tuple gives a grid B shown-cell index, a character id and an upgrade, in the order
        // the units are spawned.
        var enemies = new[] { (0, 1, 0), (8, 0, 1), (12, 2, 0), (16, 0, 1), (21, 3, 0) };   // level 2: cell, character, upgrade
        foreach (bool police in new[] { true, false })
        {
            NewPlayer(police);
            // The level is set after NewPlayer and before loading, and level 2 brings 1500 cash
            // and a cap of 8.
            Scenes.Level = 2;
            LoadBattle();
            var m = NPCManager.Instance;
            var meta = GameMeta.GetMetaList();

            foreach (var grid in new[] { m.GridA, m.GridB })
            {
                var cells = Cells(grid);
                Assert.Equal(24, cells.Length);
                foreach (var cell in cells)
                {
                    // Cells stand 2 apart, so halving gives whole grid coordinates. An odd sum
                    // takes TeamAM1; for example, (2,0,4) halves to 1 + 2 = 3, which is odd.
                    Vector3 p = cell.localPosition / 2;
                    var expected = ((int)(p.x + p.z)) % 2 == 1 ? m.TeamAM1 : m.TeamAM2;
                    Assert.Same(expected, cell.GetComponent<MeshRenderer>().sharedMaterial);
                }
            }
            // Grid B is hidden outside sandbox. Cells tests each child's activeSelf, so its 24
            // cells are still counted above.
            Assert.False(m.GridB.activeSelf);

            var units = Units("TeamBObjects");
            Assert.Equal(enemies.Length, units.Length);
            var gridB = Cells(m.GridB);
            for (int i = 0; i < units.Length; i++)
            {
                var (cell, id, up) = enemies[i];
                // Enemies use the other side's prefab, so a police player faces PrefabTeamB units.
                var prefab = police ? meta[id].PrefabTeamB : meta[id].PrefabTeamA;
                // Unity's Instantiate names each copy after its prefab with "(Clone)" added.
                Assert.Equal(prefab.name + "(Clone)", units[i].name);
                // Enemies stand 2 above their cell, like placed units.
                Assert.Equal(gridB[cell].position + Vector3.up * 2, units[i].position);
                var npc = units[i].GetComponent<NPCBehaviour>();
                var stats = meta[id].Upgrades[up];
                Assert.Equal((NPCTeams.TeamB, id, up), (npc.Team, npc.CharacterId, npc.UpgradeId));
                // (the unit's start halves its squared attack range)
                Assert.Equal((stats.Health, stats.Damage, stats.AttackRange / 2, stats.AttackDelay), (npc.Health, npc.Damage, npc.AttackRange, npc.AttackDelay));
                Assert.Equal(stats.Speed, units[i].GetComponent<NPCMovement>().MoveSpeed);
                Assert.Equal(11, units[i].gameObject.layer);
            }
            Assert.Equal(enemies.Length, m.TeamB_NPCManager.Count);
            Assert.Empty(m.TeamA_NPCManager);

            Labels("TeamA_Price", "1500", "TeamA_Members", "0/8");
            // Outside sandbox no team B price text exists at all.
            Assert.Null(GameObject.Find("TeamB_Price"));
            Assert.Equal("关卡 2", Find<Text>("InstructionForSandBox").text);
            NoException();
        }

        // Cells 1 apart along z still make four columns a row.
        EngineHost.LoadScene(1);
        // The offset is set after the load but before any frame runs, so the grid built in those
        // frames uses spacing 1. That gives four distinct z values for the 24 cells.
        NPCManager.Instance.CellOffsetZ = 1;
        EngineHost.Frames(3);
        Assert.Equal(new[] { 0f, 1, 2, 3 }, Cells(NPCManager.Instance.GridA).Select(c => c.localPosition.z).Distinct().Order());
        Assert.Equal(24, Cells(NPCManager.Instance.GridA).Length);
        // A level scene whose manager has no grid B still gets the level's enemies.
        EngineHost.LoadScene(1);
        // Grid B is cleared before the scene's first frame, and the five enemies of level 2 still
        // appear.
        NPCManager.Instance.GridB = null;
        EngineHost.Frames(3);
        Assert.Equal(enemies.Length, Units("TeamBObjects").Length);
        NoException();
    }

    [Fact]
    public void AnAircraftPlacedOnACellStandsEightUnitsAboveItWithoutGravity()
    {
        LoadBattle();
        // Index 5 is an arbitrary shown cell of grid A.
        var cell = Cells(NPCManager.Instance.GridA)[5];
        Choose("AirPanel", 0);       // Fighter
        Drag(cell);
        var plane = cell.GetComponent<CellInfo>().GetObjectOccupied();
        Assert.Equal("Fighter", plane.name);
        // An aircraft adds 8 to the usual 2 above its cell.
        Assert.Equal(cell.position + new Vector3(0, 2 + 8, 0), plane.transform.position);
        Assert.False(plane.GetComponent<Rigidbody>().useGravity);
        EngineHost.Frames(20);
        // Twenty frames later its height is unchanged, as it has no gravity.
        Assert.Equal(cell.position.y + 10, plane.transform.position.y);

        // So does one placed on grid B in sandbox.
        Scenes.Sandbox = true;
        // Sandbox is set again before this second load, so grid B is open for placing.
        LoadBattle();
        cell = Cells(NPCManager.Instance.GridB)[5];
        Choose("AirPanel", 0);
        Drag(cell);
        plane = cell.GetComponent<CellInfo>().GetObjectOccupied();
        Assert.Equal(cell.position + new Vector3(0, 2 + 8, 0), plane.transform.position);
        Assert.False(plane.GetComponent<Rigidbody>().useGravity);
        NoException();
    }

    [Fact]
    public void OnOnePlaneAClickOnTheTeamsGroundPlacesAUnitAndAClickOnItRemovesIt()
    {
        // In one-plane mode grid A still has its 24 cells, but none of them is shown.
        Scenes.Placing = NPCSpawner.PlacingType.OnePlane;
        LoadBattle();
        var m = NPCManager.Instance;
        Assert.Equal(24, m.GridA.transform.childCount);
        Assert.Empty(Cells(m.GridA));   // the cells are hidden in this mode

        Choose("SquadPanel", 0);     // Rifleman, 100
        var spot = m.GridA.transform.position + new Vector3(5, -0.1f, 3);
        EngineHost.Press(ScreenPoint(spot));
        EngineHost.Frames(2);
        var unit = Assert.Single(Units("TeamAObjects"));
        Assert.Equal("Rifleman", unit.name);
        // The unit stands 1.5 above the pressed ground point, within 0.01.
        Assert.True((spot + Vector3.up * 1.5f - unit.position).magnitude < 0.01f, unit.position.ToString());
        Assert.Equal(NPCTeams.TeamA, unit.GetComponent<NPCBehaviour>().Team);
        Labels("TeamA_Price", "900", "TeamA_Members", "1/6");

        // A click on the level's enemy leaves it.
        EngineHost.Press(ScreenPoint(Units("TeamBObjects")[0].position));
        EngineHost.Frames(2);
        // Level 1 spawns three enemies, and the press leaves all three.
        Assert.Equal(3, Units("TeamBObjects").Length);

        // With the Brawler (80) chosen, removing the Rifleman gives back the Rifleman's 100.
        Choose("SquadPanel", 1);
        EngineHost.Press(ScreenPoint(spot + new Vector3(4, 0, 0)));
        EngineHost.Frames(2);
        // The Brawler costs 80, so the cash goes from 900 to 820.
        Labels("TeamA_Price", "820", "TeamA_Members", "2/6");
        EngineHost.Press(ScreenPoint(unit.position));
        EngineHost.Frames(2);
        Assert.Equal("Brawler", Assert.Single(Units("TeamAObjects")).name);
        Assert.Single(m.TeamA_NPCManager);
        // The refund is the removed unit's own price, not the chosen unit's: 820 + 100 = 920.
        Labels("TeamA_Price", "920", "TeamA_Members", "1/6");
        NoException();
    }
}
