using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads one (the main menu unless told otherwise), runs its frames
/// for a while, and says what happened. Usage: Example [scene] [seconds]
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        int scene = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 5f;

        Scenes.Register();
        EngineHost.LoadScene(scene);
        EngineHost.Seconds(seconds);

        NPCManager m = NPCManager.Instance;
        Console.WriteLine();
        Console.WriteLine($"Scene {scene} ran {seconds} s ({Time.time:0.0} s of game time).");
        if (m != null)
        {
            Console.WriteLine($"Team A: {m.TeamACount} units, team B: {m.TeamBCount} units.");
            foreach (NPCs unit in m.TeamA_NPC.Concat(m.TeamB_NPC))
                Console.WriteLine($"  {unit.AI.name} ({unit.AI.Team}): {unit.AI.GetStateMachine().State}, health {unit.AI.Health}");
        }
        int hits = EngineHost.Log.Count(line => line.Contains("Exception"));
        Console.WriteLine($"{EngineHost.Log.Count} log lines, {hits} with an exception.");
    }
}
