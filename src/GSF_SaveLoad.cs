using System.IO;
using UnityEngine;

/// <summary>
/// Writes SaveData to a file under Application.persistentDataPath and reads it back.
/// </summary>
public static class GSF_SaveLoad
{
    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.json"); }
    }

    public static void SaveProgress()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(SaveData.Instance));
    }

    /// <summary>
    /// Null when nothing has been saved yet.
    /// </summary>
    public static SaveData LoadProgress()
    {
        if (!File.Exists(SavePath))
        {
            return null;
        }
        return JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath));
    }
}
