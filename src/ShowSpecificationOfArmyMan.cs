/*
 * Fills the stats panel from a character's meta at a given upgrade level and records the choice in
 * GameManager. It stores the prefab for the player's team, the meta, both ids and the coin price.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowSpecificationOfArmyMan : MonoBehaviour
{
    public Text damage;
    public Text speed;
    public Text health;
    public Text damageRate;
    public GameObject prefab_to_Instantiate;
    public void ShowSpecification(int characterid,int upgradeid)
    {
        CharacterMeta meta = GameMeta.GetCharacterMeta(characterid,upgradeid);
        damage.text = meta.CharacterAttributes.Damage.ToString();
        speed.text = meta.CharacterAttributes.Speed.ToString();
        damageRate.text = meta.CharacterAttributes.AttackDelay.ToString();
        health.text = meta.CharacterAttributes.Health.ToString();

        // Only USPolice and Mob select a prefab. Any other team type leaves the field at its
        // previous value, and that value is still passed to GameManager.
        if (SaveData.Instance.Type == TeamType.USPolice)
        {
            prefab_to_Instantiate = GameMeta.GetMetaList()[characterid].PrefabTeamA;
        }
        else if (SaveData.Instance.Type == TeamType.Mob)
        {
            prefab_to_Instantiate = GameMeta.GetMetaList()[characterid].PrefabTeamB;
        }

        GameManager.Instance.Prefab_to_Instantiate = prefab_to_Instantiate;
        GameManager.Instance.MetaOfPlayer = meta;
        GameManager.Instance.characterId = characterid;
        GameManager.Instance.PriceOfObjectToInstantiate = meta.CharacterAttributes.CoinsPrice;
        GameManager.Instance.UpgradeId = upgradeid;
    }
    public void ShowSpecification()
    {
        Debug.Log("Unlock First");
    }
}
