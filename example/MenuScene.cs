/*
 * Builds the main menu scene: the shared core and canvas, a camera whose movement component stays
 * disabled, and a manager flagged for the menu. Behind the menu it places a small battle. Each
 * unit is an instance of a prefab from Prefabs.Specs, so Prefabs.Make must already have filled
 * PrefabA and PrefabB. Units are aimed at each other in pairs, and the gunboat carries a parking
 * trigger for the plane. The UI panels for teams, graphics, upgrades, purchases and credits are
 * then wired with listeners. StartFightForMainMenu is created last, after every unit exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 0: the main menu, with a small battle behind it that fights by itself (menu units keep
/// the targets the inspector gave them and stand within range, as nothing moves them here).
/// </summary>
public static class MenuScene
{
    /// <summary>Menu units are tough so that the backdrop keeps fighting and never ends a battle.</summary>
    public const float MenuHealth = 5000;

    public static void Build()
    {
        var gameManager = Common.Core(out Transform pool, out GameObject hud);
        var canvas = Common.Canvas();
        var controls = Common.Controls("MenuControls", canvas);

        // Unlike the battle scene, the menu camera gets no PlacementCamera, so CameraMovement is
        // its only controller.
        var camera = Make("Main Camera", null, typeof(Camera), typeof(CameraMovement));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 10, -16);
        camera.transform.rotation = Quaternion.Euler(30, 0, 0);
        var movement = camera.Get<CameraMovement>();
        // The start marker copies the camera's own position and its 30° pitch, so the start pose
        // and the initial pose are the same.
        movement.StartPos = Point("MenuCameraStart", null, camera.transform.position, new Vector3(30, 0, 0));
        movement.Group = controls;
        movement.xMinLimit = -20; movement.xMaxLimit = 20;
        movement.yMinLimit = 4; movement.yMaxLimit = 30;
        movement.zMinLimit = -30; movement.zMaxLimit = 10;
        movement.shakeDuration = movement.shakeDurationMelee = 0.5f;
        movement.enabled = false;   // kept for CameraShake's Instance

        var m = Common.Manager(pool, hud, canvas, camera, controls);
        m.forMainMenu = true;
        m.CamMove = movement;
        m.Center = Make("Center", null).transform;
        // No moving panel is passed, so PopUp makes its own panel named "SpecPanel" under the
        // canvas, along with the "SpecOut", "SpecIn" markers and two buttons.
        m.SpecificationInOut = PopUp("Spec", canvas, "");

        // The backdrop battle: pairs facing each other, each aiming at the other.
        var units = Make("MenuUnits", null).transform;
        // The second argument is an index into Prefabs.Specs: 1 Brawler, 0 Rifleman, 3 Machine
        // Gunner, 6 Sniper, 15 Gunboat, 9 Patrol Plane. Team A stands at negative z and team B
        // mirrored at positive z, so the brawlers are 1.8 apart and the riflemen 8 apart.
        var brawlerA = Unit(units, 1, NPCTeams.TeamA, new Vector3(-6, 2, -0.9f));
        var brawlerB = Unit(units, 1, NPCTeams.TeamB, new Vector3(-6, 2, 0.9f));
        var riflemanA = Unit(units, 0, NPCTeams.TeamA, new Vector3(-2, 2, -4));
        var riflemanB = Unit(units, 0, NPCTeams.TeamB, new Vector3(-2, 2, 4));
        var gunnerA = Unit(units, 3, NPCTeams.TeamA, new Vector3(2, 2, -4));
        var sniperA = Unit(units, 6, NPCTeams.TeamA, new Vector3(6, 2, -4));
        var gunboatB = Unit(units, 15, NPCTeams.TeamB, new Vector3(4, 2, 4));
        // The plane has the gunboat's x and z and sits 1.5 above it, so it starts inside the
        // gunboat's parking trigger.
        var planeB = Unit(units, 9, NPCTeams.TeamB, new Vector3(4, 3.5f, 4));
        // Replaces the "Patrol Plane_B" name that Unit gives it.
        planeB.name = "ParkedPlane";
        // Each pair is aimed both ways, so every unit has a target from the start, including the
        // gunner against the gunboat and the sniper against the plane.
        Aim(brawlerA, brawlerB); Aim(brawlerB, brawlerA);
        Aim(riflemanA, riflemanB); Aim(riflemanB, riflemanA);
        Aim(gunnerA, gunboatB); Aim(gunboatB, gunnerA);
        Aim(sniperA, planeB); Aim(planeB, sniperA);

        // The plane parks on its ship: it stands in the ship's tall trigger and lands on it.
        var parking = Make("PlaneParking", gunboatB.transform, Vector3.zero, typeof(BoxCollider), typeof(PlaneParking));
        // The trigger is 3 by 3 and 12 tall, centred 5 up, so it spans local y from -1 to 11. With
        // the gunboat at y 2, that covers world y 1 to 13, which includes the plane at 3.5.
        Box(parking, new Vector3(0, 5, 0), new Vector3(3, 12, 3), true);
        var park = parking.Get<PlaneParking>();
        park.PlaneToPark = planeB.transform;
        park.PlaneToParkBehaviour = planeB;
        park.DelayBetweenNextFly = 2;
        // The plane lands on the parking object itself, the same transform that PlaneToPark is
        // paired with.
        planeB.GetComponent<NPCBehaviourType>().LandingPoint = parking.transform;
        // Overrides the StayInAir tier that every unit prefab gets in Prefabs.Unit.
        planeB.GetComponent<NPCBehaviourType>().Tier = AirForceTier.PatrolingAttack;

        var teamSelection = UiObject("TeamSelection", canvas, typeof(TeamSelection)).Get<TeamSelection>();
        teamSelection.TeamA = TeamType.USPolice;
        teamSelection.TeamB = TeamType.Mob;
        // SetTeam(true) goes with the police button and SetTeam(false) with the mob button.
        Button("PoliceButton", teamSelection.transform, "战士", () => teamSelection.SetTeam(true));
        Button("MobButton", teamSelection.transform, "暴徒", () => teamSelection.SetTeam(false));

        // Graphics: the slider applies its step as it moves; the panel shows the saved choices each time it opens.
        var graphicsObject = UiObject("GraphicsSettings", canvas, typeof(GraphicsSettings));
        var graphics = graphicsObject.Get<GraphicsSettings>();
        var slider = UiObject("QualitySlider", graphicsObject.transform, typeof(Slider)).Get<Slider>();
        // The float the slider reports is ignored, and the slider itself is passed on.
        slider.onValueChanged.AddListener(_ => graphics.value(slider));
        var toggle = UiObject("PostProcessingToggle", graphicsObject.transform, typeof(Toggle)).Get<Toggle>();
        Button("SaveGraphicsButton", graphicsObject.transform, "保存", () =>
        {
            // Saving stores the quality first and then the post-processing toggle.
            graphics.SaveQuality(slider);
            graphics.ToggleChange(toggle);
        });
        var opened = graphicsObject.AddComponent<EnableDisableEvents>();
        opened.OnEnableEvent.AddListener(() => { graphics.SetSliderValueToLastTime(slider); graphics.Toggle(toggle); });

        var upgradeObject = UiObject("UpgradeCharacters", canvas, typeof(UpgradeLogic), typeof(UpgradeCharacters));
        var upgrades = upgradeObject.Get<UpgradeCharacters>();
        // UpgradeLogic lives on the same object as UpgradeCharacters.
        upgrades.upgrade = upgradeObject.Get<UpgradeLogic>();
        upgrades.parent = UiObject("UpgradeList", upgradeObject.transform).transform;
        upgrades.Prefab = Prefabs.UpgradeRow;
        upgrades.offset = 60;
        upgrades.GemsText = Label("GemsText", upgradeObject.transform, "0");
        // Both lists start empty here; nothing in this method adds to them.
        upgrades.ClassButtons = new List<Button>();
        upgrades.Info = new List<UpgradeInfo>();

        var purchases = Make("PurchaseController", null, typeof(PurchaseController)).Get<PurchaseController>();
        // The array is cloned, so the controller and Scenes.PurchaseIds do not share one array.
        purchases.PurchaseId = (string[])Scenes.PurchaseIds.Clone();
        var leaderBoard = Make("LeaderBoard", null, typeof(LeaderBoardScript)).Get<LeaderBoardScript>();
        leaderBoard.leaderboard = "CgkI_unitbattle_top";
        Make("Analytics", null, typeof(ReportAnalytics));

        var mainPanel = Panel("MainPanel", canvas);
        // The swap component sits on the main panel. Credits starts inactive, because Panel is
        // given active false.
        var swap = mainPanel.AddComponent<ActiveDeactiveObjects>();
        var credits = Panel("CreditsPanel", canvas, false);
        Label("CreditsText", credits.transform, "Unit Battle");
        Button("PlayButton", mainPanel.transform, "开始", leaderBoard.OnNextScene);
        Button("LeaderboardButton", mainPanel.transform, "排行榜", leaderBoard.OnShowLeaderBoard);
        // These purchase calls go through PurchaseController.Instance, not the local purchases
        // reference.
        Button("RemoveAdsButton", mainPanel.transform, "去广告", () => PurchaseController.Instance.BuyProduct(0));
        Button("RestoreButton", mainPanel.transform, "恢复购买", () => PurchaseController.Instance.RestoreProduct());
        Button("CreditsButton", mainPanel.transform, "制作", () => swap.ShowPanel(credits));
        Button("BackButton", credits.transform, "返回", () => swap.HidePanel(credits));

        // The OK and Cancel buttons get no onClick, so Button adds no listener to them.
        var dump = UiObject("AndroidDump", canvas).transform;
        Label("Title", dump, "Unit Battle");
        Label("Version", dump, "1.0");
        Button("OkButton", dump, "OK");
        Button("CancelButton", dump, "Cancel");

        // Last, so its Start runs after the units registered themselves in theirs.
        Make("StartFightForMainMenu", null, typeof(StartFightForMainMenu));
    }

    /// <summary>A unit placed in the menu as the inspector would: its team, main-menu flag, tough.</summary>
    static NPCBehaviour Unit(Transform parent, int id, NPCTeams team, Vector3 position)
    {
        // Reads the prefabs that Prefabs.Make stored on the Spec, so it needs that call to have
        // run first.
        Spec s = Prefabs.Specs[id];
        var go = Object.Instantiate(team == NPCTeams.TeamA ? s.PrefabA : s.PrefabB, position, Quaternion.identity, parent);
        go.name = s.Name + (team == NPCTeams.TeamA ? "_A" : "_B");
        var setter = go.Get<AttributesSetter>();
        // Marks the unit as not already placed and sets its team on the setter, as well as on the
        // behaviour below.
        setter.AlreadyPlaced = false;
        setter.Team = team;
        // Health is set both in the setter's attributes and on the behaviour, and both replace the
        // prefab's level-0 value (140 for the Brawler) with MenuHealth.
        setter.att.Health = MenuHealth;
        var npc = go.Get<NPCBehaviour>();
        npc.IsForMainMenu = true;
        npc.Team = team;
        npc.Health = MenuHealth;
        return npc;
    }

    /// <summary>
    /// Sets both the target's transform and its behaviour, so the unit holds both references to the
    /// same enemy.
    /// </summary>
    static void Aim(NPCBehaviour unit, NPCBehaviour target)
    {
        unit.TargetAI_T = target.transform;
        unit.TargetAI_B = target;
    }
}
