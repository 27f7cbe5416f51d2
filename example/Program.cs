/*
 * Plays one run of the game through simulated clicks, frames and drags, and prints to the console
 * what a player would see. Main picks the mode from the argument, registers the scenes, then runs
 * Menu and Battle in that order, because Menu's Play click is what leads into the battle scene
 * that Battle reads. Both steps find UI objects by name through GameObject.Find, so they depend on
 * the names the scene builders give. Both also share the global SaveData, GameManager and
 * NPCManager singletons.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays one session as a player would, through the input the engine takes, and prints
/// what the player sees at each step. Usage: Example [level number | sandbox]
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        // The argument "sandbox" turns on sandbox mode; any other argument must be an integer
        // level, or int.Parse throws.
        if (args.Length > 0 && args[0] == "sandbox") Scenes.Sandbox = true;
        else if (args.Length > 0) Scenes.Level = int.Parse(args[0], CultureInfo.InvariantCulture);
        // This must run before the first LoadScene, since it sets the frame step and registers the
        // scene builders that LoadScene uses.
        Scenes.Register();
        Console.WriteLine($"Save file: {System.IO.Path.Combine(Application.persistentDataPath, "SaveData.json")}");

        Menu();
        Battle();

        Console.WriteLine();
        Console.WriteLine($"Saved: team {SaveData.Instance.Type}, {SaveData.Instance.Gems} gems.");
        // Counts the log lines that contain "Exception", so errors raised inside frames are
        // reported even though the run continues.
        int hits = EngineHost.Log.Count(line => line.Contains("Exception"));
        Console.WriteLine($"Log: {EngineHost.Log.Count} lines (shown as they came), {hits} with an exception.");
    }

    /// <summary>Scene 0: the team picker if no team is saved, the upgrade rows, one upgrade if the gems allow, then Play.</summary>
    static void Menu()
    {
        EngineHost.LoadScene(0);
        // Two frames pass before any UI is read, so the menu's objects have a chance to set
        // themselves up first.
        EngineHost.Frames(2);
        Console.WriteLine("== Main menu ==");
        if (GameObject.Find("TeamSelection") != null)
        {
            // The button label is read before the click, because the click changes what the picker
            // shows.
            Console.WriteLine($"No team saved: the picker shows; clicked {Label(GameObject.Find("PoliceButton").GetComponent<Button>())}.");
            Click("PoliceButton");
            EngineHost.Frame();
            Console.WriteLine($"Team {SaveData.Instance.Type} saved; picker shown: {GameObject.Find("TeamSelection") != null}.");
        }
        else Console.WriteLine($"Saved team: {SaveData.Instance.Type} (the picker stays hidden).");

        UpgradeCharacters rows = UpgradeCharacters.Instance;
        Console.WriteLine($"Gems: {rows.GemsText.text}");
        for (int i = 0; i < rows.Info.Count; i++) Console.WriteLine("  " + Row(rows.Info[i], rows.ClassButtons[i]));
        int gems = SaveData.Instance.Gems;
        // Picks the first interactable button whose label parses as a price that the saved gems
        // can cover; labels that are not numbers are skipped. For example, with 150 gems and
        // labels "200" and "100", index 1 is chosen.
        int buy = rows.ClassButtons.FindIndex(b => b.interactable && int.TryParse(Label(b), out int price) && price <= gems);
        if (buy >= 0)
        {
            EngineHost.Click(rows.ClassButtons[buy]);
            Console.WriteLine($"Bought an upgrade: {Row(rows.Info[buy], rows.ClassButtons[buy])}; gems {rows.GemsText.text}");
        }
        else Console.WriteLine("Too few gems for an upgrade.");

        Click("PlayButton");
        EngineHost.Frames(3);
    }

    /// <summary>Scene 1: choose a unit, drag it over the free cells, start, and run frames until an end panel shows.</summary>
    static void Battle()
    {
        NPCManager m = NPCManager.Instance;
        Console.WriteLine();
        Console.WriteLine($"== Battle: {Text("InstructionForSandBox")} ==");
        Console.WriteLine($"Cash {Text("TeamA_Price")}, units {Text("TeamA_Members")}; enemies on grid B: {Names("TeamBObjects")}");
        Console.WriteLine("Shop, squad tab: " + string.Join(", ", Children("SquadPanel").Select(b =>
            $"{b.GetComponent<ShowImageOnButtons>().img.sprite?.name} {b.GetComponent<ShowImageOnButtons>().PriceTextBox.text}")));

        Place(0, m.GridA);
        Console.WriteLine($"Team A: cash {Text("TeamA_Price")}, units {Text("TeamA_Members")}: {Names("TeamAObjects")}");
        if (Scenes.Sandbox)
        {
            Place(1, m.GridB);
            Console.WriteLine($"Team B: cash {Text("TeamB_Price")}, units {Text("TeamB_Members")}: {Names("TeamBObjects")}");
        }

        Click("Play");
        Console.WriteLine(GameManager.Instance.BattleStarted ? "Battle started." : "The battle was refused: " + m.info.Text);
        // The frame cap is 300 seconds of game time: with the 0.02 s step this is 15000 frames.
        // The loop stops early once either end panel becomes active.
        for (int f = 0; f < 300 / EngineHost.FrameTime && !m.BattleCompleted.activeSelf && !m.BattleLoose.activeSelf; f++) EngineHost.Frame();

        Console.WriteLine();
        if (m.BattleCompleted.activeSelf)
        {
            // In sandbox mode, the completed panel's win text names the winning side instead of
            // reporting a plain win.
            Console.WriteLine($"== {(Scenes.Sandbox ? "Sandbox over: " + m.SandBoxWinText.text : "Battle won")} at {Time.time:0.0} s ==");
            Totals(m.TeamANameEnd, m.CompleteGameTotalTeamA, m.CompleteGameKilledTeamA, m.CompleteGameDeadTeamA);
            Totals(m.TeamBNameEnd, m.CompleteGameTotalTeamB, m.CompleteGameKilledTeamB, m.CompleteGameDeadTeamB);
        }
        else if (m.BattleLoose.activeSelf)
        {
            Console.WriteLine($"== Battle lost at {Time.time:0.0} s ==");
            Totals(m.TeamANameEndFail, m.FailGameTotalTeamA, m.FailGameKilledTeamA, m.FailGameDeadTeamA);
            Totals(m.TeamBNameEndFail, m.FailGameTotalTeamB, m.FailGameKilledTeamB, m.FailGameDeadTeamB);
        }
        else Console.WriteLine($"No end panel after 300 s: team A {m.TeamACount} units, team B {m.TeamBCount}.");
    }

    /// <summary>Choose the squad tab's unit at <paramref name="shopIndex"/>, show its stats, and drag it over the grid's free cells.</summary>
    static void Place(int shopIndex, GameObject grid)
    {
        EngineHost.Click(Children("SquadPanel")[shopIndex].GetComponent<Button>());
        Console.WriteLine($"Chose {GameManager.Instance.MetaOfPlayer.CharacterName}: damage {Text("Damage")}, speed {Text("Speed")}, " +
            $"health {Text("Health")}, delay {Text("DamageRate")}");
        // Keeps only the grid's active cells that report no occupant, in child order, so the drag
        // covers every free cell.
        Transform[] cells = Enumerable.Range(0, grid.transform.childCount).Select(grid.transform.GetChild)
            .Where(c => c.gameObject.activeSelf && !c.GetComponent<CellInfo>().GetBoolOccupied()).ToArray();
        // Drag presses on the first cell, so the grid must have at least one free cell.
        Scenes.Drag(cells);
    }

    static void Totals(Text team, Text total, Text killed, Text dead) =>
        Console.WriteLine($"  {team.text}: {total.text} units, {killed.text} kills, {dead.text} dead");

    static string Row(UpgradeInfo info, Button button) =>
        $"{info.TroopName.text}: health {info.Health.text}, damage {info.Damage.text}, speed {info.Speed.text}, next level {Label(button)}";

    /// <summary>
    /// GameObject.Find only returns active objects, so the named button must be visible when this
    /// is called.
    /// </summary>
    static void Click(string name) => EngineHost.Click(GameObject.Find(name).GetComponent<Button>());

    /// <summary>
    /// Takes the text of the first Text component found under the button.
    /// </summary>
    static string Label(Button button) => button.GetComponentInChildren<Text>().text;

    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    static Transform[] Children(string name)
    {
        Transform t = GameObject.Find(name).transform;
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
    }

    static string Names(string parent)
    {
        var units = Children(parent);
        // Prints "none" for a parent with no children, instead of an empty string.
        return units.Length == 0 ? "none" : string.Join(", ", units.Select(u => u.name));
    }
}
