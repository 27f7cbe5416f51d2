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

    /// <summary>Where a world point shows on the screen through Camera.main (for pressing on a cell).</summary>
    protected static Vector3 ScreenPoint(Vector3 world)
    {
        Camera cam = Camera.main;
        Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float w = Screen.width, h = Screen.height;
        if (cam.orthographic)
        {
            float s = h / 2 / cam.orthographicSize;
            return new Vector3(w / 2 + local.x * s, h / 2 + local.y * s, local.z);
        }
        float tan = System.MathF.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        return new Vector3(w / 2 * (1 + local.x / (local.z * tan * w / h)), h / 2 * (1 + local.y / (local.z * tan)), local.z);
    }

    protected static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
}
