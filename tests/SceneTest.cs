using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh with its own save folder, and plays it through the example's scenes.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "unitbattle-tests", Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Restart();
        EngineHost.DataPath = dataPath;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    /// <summary>
    /// What a restart of the program does: a new engine world and the game's statics back to their defaults.
    /// The save folder stays.
    /// </summary>
    protected void Restart()
    {
        string keep = EngineHost.DataPath;
        EngineHost.Reset();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
        Scenes.Sandbox = false;
        Scenes.Level = 1;
        Scenes.Placing = NPCSpawner.PlacingType.PerCell;
        Scenes.Register();
        EngineHost.DataPath = keep;
    }

    protected static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
}
