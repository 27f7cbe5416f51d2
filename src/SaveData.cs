using System.Collections.Generic;

/// <summary>
/// The saved team. Warriors, Warrior and Player are other names the scripts use for the police side.
/// </summary>
public enum TeamType
{
    USPolice,
    Mob,
    Warriors = USPolice,
    Warrior = USPolice,
    Player = USPolice
}

[System.Serializable]
public class SavedCharacter
{
    public int CharacterID;
    public int UpgradeID;
}

[System.Serializable]
public class SavedEpic
{
    public int CharacterID;
    public bool Unlock;
}

/// <summary>
/// The player's progress. It is read back from the save file the first time it is needed; a first
/// run starts from every character at level 0, epics locked and no team chosen.
/// </summary>
[System.Serializable]
public class SaveData
{
    private static SaveData instance;

    public static SaveData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GSF_SaveLoad.LoadProgress();
            }
            if (instance == null)
            {
                instance = NewProgress();
            }
            return instance;
        }
    }

    public TeamType Type;
    public bool TeamSelected;
    public int qualitysetting;
    public bool Postprocessing;
    public int Gems;
    /// <summary>
    /// Non-epic characters in the order of the character list.
    /// </summary>
    public List<SavedCharacter> CharacterIDs = new List<SavedCharacter>();
    public List<SavedEpic> EpicCharacters = new List<SavedEpic>();

    public SavedCharacter GetCharacter(int characterId)
    {
        return CharacterIDs.Find(saved => saved.CharacterID == characterId);
    }

    private static SaveData NewProgress()
    {
        SaveData data = new SaveData();
        List<GameMetaData> list = GameMeta.GetMetaList();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].CharacterType == CharacterTypes.Epic)
            {
                data.EpicCharacters.Add(new SavedEpic { CharacterID = i });
            }
            else
            {
                data.CharacterIDs.Add(new SavedCharacter { CharacterID = i });
            }
        }
        return data;
    }
}
