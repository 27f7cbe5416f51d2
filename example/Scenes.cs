using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using static Build;

/*
 * The game's two scenes, built in code as Unity's scene files would hold them.
 *
 * Both scenes: "Main Camera", "EventSystem", "GameMeta", "GameManager", "PoolManager" (SpawnPool
 *   "Projectiles"), "HudSystem" (HUDManager), "Ground" (layer 8), "Terrain" (layer 31), "Audio",
 *   "NPCManager", "Canvas", "ActionCam" (inactive; child "ActionCamera"), under the canvas
 *   "BattleCompleted" and "BattleLoose" (inactive end panels), "CurrentTeamA", "CurrentTeamB",
 *   "InfoPopUp", "Locked".
 * Scene 0, main menu: "MenuUnits" (units of both teams: "Brawler_A", "Brawler_B", "Rifleman_A",
 *   "Rifleman_B", "Machine Gunner_A", "Sniper_A", "Gunboat_B" with child "PlaneParking",
 *   "ParkedPlane"), "TeamSelection", "GraphicsSettings" ("QualitySlider", "PostProcessingToggle"),
 *   "UpgradeCharacters" ("UpgradeList", "GemsText"), "MainPanel"/"CreditsPanel" (ActiveDeactiveObjects),
 *   "AndroidDump" (texts and buttons for ShowImageOnButtons.showText/showButton), "PurchaseController",
 *   "LeaderBoard", "Analytics", and last "StartFightForMainMenu".
 * Scene 1, battle: "GridA"/"GridB" (tagged TeamA/TeamB, layer 8; cells are their children),
 *   "TeamAObjects", "TeamBObjects", "NPCSpawner", "LevelManager", "Center", and under "Canvas":
 *   "PlacingUI" (ActiveDeactiveBattleStarted) holding "Shop" (ButtonsInstantiateManager, ClassContainer;
 *   the NPCSpawner's FullPanel) with "Tabs" (ArmySelection; "SquadTab"...) and the panels "SquadPanel",
 *   "SpecialPanel", "AirPanel", "VehiclePanel", "EpicPanel" (InstantiateButtons), "ClassButtons",
 *   "TeamA_Price", "TeamA_Members", "TeamB_Price", "TeamB_Members", "InstructionForSandBox",
 *   "AddRemoveButton", "RemoveAllButton", "Play" (starts the battle), "SandboxModeTeamsTrack"/
 *   "SandboxModeTeamA"; beside it "Specification" (ShowSpecificationOfArmyMan), "Tutorial" (GameTutorial),
 *   "Pause" (inactive; ActiveDeactiveObjects with "PausePanel"), "PlacementControls", "BattleControls".
 *   Units placed during play go under "TeamAObjects"/"TeamBObjects" and are named after their character.
 */
public static class Scenes
{
    /// <summary>Read by the battle scene's build: GameManager.Sandbox, CurrentLevel and NPCSpawner.Placing.</summary>
    public static bool Sandbox;
    public static int Level = 1;
    public static NPCSpawner.PlacingType Placing = NPCSpawner.PlacingType.PerCell;

    public const int GroundLayer = 8, TeamALayer = 10, TeamBLayer = 11, TerrainLayer = 31;
    public static readonly string[] PurchaseIds = { "com.unitbattle.removeads", "com.unitbattle.gems" };

    /// <summary>Layer names, the store's products, the prefabs, and scenes 0 (main menu) and 1 (battle).</summary>
    public static void Register()
    {
        // Project settings: a fixed frame step and a seeded Random, so runs repeat. (Tags need no list in the stand-in.)
        EngineHost.FrameTime = Time.fixedDeltaTime = 0.02f;
        Random.InitState(0);
        EngineHost.SetLayerName(GroundLayer, "Ground");
        EngineHost.SetLayerName(TeamALayer, CollisionTypes.TeamA.ToString());
        EngineHost.SetLayerName(TeamBLayer, CollisionTypes.TeamB.ToString());
        EngineHost.SetLayerName(TerrainLayer, "Terrain");
        NPSettings.Billing.Products = new[] { new BillingProduct(PurchaseIds[0]), new BillingProduct(PurchaseIds[1]) };
        Prefabs.Make();
        EngineHost.RegisterScene(0, MenuScene.Build);
        EngineHost.RegisterScene(1, BattleScene.Build);
    }

    /// <summary>Press on the first cell, move over the others a frame each, release on the last.</summary>
    public static void Drag(params Transform[] cells)
    {
        EngineHost.Press(ScreenPoint(cells[0].position));
        EngineHost.Frame();
        foreach (var cell in cells.Skip(1))
        {
            EngineHost.MoveMouse(ScreenPoint(cell.position));
            EngineHost.Frame();
        }
        EngineHost.Release(ScreenPoint(cells[^1].position));
        EngineHost.Frames(2);
    }

    /// <summary>Where a world point shows on the screen through Camera.main (where a player presses to hit it).</summary>
    public static Vector3 ScreenPoint(Vector3 world)
    {
        Camera cam = Camera.main;
        Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float w = Screen.width, h = Screen.height;
        float tan = System.MathF.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        return new Vector3(w / 2 * (1 + local.x / (local.z * tan * w / h)), h / 2 * (1 + local.y / (local.z * tan)), local.z);
    }
}

/// <summary>What both scenes hold.</summary>
static class Common
{
    /// <summary>EventSystem, GameMeta (filled), GameManager, the pool, the HUD manager, and the ground layers.</summary>
    public static GameManager Core(out Transform pool, out GameObject hud)
    {
        Make("EventSystem", null, typeof(EventSystem));
        Make("GameMeta", null, typeof(GameMeta)).Get<GameMeta>().MetaData = Prefabs.MetaData();
        var manager = Make("GameManager", null, typeof(GameManager)).Get<GameManager>();
        var poolObject = Make("PoolManager", null, typeof(SpawnPool));
        poolObject.Get<SpawnPool>().poolName = CollisionTypes.Projectiles.ToString();
        pool = poolObject.transform;
        hud = Make("HudSystem", null, typeof(HUDManager));
        // Ground (layer 8, where turrets and thrown parts settle) over terrain (layer 31, where aircraft parts do).
        var ground = Make("Ground", null, new Vector3(0, -0.55f, 0), typeof(BoxCollider), typeof(MeshRenderer));
        ground.layer = Scenes.GroundLayer;
        Box(ground, Vector3.zero, new Vector3(60, 0.5f, 80));
        var terrain = Make("Terrain", null, new Vector3(0, -1.5f, 0), typeof(BoxCollider));
        terrain.layer = Scenes.TerrainLayer;
        Box(terrain, Vector3.zero, new Vector3(60, 1, 80));
        return manager;
    }

    /// <summary>The NPCManager with the fields both scenes share: pool, effects, audio, pop-ups and end screens.</summary>
    public static NPCManager Manager(Transform pool, GameObject hud, Transform canvas, GameObject mainCamera, CanvasGroup controls)
    {
        var m = Make("NPCManager", null, typeof(NPCManager)).Get<NPCManager>();
        m.PoolManager = pool;
        m.offsetPoint = Prefabs.OffsetPoint;
        m.TeamA_NPC = new List<NPCs>();
        m.TeamB_NPC = new List<NPCs>();
        m.TeamA_NPCManager = new List<NPCStateManager>();
        m.TeamB_NPCManager = new List<NPCStateManager>();
        m.TeamAMaterials = Materials(Prefabs.TeamA);
        m.TeamBMaterials = Materials(Prefabs.TeamB);
        m.HudSystem = hud;
        m.MeleeClips = new[] { Prefabs.Hit, Clip("Punch") };
        m.Qabar = Prefabs.Qabar;
        m.BloodSplat = Prefabs.BloodSplat;
        m.TeamAM1 = Prefabs.TeamAM1;
        m.TeamAM2 = Prefabs.TeamAM2;
        m.Cell = Prefabs.Cell;

        var audio = Make("Audio", null).transform;
        m.Source = Make("Source", audio, typeof(AudioSource)).Get<AudioSource>();
        m.NormalGameplay = Make("NormalGameplay", audio, typeof(AudioSource)).Get<AudioSource>();
        m.NormalGameplay.clip = Clip("NormalMusic");
        m.FightGameplay = Make("FightGameplay", audio, typeof(AudioSource)).Get<AudioSource>();
        m.FightGameplay.clip = Clip("FightMusic");

        m.info = PopUp("InfoPopUp", canvas, "两队都需要士兵");
        m.Locked = PopUp("Locked", canvas, "锁定");
        m.CurrentTeamA = Label("CurrentTeamA", canvas, "0");
        m.CurrentTeamB = Label("CurrentTeamB", canvas, "0");

        var won = Panel("BattleCompleted", canvas);
        m.BattleCompleted = won;
        m.TeamANameEnd = Label("TeamANameEnd", won.transform, "Team A");
        m.TeamBNameEnd = Label("TeamBNameEnd", won.transform, "Team B");
        m.CompleteGameTotalTeamA = Label("CompleteGameTotalTeamA", won.transform, "0");
        m.CompleteGameKilledTeamA = Label("CompleteGameKilledTeamA", won.transform, "0");
        m.CompleteGameDeadTeamA = Label("CompleteGameDeadTeamA", won.transform, "0");
        m.CompleteGameTotalTeamB = Label("CompleteGameTotalTeamB", won.transform, "0");
        m.CompleteGameKilledTeamB = Label("CompleteGameKilledTeamB", won.transform, "0");
        m.CompleteGameDeadTeamB = Label("CompleteGameDeadTeamB", won.transform, "0");
        m.SandBoxWinText = Label("SandBoxWinText", won.transform, "");
        EndPanel(won, m);

        var lost = Panel("BattleLoose", canvas);
        m.BattleLoose = lost;
        m.TeamANameEndFail = Label("TeamANameEndFail", lost.transform, "Team A");
        m.TeamBNameEndFail = Label("TeamBNameEndFail", lost.transform, "Team B");
        m.FailGameTotalTeamA = Label("FailGameTotalTeamA", lost.transform, "0");
        m.FailGameKilledTeamA = Label("FailGameKilledTeamA", lost.transform, "0");
        m.FailGameDeadTeamA = Label("FailGameDeadTeamA", lost.transform, "0");
        m.FailGameTotalTeamB = Label("FailGameTotalTeamB", lost.transform, "0");
        m.FailGameKilledTeamB = Label("FailGameKilledTeamB", lost.transform, "0");
        m.FailGameDeadTeamB = Label("FailGameDeadTeamB", lost.transform, "0");
        EndPanel(lost, m);

        // The action camera that follows the last kill: inactive until the battle ends.
        var camm = Make("ActionCam", null);
        var actionCamera = Make("ActionCamera", camm.transform, new Vector3(0, 3, -6), typeof(Camera), typeof(ActionCamera));
        actionCamera.tag = "MainCamera";
        var action = actionCamera.Get<ActionCamera>();
        action.MainCameraObj = mainCamera;
        action.PlayerControls = controls;
        action.ActionObj = camm;
        camm.SetActive(false);
        m.camm = camm;
        return m;
    }

    /// <summary>An end panel: team labels on open, the fight music stopped, hidden until the end.</summary>
    static void EndPanel(GameObject panel, NPCManager m)
    {
        var stats = panel.AddComponent<StatsTeamNameUpdate>();
        stats.TeamA = Label("StatsTeamA", panel.transform, "");
        stats.TeamB = Label("StatsTeamB", panel.transform, "");
        var events = panel.AddComponent<EnableDisableEvents>();
        events.OnEnableEvent.AddListener(m.FightGameplay.Stop);
        panel.SetActive(false);
    }

    static NPCManager.NPCMaterials[] Materials(Material material)
    {
        var types = (NPCTypes[])System.Enum.GetValues(typeof(NPCTypes));
        var list = new NPCManager.NPCMaterials[types.Length];
        for (int i = 0; i < types.Length; i++) list[i] = new NPCManager.NPCMaterials { Type = types[i], NPCMaterial = material };
        return list;
    }

    /// <summary>A canvas-like UI root (the UI draws nothing here) and a CanvasGroup of player controls.</summary>
    public static Transform Canvas() => UiObject("Canvas", null).transform;

    public static CanvasGroup Controls(string name, Transform canvas) => UiObject(name, canvas, typeof(CanvasGroup)).Get<CanvasGroup>();
}
