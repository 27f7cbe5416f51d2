/*
 * Plays battles end to end through the example's scenes by driving EngineHost: it loads a scene,
 * clicks buttons, presses on grid cells and steps frames or seconds, then checks NPCManager, the
 * pooled objects, the cameras and the UI. The helpers build on each other: Sandbox loads the
 * placement scene in sandbox mode and calls Place for each unit, Place clicks a shop button and
 * then calls PressCell, and Pooled reads the pool's children by clone name. Several tests call
 * Restart partway through and then expect saved values, such as the gems earned or the chosen
 * team, to still be there. Timed checks depend on EngineHost.FrameTime, which some tests set to
 * 0.1 s so that motion is measured by time rather than by frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>
/// The battle (job 7), the bullets (issue 6), the cameras (job 10, issue 8 item 1), the unit badges (job 11),
/// the pop-ups and panels (job 12) and the effects (job 13), played through the example's scenes.
/// </summary>
public class BattleTests : SceneTest
{
    // Character ids of the example's list.
    const int Rifleman = 0, Brawler = 1, Sniper = 6, Kamikaze = 4, Lancer = 5, Giant = 7, Fighter = 8, PatrolPlane = 9, Dragon = 10,
        PoliceCar = 12, Tank = 13, LaserTruck = 14, Gunboat = 15;

    /// <summary>A grid's cell by row (along x) and column (along z); team A's front is column 3, team B's column 0.</summary>
    static int Cell(int row, int column) => row * 4 + column;

    /// <summary>
    /// Presses and then releases at the cell's screen point, with one frame after each, so the
    /// press and the release land in separate frames. The cell index counts CellInfo components in
    /// hierarchy order, the numbering Cell produces; for example, Cell(2, 3) is 2 * 4 + 3 = 11.
    /// </summary>
    static void PressCell(string grid, int cell)
    {
        Vector3 at = Scenes.ScreenPoint(GameObject.Find(grid).GetComponentsInChildren<CellInfo>()[cell].transform.position);
        EngineHost.Press(at);
        EngineHost.Frame();
        EngineHost.Release(at);
        EngineHost.Frame();
    }

    /// <summary>What a player does: picks the character's shop button, then presses on a free cell.</summary>
    static NPCBehaviour Place(int character, string grid, int cell)
    {
        // First throws if no shop button carries the character id, so a wrong id fails here rather
        // than at the cell.
        var button = GameObject.Find("Shop").GetComponentsInChildren<ShowImageOnButtons>().First(b => b.characterId == character);
        EngineHost.Click(button.GetComponent<Button>());
        PressCell(grid, cell);
        // Returns the NPCBehaviour on whatever object the cell reports as occupying it after the
        // release.
        return GameObject.Find(grid).GetComponentsInChildren<CellInfo>()[cell].GetObjectOccupied().GetComponent<NPCBehaviour>();
    }

    static NPCBehaviour[] Sandbox(params (int character, string grid, int cell)[] units)
    {
        // The flag is set before the load so it is already in place when the scene starts, and one
        // frame runs before any shop button is clicked.
        Scenes.Sandbox = true;
        EngineHost.LoadScene(1);
        EngineHost.Frame();
        var placed = units.Select(u => Place(u.character, u.grid, u.cell)).ToArray();
        // One extra frame after the last placement, before the caller presses Play or fires.
        EngineHost.Frame();
        return placed;
    }

    /// <summary>
    /// Only clicks the button: the game may still refuse to start, as the first test shows when a
    /// side is empty.
    /// </summary>
    static void Play() => EngineHost.Click(Find<Button>("Play"));

    /// <summary>
    /// Takes the pool's direct children named as the prefab plus "(Clone)", whether active or not,
    /// so the list also holds objects already returned to the pool; callers filter on activeSelf
    /// where that matters.
    /// </summary>
    static List<Transform> Pooled(string prefab)
    {
        Transform pool = GameObject.Find("PoolManager").transform;
        return Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(t => t.name == prefab + "(Clone)").ToList();
    }

    /// <summary>
    /// Checks done before each of at most max frames and once more after the loop, so a condition
    /// met on the last frame still passes; with max 600, a condition met after 599 frames passes.
    /// </summary>
    static void FramesUntil(Func<bool> done, int max)
    {
        for (int i = 0; i < max && !done(); i++) EngineHost.Frame();
        Assert.True(done(), "not reached in " + max + " frames");
    }

    /// <summary>
    /// Compares the length of the difference, not each axis: (0,0,0) against (0.001,0.001,0) is
    /// about 0.0014 apart and fails a tolerance of 0.001.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within) =>
        Assert.True((expected - actual).magnitude <= within, $"expected {expected}, got {actual}");

    /// <summary>
    /// Scans every line logged so far, so an exception logged at any earlier point of the test
    /// fails it, not only one from the last frame.
    /// </summary>
    static void NoException() => Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));

    [Fact]
    public void StartBattle_IsRefusedWithTheInfoPopUpWhileASideIsEmpty()
    {
        // A level with no unit of the player's: the pop-up grows with its text, tells the Android side, and shrinks after 2 s.
        EngineHost.LoadScene(1);
        // The pop-up is read from the manager after Play, so the check is on the one the refused
        // start opened.
        EngineHost.Frames(2);
        NPCManager m = NPCManager.Instance;
        Play();
        GameObject popUp = m.info.PopUp;
        Assert.True(popUp.activeSelf);
        Assert.Equal("两队都需要士兵", popUp.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Contains("AndroidJavaClass com.zalnerio.pro.MainActivity.ShowMsg(PopUpInfo + 两队都需要士兵)", EngineHost.Log);
        // At 1.5 s the pop-up is at full size, and 1.6 s later, at 3.1 s, it has shrunk to zero,
        // so the shrink ends within about 1.1 s after the 2 s mark.
        EngineHost.Seconds(1.5f);
        Near(Vector3.one, popUp.transform.localScale, 0.001f);
        EngineHost.Seconds(1.6f);
        Near(Vector3.zero, popUp.transform.localScale, 0.001f);
        // A refused start leaves the placing grid shown and every team B unit idle.
        Assert.False(GameManager.Instance.BattleStarted);
        Assert.True(m.GridA.activeSelf);
        Assert.All(m.TeamB_NPCManager, s => Assert.Equal(NPCStates.Idle, s.State));

        // Sandbox with team A only: refused as well.
        Restart();
        // Cell(2, 3) is 11, a cell in team A's front column.
        NPCBehaviour rifleman = Sandbox((Rifleman, "GridA", Cell(2, 3)))[0];
        Play();
        Assert.True(NPCManager.Instance.info.PopUp.activeSelf);
        Assert.False(GameManager.Instance.BattleStarted);
        // Twenty more frames show that the refused sandbox start does not move the unit from where
        // it was placed.
        EngineHost.Frames(20);
        Near(new Vector3(-1, 2, -7), rifleman.transform.position, 0.001f);
    }

    [Fact]
    public void SandboxBattle_UnitsOfEveryTypeFightToTheEnd_ThenSlowMotionOnTheLastKillAndTheSandboxPanel()
    {
        // Eight types on each side.
        int[] army = { Brawler, Rifleman, Fighter, Dragon, PoliceCar, Gunboat, Lancer, Kamikaze };
        // The first six of each army fill rows 0 to 5 of the front column (column 3 for A, column
        // 0 for B). The last two go to rows 0 and 1 of the next column back; for example, index 7
        // on team A gives Cell(1, 2) = 6.
        var placing = army.Select((c, i) => (c, "GridA", i < 6 ? Cell(i, 3) : Cell(i - 6, 2)))
            .Concat(army.Select((c, i) => (c, "GridB", i < 6 ? Cell(i, 0) : Cell(i - 6, 1)))).ToArray();
        NPCBehaviour[] units = Sandbox(placing);
        NPCManager m = NPCManager.Instance;
        Assert.Equal(8, m.TeamACount);
        Assert.Equal(8, m.TeamBCount);
        // Behaviour type, state machine and transform are all taken before the battle, so the
        // later checks do not depend on units that may have been destroyed by then.
        var kinds = units.ToDictionary(u => u, u => u.GetBehaviouType());
        var machines = units.ToDictionary(u => u, u => u.GetStateMachine());
        var bodies = units.ToDictionary(u => u, u => u.transform);
        var seen = units.ToDictionary(u => u, u => new List<NPCStates>());
        var retreat = new Dictionary<NPCBehaviour, float>();   // each unit's distance to its first retreat point

        Play();
        Assert.True(GameManager.Instance.BattleStarted);
        Assert.False(m.GridA.activeSelf || m.GridB.activeSelf);
        Assert.Null(GameObject.Find("PlacingUI"));
        Assert.True(m.CamMove.enabled && !m.Cam.enabled);
        // The loop runs for up to 2500 frames while both sides have units. alive is taken before
        // each frame, so lastDead ends as exactly the units that died in the frame that ended the
        // battle.
        var lastDead = new List<NPCBehaviour>();
        for (int f = 0; f < 2500 && m.TeamACount > 0 && m.TeamBCount > 0; f++)
        {
            var alive = units.Where(u => machines[u].IsAlive).ToList();
            EngineHost.Frame();
            lastDead = alive.Where(u => !machines[u].IsAlive).ToList();
            foreach (var u in units)
                if (seen[u].Count == 0 || seen[u][^1] != machines[u].State) seen[u].Add(machines[u].State);
            // A unit's retreat distance is recorded once, on the first frame it is alive with a
            // RetreatPoint set, as the gap from its body to that point.
            foreach (var u in alive.Where(u => machines[u].IsAlive && kinds[u].RetreatPoint && !retreat.ContainsKey(u)))
                retreat[u] = (kinds[u].RetreatPoint.position - bodies[u].position).magnitude;
        }
        Assert.True(m.TeamACount == 0 || m.TeamBCount == 0);

        // Each state machine's path (the kamikaze dies on its first shot).
        foreach (var u in units)
        {
            var path = seen[u];
            // The first set must contain the second: every unit, whatever its type, passes through
            // Search, Chase and Attack at least once, in any order.
            Assert.Subset(path.ToHashSet(), new HashSet<NPCStates> { NPCStates.Search, NPCStates.Chase, NPCStates.Attack });
            NPCTypes type = kinds[u].Type;
            if (kinds[u].Fly) Assert.Equal(NPCStates.FlyUp, path[0]);
            if (type == NPCTypes.AirWithContinueFire) Assert.Subset(path.ToHashSet(), new HashSet<NPCStates> { NPCStates.Strafe, NPCStates.Retreat });
            if (type == NPCTypes.Cars || type == NPCTypes.Cavalry) Assert.Contains(NPCStates.Retreat, path);
            // A kamikaze that is dead with health above zero did not die from damage taken.
            if (kinds[u].Era == NPCEra.Kamikaze) Assert.True(!machines[u].IsAlive && u.Health > 0, "a kamikaze dies by its own shot");
        }
        // Cars back off, cavalry and aircraft go on, each to a point its retreat offset away.
        Assert.Superset(new HashSet<NPCTypes> { NPCTypes.Cars, NPCTypes.Cavalry, NPCTypes.AirWithContinueFire }, retreat.Keys.Select(u => kinds[u].Type).ToHashSet());
        // The retreating units cover at least cars, cavalry and continuous-fire aircraft. Each
        // distance equals the type's RetreatPointOffset within 0.01, so the point is placed that
        // far away when first assigned.
        Assert.All(retreat, kv => Assert.Equal(kinds[kv.Key].RetreatPointOffset, kv.Value, 0.01f));
        // The losing side: every type died.
        NPCTeams loser = m.TeamACount == 0 ? NPCTeams.TeamA : NPCTeams.TeamB;
        // Every one of the eight units on the losing team must be dead; the team is read from each
        // NPCBehaviour's Team.
        Assert.All(machines.Where(kv => kv.Key.Team == loser), kv => Assert.False(kv.Value.IsAlive));
        // Pooled also lists inactive clones, so these checks only show that each effect was
        // spawned at some point in the battle.
        Assert.All(new[] { "DamageNumber", "BloodEffect", "SmokeEffect", "Explosion" }, p => Assert.NotEmpty(Pooled(p)));
        Assert.NotEmpty(Pooled("BloodSplat1").Concat(Pooled("BloodSplat2")));

        // The action camera follows the last kill in slow motion, then hands back the main camera at normal speed.
        var action = m.camm.GetComponentInChildren<ActionCamera>();
        // More than one unit may fall in the last frame; the camera's target only has to be one of
        // them.
        Assert.True(m.camm.activeSelf);
        Assert.Contains(lastDead, u => action.Target == bodies[u]);
        EngineHost.Frame();
        // After one frame, a cosine above 0.999 puts the camera's forward within about 2.6 degrees
        // of the direction to its target.
        Assert.True(Vector3.Dot((action.Target.position - action.transform.position).normalized, action.transform.forward) > 0.999f);
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Null(GameObject.Find("Main Camera"));
        EngineHost.Seconds(4.2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(m.camm.activeSelf);
        Assert.NotNull(GameObject.Find("Main Camera"));

        // The sandbox panel: totals, kills and deaths of each side, and the winner.
        Assert.True(m.BattleCompleted.activeSelf);
        Assert.False(m.BattleLoose.activeSelf);
        // Kills by one side equal deaths on the other. With team A losing all 8 and team B keeping
        // 3, the texts read 8, 5, 8, 8, 8, 5.
        string deadA = (8 - m.TeamACount).ToString(), deadB = (8 - m.TeamBCount).ToString();
        Assert.Equal(new[] { "8", deadB, deadA, "8", deadA, deadB },
            new[] { m.CompleteGameTotalTeamA, m.CompleteGameKilledTeamA, m.CompleteGameDeadTeamA,
                m.CompleteGameTotalTeamB, m.CompleteGameKilledTeamB, m.CompleteGameDeadTeamB }.Select(t => t.text));
        Assert.Equal(loser == NPCTeams.TeamB ? "Soviet Wins" : "German Wins", m.SandBoxWinText.text);
        NoException();

        // Sandbox earns 10 gems, kept over a restart.
        Assert.Equal(10, SaveData.Instance.Gems);
        // The restart reloads the scene, yet the gem total stays 10.
        Restart();
        Assert.Equal(10, SaveData.Instance.Gems);

        // Patrol Planes from the shop, with no ship to land on, keep attacking until the battle ends.
        Sandbox((PatrolPlane, "GridA", Cell(1, 3)), (PatrolPlane, "GridA", Cell(4, 3)), (Brawler, "GridB", Cell(1, 0)), (Brawler, "GridB", Cell(4, 0)));
        // Patrol planes on rows 1 and 4 of A's front face brawlers on rows 1 and 4 of B's front.
        // The limit of 6000 frames allows for the longer air fight, and the expected text is the
        // same one shown when team B loses.
        Play();
        FramesUntil(() => NPCManager.Instance.BattleCompleted.activeSelf, 6000);
        Assert.Equal("Soviet Wins", NPCManager.Instance.SandBoxWinText.text);
    }

    [Fact]
    public void LevelBattle_TheLevelsEnemiesFightForTeamB_AndTheLosePanelCountsTheBattle()
    {
        // A Mob player: the level's enemies are built from team A's prefabs, yet join team B.
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        // SetTeam(false) on the menu's team selection is the player's choice, and Restart then
        // reloads with that choice kept.
        Find<TeamSelection>("TeamSelection").SetTeam(false);
        Restart();
        Scenes.Level = 2;
        EngineHost.LoadScene(1);
        EngineHost.Frames(2);
        NPCManager m = NPCManager.Instance;
        Assert.Equal(5, m.TeamBCount);
        // Each enemy weapon's TargetMask names team A's collision type, so the enemies aim at the
        // player's side.
        Assert.All(m.TeamB_NPC, n => Assert.Equal(CollisionTypes.TeamA.ToString(), n.AI.GetComponent<NPCWeapon>().TargetMask));
        NPCBehaviour rifleman = Place(Rifleman, "GridA", Cell(2, 3));
        Transform body = rifleman.transform;
        Play();
        // A lone rifleman against five loses, and its body becomes the action camera's target as
        // the last kill.
        FramesUntil(() => m.TeamACount == 0, 600);
        Assert.Equal(body, m.camm.GetComponentInChildren<ActionCamera>().Target);
        Assert.Equal(0.2f, Time.timeScale);
        EngineHost.Seconds(4.2f);
        Assert.True(m.BattleLoose.activeSelf);
        Assert.False(m.BattleCompleted.activeSelf);
        string killed = (5 - m.TeamBCount).ToString();
        // Team A had one unit and lost it; killed counts the fallen of team B's five. With 2
        // fallen, the texts read 1, 2, 1, 5, 1, 2.
        Assert.Equal(new[] { "1", killed, "1", "5", "1", killed },
            new[] { m.FailGameTotalTeamA, m.FailGameKilledTeamA, m.FailGameDeadTeamA,
                m.FailGameTotalTeamB, m.FailGameKilledTeamB, m.FailGameDeadTeamB }.Select(t => t.text));
        Assert.Equal(("暴徒", "战士"), (m.TeamANameEndFail.text, m.TeamBNameEndFail.text));
        Assert.Equal(1f, Time.timeScale);
        NoException();
    }

    /// <summary>
    /// Sets the shooter's target by hand and fires once, bypassing the state machine's search, so
    /// the test picks who is aimed at.
    /// </summary>
    static void Fire(NPCBehaviour shooter, NPCBehaviour target)
    {
        shooter.TargetAI_T = target.transform;
        shooter.TargetAI_B = target;
        shooter.GetComponent<NPCWeapon>().FireWeapon();
    }

    [Fact]
    public void Bullets_HitOnlyTheOtherSide_AndStartStillWhenReused()
    {
        // One row: A sniper (35 a shot), A brawler | B giant, B rifleman (12). Each shooter fires at the other through its own side.
        NPCBehaviour[] u = Sandbox((Sniper, "GridA", Cell(2, 0)), (Brawler, "GridA", Cell(2, 3)),
            (Giant, "GridB", Cell(2, 0)), (Rifleman, "GridB", Cell(2, 3)), (Brawler, "GridB", Cell(0, 0)));
        // The sniper stands behind A's brawler and the rifleman behind B's giant, so each shot
        // must pass its own side's unit; spareB is kept for the reuse check.
        NPCBehaviour sniperA = u[0], brawlerA = u[1], giantB = u[2], riflemanB = u[3], spareB = u[4];
        Fire(sniperA, riflemanB);
        Fire(riflemanB, sniperA);
        // Exactly two Bullet clones exist after the two shots.
        List<Transform> volley = Pooled("Bullet");
        Assert.Equal(2, volley.Count);
        EngineHost.Seconds(1.5f);
        // After 1.5 s the sniper's 35 has hit the giant and the rifleman's 12 has hit A's brawler,
        // while both shooters are untouched. Each bullet passed its own side's unit and stopped at
        // the first unit of the other side.
        Assert.Equal((80f, 140f - 12, 400f - 35, 100f), (sniperA.Health, brawlerA.Health, giantB.Health, riflemanB.Health));
        // Both bullets are back in the pool: inactive, yet still children of it.
        Assert.All(volley, b => Assert.False(b.gameObject.activeSelf));
        // A giant takes its hit without a damage number; the brawler shows one.
        Transform number = Assert.Single(Pooled("DamageNumber"));
        // The only number sits at the brawler's z, not the giant's, so the giant's hit produced
        // none.
        Assert.Equal(brawlerA.transform.position.z, number.position.z, 0.001f);

        // A reused bullet leaves with only its new push.
        Fire(sniperA, spareB);
        // The sniper's shot at the spare brawler reuses one of the two pooled bullets, the only
        // one active.
        Transform bullet = Assert.Single(Pooled("Bullet"), b => b.gameObject.activeSelf);
        NPCWeapon weapon = sniperA.GetComponent<NPCWeapon>();
        // The expected velocity is the unit direction from the first projectile origin to the
        // target, times ProjectileSpeed. Any velocity carried over from the earlier shot would add
        // to this and fail the 0.001 check.
        Vector3 push = (spareB.transform.position - weapon.ProjectileOrigin[0].position).normalized * weapon.ProjectileSpeed;
        Near(push, bullet.GetComponent<Rigidbody>().velocity, 0.001f);
        NoException();
    }

    [Fact]
    public void PlacementCamera_GoesToItsSpecialPositionAndBackToItsStart_ThenPansAndZoomsWithinItsLimits()
    {
        EngineHost.LoadScene(1);
        EngineHost.FrameTime = 0.1f;   // 10 frames a second: the camera runs on time, not frames
        var placement = Find<PlacementCamera>("Main Camera");
        Transform cam = placement.transform;
        // Position is checked within 0.01 of StartPos once the glide is over.
        EngineHost.Seconds(7.5f);   // the start glide (it starts there) is over
        Near(placement.StartPos.position, cam.position, 0.01f);
        placement.ChangeCameraToSpecial();
        EngineHost.Seconds(6.1f);
        // After 6.1 s the camera is within 0.3 of its destination, with a cosine above 0.999 to
        // the destination's facing.
        Near(placement.Destination.position, cam.position, 0.3f);
        Assert.True(Vector3.Dot(placement.Destination.forward, cam.forward) > 0.999f);
        // 9.1 s later it is back at StartPos within 0.05 and faces the same way to within about
        // 0.8 degrees.
        EngineHost.Seconds(9.1f);
        Near(placement.StartPos.position, cam.position, 0.05f);
        Assert.True(Vector3.Dot(placement.StartPos.forward, cam.forward) > 0.9999f);

        // Holding Horizontal at 1 pans along +x at about one unit a second: 5 units after 5 s.
        // After 15 s more it stops at xMaxLimit, which lies 15 units from the start.
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        EngineHost.Seconds(5);
        Near(placement.StartPos.position + new Vector3(5, 0, 0), cam.position, 0.3f);
        EngineHost.Seconds(15);
        Assert.Equal(placement.xMaxLimit, cam.position.x);
        Near(placement.StartPos.position + new Vector3(15, 0, 0), cam.position, 0.05f);
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        // Two fingers spreading zoom in along the view, down to the height limit and up to the far limit.
        EngineHost.SetTouches(new Touch { position = new Vector2(500, 360), deltaPosition = new Vector2(-100, 0) },
            new Touch { position = new Vector2(800, 360), deltaPosition = new Vector2(100, 0) });
        // The two fingers start 300 px apart and each moves 100 px outward per frame. After one
        // second of this the camera is held at its y minimum and z maximum, with x still at its
        // limit.
        EngineHost.Seconds(1);
        Near(new Vector3(placement.xMaxLimit, placement.yMinLimit, placement.zMaxLimit), cam.position, 0.001f);
    }

    [Fact]
    public void CameraMovement_EasesToItsStartWhenTheBattleStarts_ThenMovesAndTurnsWithTheAxesWithinItsLimits()
    {
        Sandbox((Brawler, "GridA", Cell(2, 3)), (Brawler, "GridB", Cell(2, 0)));
        var movement = Find<CameraMovement>("Main Camera");
        Transform cam = movement.transform;
        Play();
        // The 0.8 tolerance on position is looser than the facing check, allowing for an ease
        // still finishing at 1.6 s.
        EngineHost.Seconds(1.6f);
        Near(movement.StartPos.position, cam.position, 0.8f);
        Assert.True(Vector3.Dot(movement.StartPos.forward, cam.forward) > 0.999f);
        Assert.Equal(1f, movement.Group.alpha);

        // The brawlers fight it out; the action camera then hands the view back.
        FramesUntil(() => Time.timeScale < 1, 600);
        // Slow motion starts on the last kill and ends when timeScale returns to 1. The axes are
        // set only after that, so the action camera is no longer in control.
        FramesUntil(() => Time.timeScale == 1, 300);
        Vector3 from = cam.position, euler = cam.rotation.eulerAngles;
        // At 0.1 s a frame, the next 5 s are 50 frames.
        EngineHost.FrameTime = 0.1f;
        CrossPlatformInputManager.SetAxis("Vertical 1", -1);    // back
        CrossPlatformInputManager.SetAxis("Horizontal 1", 1);   // right
        CrossPlatformInputManager.SetAxis("Mouse X", 1);        // turn right
        CrossPlatformInputManager.SetAxis("Mouse Y", 1);        // look up
        EngineHost.Seconds(5);
        // Moving back and right for 5 s takes the camera more than 3 units along +x and -z, and
        // more than 1 unit higher.
        Assert.True(cam.position.x > from.x + 3 && cam.position.z < from.z - 3 && cam.position.y > from.y + 1, cam.position.ToString());
        // Mouse X at 1 raises the yaw by about 4.8 degrees over 5 s; Mouse Y at 1 lowers the x
        // angle by the same amount.
        Assert.Equal(euler.y + 4.8f, cam.rotation.eulerAngles.y, 0.3f);
        Assert.Equal(euler.x - 4.8f, cam.rotation.eulerAngles.x, 0.3f);
        // 30 s more drives x and z to their limits, while y only has to stay within its range.
        EngineHost.Seconds(30);
        Assert.Equal((movement.xMaxLimit, movement.zMinLimit), (cam.position.x, cam.position.z));
        Assert.InRange(cam.position.y, movement.yMinLimit, movement.yMaxLimit);
    }

    [Fact]
    public void GiantMeleeHits_ShakeTheBattleCamera()
    {
        Sandbox((Giant, "GridA", Cell(2, 3)), (Brawler, "GridB", Cell(2, 0)));
        var movement = Find<CameraMovement>("Main Camera");
        Play();
        EngineHost.Seconds(1.6f);   // the camera has eased to its start; nothing else moves it
        bool shaken = false;
        for (int f = 0; f < 400 && !shaken && NPCManager.Instance.TeamBCount > 0; f++)
        {
            // The flag is read before the frame and the position is compared across it. A move
            // counts only if shaking was on as the frame began and the camera moved more than
            // 0.05.
            bool shaking = movement.shaketrue;
            Vector3 at = movement.transform.localPosition;
            EngineHost.Frame();
            shaken = shaking && (movement.transform.localPosition - at).magnitude > 0.05f;
        }
        Assert.True(shaken);

        // The melee shake starts from its own call the same way, and ends by itself where the camera stood.
        FramesUntil(() => !movement.shaketrue, 100);
        // The giant's shake has ended, so the melee shake starts with the camera at rest.
        Vector3 still = movement.transform.localPosition;
        movement.CameraShakeMelee();
        Assert.True(movement.shaketrueMelee);
        // The melee flag clears within 1 s. The general shake then ends too, and the camera is
        // back at its earlier local position within 0.001.
        EngineHost.Seconds(1f);
        Assert.False(movement.shaketrueMelee);
        FramesUntil(() => !movement.shaketrue, 100);
        Near(still, movement.transform.localPosition, 0.001f);
    }

    [Fact]
    public void Badges_ShowTheUpgradeAndTeamColours_FaceTheCamera_AndAreAllDestroyedWhenTheBattleStarts()
    {
        Scenes.Level = 2;
        EngineHost.LoadScene(1);
        EngineHost.Frames(2);
        NPCBehaviour rifleman = Place(Rifleman, "GridA", Cell(2, 3));
        // Five enemies from level 2 plus the placed rifleman make six badges, the number of
        // canvases the manager lists.
        var units = NPCManager.Instance.TeamB_NPC.Select(n => n.AI).Append(rifleman).ToList();
        Transform cam = Camera.main.transform;
        foreach (NPCBehaviour u in units)
        {
            HUDCanvas badge = u.GetComponentInChildren<HUDCanvas>();
            bool a = u.Team == NPCTeams.TeamA;
            // The upgrade digit is 1 only for an enemy rifleman and 0 for every other unit, the
            // player's rifleman included.
            Assert.Equal(u.CharacterId == Rifleman && !a ? "1" : "0", badge.UpgradeNumber.text);
            Assert.Equal(a ? new Color(0.2f, 0.3f, 1, 1) : new Color(1, 0.2f, 0.2f, 1), badge.BG.color);
            Assert.Equal(a ? "HudBadgeA" : "HudBadgeB", badge.BG.sprite.name);
            Assert.Equal(Color.white, badge.UpgradeNumber.color);
            // A cosine above 0.9999 for both forward and up keeps the badge within about 0.8
            // degrees of the camera's orientation.
            Assert.True(Vector3.Dot(cam.forward, badge.transform.forward) > 0.9999f && Vector3.Dot(cam.up, badge.transform.up) > 0.9999f);
        }
        Assert.Equal(6, HUDManager.Instance.Canvases.Count);
        Play();
        EngineHost.Frame();
        // One frame after Play, every badge object is gone and the manager's list is empty.
        Assert.All(units, u => Assert.Null(u.GetComponentInChildren<HUDCanvas>()));
        Assert.Empty(HUDManager.Instance.Canvases);
    }

    [Fact]
    public void InfoAndSpecificationPanels_SlideToTheirMarkersOnTheirButtons_AndThePlacedUnitsStatsCanBeBroughtBack()
    {
        EngineHost.LoadScene(1);
        EngineHost.Frame();
        PopUpInfo info = NPCManager.Instance.info;
        EngineHost.Click(Find<Button>("InfoPopUpOutButton"));
        // 0.3 s is enough for the slide to reach its marker within 0.001.
        EngineHost.Seconds(0.3f);
        Near(GameObject.Find("InfoPopUpOut").transform.position, info.MovingPanel.transform.position, 0.001f);
        EngineHost.Click(Find<Button>("InfoPopUpInButton"));
        EngineHost.Seconds(0.3f);
        Near(GameObject.Find("InfoPopUpIn").transform.position, info.MovingPanel.transform.position, 0.001f);

        // The stats panel: the one button that shows moves it and hands over to the other; placing a unit moves it out.
        PopUpInfo spec = NPCManager.Instance.SpecificationInOut;
        // Checks that the opposite button is absent, clicks the shown one and expects the panel at
        // the marker named by moved. For example, SpecButton("In", "Out") requires no
        // SpecOutButton, clicks SpecInButton and expects the panel at SpecOut.
        void SpecButton(string shown, string moved)
        {
            Assert.Null(GameObject.Find(shown == "In" ? "SpecOutButton" : "SpecInButton"));
            EngineHost.Click(Find<Button>("Spec" + shown + "Button"));
            EngineHost.Seconds(0.3f);
            Near(GameObject.Find("Spec" + moved).transform.position, spec.MovingPanel.transform.position, 0.001f);
        }
        SpecButton("In", "Out");
        SpecButton("Out", "In");
        // Placing a unit moves the panel to SpecOut without a click, after which SpecOutButton is
        // the button shown again.
        Place(Rifleman, "GridA", Cell(2, 3));
        EngineHost.Seconds(0.3f);
        Near(GameObject.Find("SpecOut").transform.position, spec.MovingPanel.transform.position, 0.001f);
        SpecButton("Out", "In");
    }

    [Fact]
    public void HitEffects_TheDamageNumberRisesFadesAndGoesBack_TheSplatFadesAndGoesBack_TheAttackSounds()
    {
        NPCBehaviour[] u = Sandbox((Brawler, "GridA", Cell(2, 3)), (Brawler, "GridB", Cell(2, 0)));
        Play();
        FramesUntil(() => Pooled("DamageNumber").Count > 0, 200);
        Transform number = Pooled("DamageNumber")[0], blood = Pooled("BloodEffect")[0];
        Transform splat = Pooled("BloodSplat1").Concat(Pooled("BloodSplat2")).First();
        // The hit brawler is the one whose z is nearest the number's; the other is the attacker,
        // whose AudioSource must be playing.
        NPCBehaviour hit = u.OrderBy(b => Math.Abs(b.transform.position.z - number.position.z)).First();
        Assert.True(u.Single(b => b != hit).GetComponent<AudioSource>().isPlaying);
        // A brawler's hit shows 15 damage.
        Assert.Equal("-15", number.GetComponent<TextMesh>().text);
        Near(new Vector3(hit.transform.position.x, 4, hit.transform.position.z), number.position, 0.1f);
        Material ink = number.GetComponent<MeshRenderer>().material;
        SpriteRenderer sprite = splat.GetComponentInChildren<SpriteRenderer>();
        // Each value keeps its last reading while its object is active. The values ending in Back
        // record the time from start to the first frame the object was found inactive.
        float top = 0, alpha = 1, splatAlpha = 1, numberBack = 0, bloodBack = 0, splatBack = 0, start = Time.time;
        for (int f = 0; f < 200 && splatBack == 0; f++)
        {
            EngineHost.Frame();
            // Height and alpha are sampled only while the number is active, so top and alpha end
            // as its last values before it went back.
            if (numberBack == 0 && number.gameObject.activeSelf) (top, alpha) = (number.position.y, ink.color.a);
            else if (numberBack == 0) numberBack = Time.time - start;
            if (bloodBack == 0 && !blood.gameObject.activeSelf) bloodBack = Time.time - start;
            if (splat.gameObject.activeSelf) splatAlpha = sprite.color.a;
            else splatBack = Time.time - start;
        }
        // The number rose from a height of 4 to 7. Fading from 0.9 s for 1 s and gone at 1.5 s, it
        // stopped after 0.6 s of fade, at about 0.4. The blood is back at 0.5 s, and the splat at
        // about 3.2 s with a last alpha near 0.27.
        Assert.Equal(7, top, 0.01f);
        Assert.InRange(alpha, 0.2f, 0.6f);   // fading from 0.9 s, 1 s long
        Assert.InRange(numberBack, 1.5f, 1.55f);
        Assert.InRange(bloodBack, 0.5f, 0.55f);
        Assert.InRange(splatAlpha, 0.25f, 0.3f);
        Assert.InRange(splatBack, 3.1f, 3.3f);
    }

    [Fact]
    public void BattleEffects_WheelsTurn_RaysDraw_RagdollsFall_DeadSink_TurretsAndAircraftPartsSettle_ExplosionsSound()
    {
        // Team A wins: a laser truck (wheels, ray), a tank and a giant against four ways of dying.
        NPCBehaviour[] u = Sandbox((LaserTruck, "GridA", Cell(0, 3)), (Tank, "GridA", Cell(1, 3)), (Giant, "GridA", Cell(2, 3)),
            (Brawler, "GridB", Cell(0, 0)), (Rifleman, "GridB", Cell(1, 0)), (Tank, "GridB", Cell(2, 0)), (Fighter, "GridB", Cell(3, 0)));
        // The truck's behaviour type provides the ChildThrowing emitter that rays start from, and
        // Wheel0 under WheelRotater is watched for turning.
        NPCBehaviour truck = u[0];
        Transform emitter = truck.GetBehaviouType().ChildThrowing.transform, wheel = truck.transform.Find("WheelRotater/Wheel0");
        Transform rag = u[3].transform.Find("RagDoll"), rifleman = u[4].transform, turret = u[5].transform.Find("Turret"), part = u[6].transform.Find("Model");
        var ragColliders = rag.GetComponentsInChildren<Collider>();
        NPCStateManager[] dying = { u[3].GetStateMachine(), u[4].GetStateMachine() };   // brawler, rifleman
        float ragY = rag.position.y, sinkY = rifleman.position.y;
        var diedAt = new float[2];
        float ragLimp = 0, sunk = 0, gone = 0;
        bool turning = false, stopped = false, ray = false, boom = false, boomBack = false;
        Play();
        // Runs until the rifleman is gone, the ragdoll has gone limp, the aircraft part has lost
        // its box collider and an explosion seen active is back in the pool, or for at most 1500
        // frames.
        for (int f = 0; f < 1500 && !(gone > 0 && ragLimp > 0 && part.GetComponent<BoxCollider>() == null && boomBack); f++)
        {
            // State and target are read before the frame. The truck is first tested as a Unity
            // object, which is false once it has been destroyed.
            NPCStates state = truck ? truck.GetStateMachine().State : NPCStates.Dead;
            Quaternion turn = wheel.localRotation;
            Transform target = truck ? truck.TargetAI_T : null;
            var explosions = Pooled("Explosion").Where(e => e.gameObject.activeSelf).ToList();
            EngineHost.Frame();
            for (int i = 0; i < 2; i++) if (diedAt[i] == 0 && !dying[i].IsAlive) diedAt[i] = Time.time;
            // Wheels are judged only on frames where the state stayed the same across the frame,
            // so a turn left from the previous state is not misread.
            if (truck && state == truck.GetStateMachine().State)
            {
                bool enabled = wheel.GetComponent<ObjectRotator>().enabled, moved = wheel.localRotation != turn;
                turning |= state == NPCStates.Chase && enabled && moved;
                stopped |= state == NPCStates.Attack && !enabled && !moved;
            }
            // A ray shot counts if its line runs from the emitter to the target read before the
            // frame, with each end within 0.01.
            foreach (Transform shot in Pooled("RayBullet").Where(b => b.gameObject.activeSelf && target))
            {
                LineRenderer line = shot.GetComponent<LineRenderer>();
                ray |= (line.GetPosition(0) - emitter.position).magnitude < 0.01f && (line.GetPosition(1) - target.position).magnitude < 0.01f;
            }
            boom |= Pooled("Explosion").Any(e => e.gameObject.activeSelf && e.GetComponent<AudioSource>().isPlaying);
            // explosions was taken before the frame, so boomBack means one that was active then is
            // inactive now.
            boomBack |= explosions.Any(e => !e.gameObject.activeSelf);
            if (ragLimp == 0 && ragColliders.All(c => !c.enabled)) ragLimp = Time.time;
            if (sunk == 0 && rifleman && rifleman.position.y < sinkY - 1) sunk = Time.time;
            if (gone == 0 && !rifleman) gone = Time.time;
        }
        Assert.True(turning && stopped, "wheels turn while chasing and stop for the attack");
        Assert.True(ray, "a ray shot draws its line from the emitter to the target");
        // The brawler's ragdoll falls, then loses its colliders 10 s after the death.
        Assert.True(rag.position.y < ragY - 1 && !rag.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(diedAt[0] + 10, ragLimp, 0.1f);
        // The rifleman sinks from 2 s after its death and is gone at 8 s.
        Assert.Equal(diedAt[1] + 3, sunk, 0.1f);
        // The rifleman is 1 unit lower about 3 s after its death, with sinking starting at 2 s,
        // and gone at 8 s, each within 0.1 s.
        Assert.Equal(diedAt[1] + 8, gone, 0.1f);
        // The tank's turret is thrown and settles on the ground (layer 8): no collider, no gravity.
        Assert.Null(turret.parent);
        Assert.True(!turret.GetComponent<Collider>().enabled && !turret.GetComponent<Rigidbody>().useGravity && turret.position.y < 1);
        // The aircraft's body falls and loses its box on the terrain (layer 31).
        Assert.Null(part.parent);
        Assert.Null(part.GetComponent<BoxCollider>());
        Assert.True(part.position.y < 0);
        Assert.True(boom && boomBack, "an explosion plays its sound and goes back to the pool");
        // Enabled again, the ragdoll gets back its colliders and its push.
        var ragdoll = rag.GetComponent<DestroyRagdoll>();
        // Disabling and then enabling the component runs its enable handling again, which must
        // give back the colliders and the force component.
        ragdoll.enabled = false;
        ragdoll.enabled = true;
        Assert.All(ragColliders, c => Assert.True(c.enabled));
        Assert.True(ragdoll.force && ragdoll.force.enabled);
        NoException();
    }

    [Fact]
    public void PlaneParking_APlaneComesDownOnItsShip_AndFliesUpAgainAfterTheDelay()
    {
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        var plane = Find<NPCBehaviour>("ParkedPlane");
        NPCStateManager state = plane.GetStateMachine();
        // The plane is still in FlyDown at 1 s and at 1.9 s and is in FlyUp by 2.1 s, so the
        // switch falls between 1.9 s and 2.1 s after the load.
        EngineHost.Seconds(1);
        Assert.Equal(NPCStates.FlyDown, state.State);
        EngineHost.Seconds(0.9f);
        Assert.Equal(NPCStates.FlyDown, state.State);
        EngineHost.Seconds(0.2f);
        Assert.Equal(NPCStates.FlyUp, state.State);

        // A plane shot down before its ship stays down when the ship goes.
        EngineHost.Seconds(1);
        // MenuHealth damage kills each of them. The plane dies a frame before its ship and is
        // still Dead five frames after the ship is hit.
        plane.ReceiveDamage(MenuScene.MenuHealth);
        EngineHost.Frame();
        Find<NPCBehaviour>("Gunboat_B").ReceiveDamage(MenuScene.MenuHealth);
        EngineHost.Frames(5);
        Assert.Equal(NPCStates.Dead, state.State);
        NoException();
    }
}
