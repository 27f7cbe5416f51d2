using System.Collections.Generic;
using UnityEngine;

public enum CharacterTypes
{
    Squad,
    Special,
    Air,
    Vehicle,
    Epic
}

[System.Serializable]
public class CharacterAttributes
{
    public float Health;
    public float Damage;
    public float AttackRange;
    public float AttackDelay;
    public float Speed;
    public int CoinsPrice;
    public int GemsPrice;
}

/// <summary>
/// One character of the list, with its attributes for each upgrade level.
/// </summary>
[System.Serializable]
public class GameMetaData
{
    public string CharacterName;
    public CharacterTypes CharacterType;
    public Sprite IconTeamA;
    public Sprite IconTeamB;
    public GameObject PrefabTeamA;
    public GameObject PrefabTeamB;
    public List<CharacterAttributes> Upgrades;
}

/// <summary>
/// One character at one upgrade level.
/// </summary>
public class CharacterMeta
{
    public string CharacterName;
    public CharacterTypes CharacterType;
    public Sprite IconTeamA;
    public Sprite IconTeamB;
    public GameObject PrefabTeamA;
    public GameObject PrefabTeamB;
    public CharacterAttributes CharacterAttributes;
}

/// <summary>
/// Scene component holding every character with its upgrade levels.
/// </summary>
public class GameMeta : MonoBehaviour
{
    private static GameMeta instance;

    /// <summary>
    /// Found on first use, so callers in other components' Awake reach it before its own Awake.
    /// </summary>
    public static GameMeta Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameMeta>();
            }
            return instance;
        }
    }

    public List<GameMetaData> MetaData;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public static List<GameMetaData> GetMetaList()
    {
        return Instance.MetaData;
    }

    public static CharacterMeta GetCharacterMeta(int characterId, int upgradeId)
    {
        GameMetaData data = GetMetaList()[characterId];
        CharacterMeta meta = new CharacterMeta();
        meta.CharacterName = data.CharacterName;
        meta.CharacterType = data.CharacterType;
        meta.IconTeamA = data.IconTeamA;
        meta.IconTeamB = data.IconTeamB;
        meta.PrefabTeamA = data.PrefabTeamA;
        meta.PrefabTeamB = data.PrefabTeamB;
        meta.CharacterAttributes = data.Upgrades[upgradeId];
        return meta;
    }

    /// <summary>
    /// Whether the character's saved level has a next one.
    /// </summary>
    public static bool IsUpgradeAvailable(int characterId)
    {
        return SaveData.Instance.GetCharacter(characterId).UpgradeID + 1 < GetMetaList()[characterId].Upgrades.Count;
    }
}
