/*
 * Shows one character's name, health, damage, speed and team icon for the ids held in characterId
 * and upgradeid. For rows created during UpgradeCharacters.Start, this Start runs after
 * SetListener has set those ids. UpdateData refreshes the stats and icon after the ids change but
 * leaves the name unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeInfo : MonoBehaviour
{
    public int characterId;
    public int upgradeid;
    public bool tmp;
    public Text TroopName;
    public Text Health;
    public Text Damage;
    public Text Speed;
    public Image Icon;
    // Start is called before the first frame update
    void Start()
    {
        CharacterMeta meta = GameMeta.GetCharacterMeta(characterId, upgradeid);
        TroopName.text = meta.CharacterName;
        Health.text = meta.CharacterAttributes.Health.ToString();
        Damage.text = meta.CharacterAttributes.Damage.ToString();
        Speed.text = meta.CharacterAttributes.Speed.ToString();
        // The icon is set only for USPolice and Mob, so any other team keeps the Image's existing
        // sprite.
        if (SaveData.Instance.Type == TeamType.USPolice)
        {
            Icon.sprite = meta.IconTeamA;
        }
        else if (SaveData.Instance.Type == TeamType.Mob)
        {
            Icon.sprite = meta.IconTeamB;
        }
    }

    public void UpdateData()
    {
        CharacterMeta meta = GameMeta.GetCharacterMeta(characterId, upgradeid);
        Health.text = meta.CharacterAttributes.Health.ToString();
        Damage.text = meta.CharacterAttributes.Damage.ToString();
        Speed.text = meta.CharacterAttributes.Speed.ToString();
        if (SaveData.Instance.Type == TeamType.USPolice)
        {
            Icon.sprite = meta.IconTeamA;
        }
        else if(SaveData.Instance.Type==TeamType.Mob)
        {
            Icon.sprite = meta.IconTeamB;
        }
    }
}
