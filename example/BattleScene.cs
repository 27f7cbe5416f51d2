using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 1: the battle. Two grids face each other along z (team A at the back, facing +z), the
/// camera looks down on both, and the placing UI, shop and end screens hang under "Canvas".
/// </summary>
public static class BattleScene
{
    /// <summary>Grid layout shared by NPCManager and LevelManager: 6 rows along x, 4 columns along z, 2 m cells.</summary>
    public const int Rows = 6, Columns = 4;
    public const float CellOffset = 2, CellOffsetZ = 2;
    public static readonly Vector3 GridAPosition = new Vector3(-5, 0, -13), GridBPosition = new Vector3(-5, 0, 7);
    public static readonly Vector3 CameraPosition = new Vector3(0, 29, -13.5f), CameraEuler = new Vector3(65, 0, 0);

    /// <summary>Per level: enemies as "grid B cell, character id, upgrade", the cash and the unit cap.</summary>
    static readonly string[][] LevelEnemies =
    {
        new[] { "4,0,0", "12,1,0", "20,0,0" },
        new[] { "0,1,0", "8,0,1", "12,2,0", "16,0,1", "21,3,0" },
        new[] { "4,12,0", "12,13,0", "20,1,1", "1,0,1", "9,8,0", "17,6,0", "13,7,0" },
    };
    static readonly int[] LevelCash = { 1000, 1500, 2500 };
    static readonly int[] LevelSpawnNumber = { 6, 8, 10 };
    public const int SandboxCap = 12;

    public static void Build()
    {
        var gameManager = Common.Core(out Transform pool, out GameObject hud);
        gameManager.Sandbox = Scenes.Sandbox;
        gameManager.CurrentLevel = Scenes.Level;

        var canvas = Common.Canvas();
        var placementControls = Common.Controls("PlacementControls", canvas);
        var battleControls = Common.Controls("BattleControls", canvas);

        // The camera: placement view first, CameraMovement takes over when the battle starts.
        var camera = Make("Main Camera", null, typeof(Camera), typeof(PlacementCamera), typeof(CameraMovement));
        camera.tag = "MainCamera";
        camera.transform.position = CameraPosition;
        camera.transform.rotation = Quaternion.Euler(CameraEuler);
        camera.Get<Camera>().fieldOfView = 60;
        var points = Make("CameraPoints", null).transform;
        var placement = camera.Get<PlacementCamera>();
        placement.StartPos = Point("PlacementStart", points, CameraPosition, CameraEuler);
        placement.Destination = Point("SpecialPosition", points, new Vector3(0, 16, -26), new Vector3(35, 0, 0));
        placement.Group = placementControls;
        placement.xMinLimit = -15; placement.xMaxLimit = 15;
        placement.yMinLimit = 8; placement.yMaxLimit = 40;
        placement.zMinLimit = -35; placement.zMaxLimit = 10;
        var movement = camera.Get<CameraMovement>();
        movement.StartPos = Point("BattleStart", points, new Vector3(0, 18, -24), new Vector3(40, 0, 0));
        movement.Parent = points;
        movement.Group = battleControls;
        movement.xMinLimit = -20; movement.xMaxLimit = 20;
        movement.yMinLimit = 4; movement.yMaxLimit = 40;
        movement.zMinLimit = -40; movement.zMaxLimit = 20;
        movement.shakeDuration = movement.shakeDurationMelee = 0.5f;
        movement.enabled = false;

        var gridA = Grid("GridA", "TeamA", GridAPosition);
        var gridB = Grid("GridB", "TeamB", GridBPosition);
        var teamA = Make("TeamAObjects", null).transform;
        var teamB = Make("TeamBObjects", null).transform;

        var m = Common.Manager(pool, hud, canvas, camera, battleControls);
        m.forMainMenu = false;
        m.GridA = gridA; m.ParentA = gridA;
        m.GridB = gridB; m.ParentB = gridB;
        m.Rows = Rows; m.Columns = Columns; m.CellOffset = CellOffset; m.CellOffsetZ = CellOffsetZ;
        m.Cam = placement;
        m.CamMove = movement;
        m.Center = Make("Center", null).transform;
        m.info.InButton.Get<Button>().onClick.AddListener(m.MoveIn);
        m.info.OutButton.Get<Button>().onClick.AddListener(m.MoveOut);

        // The stats panel of the picked unit, sliding in and out.
        var specPanel = Panel("Specification", canvas);
        var spec = specPanel.AddComponent<ShowSpecificationOfArmyMan>();
        spec.damage = Label("Damage", specPanel.transform, "0");
        spec.speed = Label("Speed", specPanel.transform, "0");
        spec.health = Label("Health", specPanel.transform, "0");
        spec.damageRate = Label("DamageRate", specPanel.transform, "0");
        m.SpecificationInOut = PopUp("Spec", canvas, "", specPanel);
        // The button that shows moves the panel and hands over to the other one, as NPCSpawner.ClearScreen does.
        GameObject specIn = m.SpecificationInOut.InButton, specOut = m.SpecificationInOut.OutButton.Inactive();
        specIn.Get<Button>().onClick.AddListener(() => { m.SpecificationMoveOut(); specIn.SetActive(false); specOut.SetActive(true); });
        specOut.Get<Button>().onClick.AddListener(() => { m.SpecificationMoveIn(); specOut.SetActive(false); specIn.SetActive(true); });

        // The placing UI, hidden when the battle starts.
        var placing = UiObject("PlacingUI", canvas, typeof(ActiveDeactiveBattleStarted));
        var shop = Shop(placing.transform, spec, m.Locked.PopUp);
        m.Play = Button("Play", placing.transform, "开战", m.StartBattle).gameObject;
        // The pause button (shown once the battle starts) swaps with its panel and back.
        var pause = Button("Pause", canvas, "II").gameObject;
        var pauseSwap = pause.AddComponent<ActiveDeactiveObjects>();
        var pausePanel = Panel("PausePanel", canvas, false);
        pause.GetComponent<Button>().onClick.AddListener(() => pauseSwap.ShowPanel(pausePanel));
        Button("ResumeButton", pausePanel.transform, "继续", () => pauseSwap.HidePanel(pausePanel));
        m.Pause = pause.Inactive();

        var tutorial = UiObject("Tutorial", canvas, typeof(GameTutorial)).Get<GameTutorial>();
        tutorial.Instructions = new[]
        {
            Label("Instruction0", tutorial.transform, "选择士兵").gameObject,
            Label("Instruction1", tutorial.transform, "点击格子放置").gameObject.Inactive(),
            Label("Instruction2", tutorial.transform, "点击开战").gameObject.Inactive(),
        };
        m.Reference = placing.Get<ActiveDeactiveBattleStarted>();
        m.Reference.BattlePanel = new[] { placing, specPanel, tutorial.gameObject };

        var spawner = Make("NPCSpawner", null, typeof(NPCSpawner)).Get<NPCSpawner>();
        spawner.Placing = Scenes.Placing;
        spawner.TeamAObjects = teamA;
        spawner.TeamBObjects = teamB;
        spawner.sandboxNumberTeamA = SandboxCap;
        spawner.sandboxNumberTeamB = SandboxCap;
        spawner.offset = new Vector3(0, 2, 0);   // as LevelManager places its enemies
        // Cells are on the ground layer; on one plane a press may also land on a unit (10, 11) to
        // remove it. With cells the units stay out of the mask, so a press on an occupied cell reaches it.
        int mask = 1 << Scenes.GroundLayer;
        if (Scenes.Placing == NPCSpawner.PlacingType.OnePlane) mask |= 1 << Scenes.TeamALayer | 1 << Scenes.TeamBLayer;
        spawner.Mask = mask;
        spawner.LevelSpawnNumber = LevelSpawnNumber;
        spawner.LevelCash = LevelCash;
        spawner.FullPanel = shop;
        var stats = UiObject("TeamStats", placing.transform).transform;
        spawner.TeamA_Price = Label("TeamA_Price", stats, "0");
        spawner.TeamA_Members = Label("TeamA_Members", stats, "0/0");
        spawner.TeamB_Price = Label("TeamB_Price", stats, "0");
        spawner.TeamB_Members = Label("TeamB_Members", stats, "0/0");
        var track = UiObject("SandboxModeTeamsTrack", placing.transform);
        spawner.SandboxModeTeamsTrack = track;
        spawner.SandboxModeTeamA = UiObject("SandboxModeTeamA", track.transform);
        track.SetActive(false);
        spawner.InstructionForSandBox = Label("InstructionForSandBox", placing.transform, "LEVEL " + Scenes.Level);
        var addRemove = Button("AddRemoveButton", placing.transform, "", spawner.ToggleAdd);
        spawner.AddRemoveButton = addRemove.GetComponent<Image>();
        spawner.AddRemoveButton.sprite = Prefabs.Remove;
        spawner.Place = Prefabs.Place;
        spawner.Remove = Prefabs.Remove;
        Button("RemoveAllButton", placing.transform, "全部移除", spawner.RemoveAll);
        spawner.Specification = specPanel;
        spawner.InButton = Button("ShopInButton", placing.transform, ">").gameObject;
        spawner.OutButton = Button("ShopOutButton", placing.transform, "<").gameObject.Inactive();
        spawner.Info = m.info;

        var levels = Make("LevelManager", null, typeof(LevelManager)).Get<LevelManager>();
        levels.DelimiterChars = new[] { ',' };
        levels.GridB = gridB.transform;
        levels.ParentTeamB = teamB;
        levels.Levels = new LevelManager.TotalLevels[LevelEnemies.Length];
        for (int i = 0; i < LevelEnemies.Length; i++)
            levels.Levels[i] = new LevelManager.TotalLevels { LevelNo = (i + 1).ToString(), Levels = LevelEnemies[i] };
        levels.Rows = Rows; levels.Columns = Columns; levels.CellOffset = CellOffset; levels.CellOffsetZ = CellOffsetZ;
        levels.Cell = Prefabs.Cell;
        levels.TeamAM1 = Prefabs.TeamAM1;
        levels.TeamAM2 = Prefabs.TeamAM2;
        levels.ParentA = gridA;
        levels.ParentB = gridB;
    }

    /// <summary>
    /// A team's ground: cells are generated under it (they take its tag and layer); its own collider,
    /// just under the cells, is the plane that OnePlane placing presses on.
    /// </summary>
    static GameObject Grid(string name, string tag, Vector3 position)
    {
        var grid = Make(name, null, position, typeof(BoxCollider));
        grid.tag = tag;
        grid.layer = Scenes.GroundLayer;
        float x = (Rows - 1) * CellOffset, z = (Columns - 1) * CellOffsetZ;
        Box(grid, new Vector3(x / 2, -0.15f, z / 2), new Vector3(x + 1, 0.1f, z + 1));
        return grid;
    }

    /// <summary>
    /// The shop (NPCSpawner's FullPanel): category tabs, one InstantiateButtons panel per
    /// CharacterTypes, and the class buttons of ClassContainer.
    /// </summary>
    static GameObject Shop(Transform parent, ShowSpecificationOfArmyMan spec, GameObject locked)
    {
        var shop = Panel("Shop", parent);
        var manager = shop.AddComponent<ButtonsInstantiateManager>();
        var classes = shop.AddComponent<ClassContainer>();
        var tabs = UiObject("Tabs", shop.transform, typeof(ArmySelection));
        var army = tabs.Get<ArmySelection>();
        army.HighlightedImage = UiObject("HighlightedImage", tabs.transform, typeof(Image));

        var types = (CharacterTypes[])System.Enum.GetValues(typeof(CharacterTypes));
        var panels = new InstantiateButtons[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var panel = UiObject(types[i] + "Panel", shop.transform, typeof(InstantiateButtons));
            panels[i] = panel.Get<InstantiateButtons>();
            panels[i].type = types[i];
            panels[i].Prefab = Prefabs.ShopButton;
            panels[i].index = new List<int>();
            Button(types[i] + "Tab", tabs.transform, types[i].ToString(), () => { army.ShowClass(panel); army.SwitchHighlighted(); });
        }
        army.armyClass = System.Array.ConvertAll(panels, p => p.gameObject);
        manager.AllPanels = panels;
        manager.specification = spec;
        manager.Locked = locked;

        var classRow = UiObject("ClassButtons", shop.transform).transform;
        classes.ClassButtons = new List<Button>();
        for (int i = 0; i < 4; i++) classes.ClassButtons.Add(Button("Class" + i, classRow, Prefabs.Specs[i].Name));
        classes.specification = spec;
        classes.SetListener();
        return shop;
    }
}
