using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buys a character's next upgrade level with gems for an upgrade row's button.
/// </summary>
public class UpgradeLogic : MonoBehaviour
{
    /// <summary>
    /// The row's listener keeps the ids it was built with, so the level raised from is the saved
    /// one. With too few gems nothing changes.
    /// </summary>
    public void Upgrade(int characterId, int upgradeId, Text gemsText, Button button)
    {
        SavedCharacter saved = SaveData.Instance.GetCharacter(characterId);
        int price = GameMeta.GetCharacterMeta(characterId, saved.UpgradeID + 1).CharacterAttributes.GemsPrice;
        if (SaveData.Instance.Gems < price)
        {
            return;
        }
        SaveData.Instance.Gems -= price;
        saved.UpgradeID += 1;
        GSF_SaveLoad.SaveProgress();
        gemsText.text = SaveData.Instance.Gems.ToString();

        UpgradeInfo info = button.GetComponentInParent<UpgradeInfo>();
        info.characterId = characterId;
        info.upgradeid = saved.UpgradeID;
        info.UpdateData();

        if (GameMeta.IsUpgradeAvailable(characterId))
        {
            button.GetComponentInChildren<Text>().text = GameMeta.GetCharacterMeta(characterId, saved.UpgradeID + 1).CharacterAttributes.GemsPrice.ToString();
        }
        else
        {
            button.interactable = false;
            button.GetComponentInChildren<Text>().text = "最高";
        }
    }
}
