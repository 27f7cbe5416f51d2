/*
 * Drives one character button in the selection UI. Start shows the button's sprite and a price
 * text. Ids below 16 always show the coin price, while higher ids show it only when
 * SaveData.Instance.EpicCharacters[x].Unlock is set. A click fills ShowSpecificationOfArmyMan,
 * which also hands the chosen character to GameManager, and calls the NPCManager panel's MoveOut
 * and MoveIn. For a locked epic entry, the click instead shows Locked and scales NPCManager's lock
 * display. The static helpers send the names of Text or Button objects to an Android-side ShowMsg
 * method.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShowImageOnButtons : MonoBehaviour
{
    public Sprite picture;
    public Image img;
    public int characterId;
    public int UpgradeId;
    public int x = 0;
    public ShowSpecificationOfArmyMan specification;
    public GameObject Locked;
    public Text PriceTextBox;
    // Start is called before the first frame update
    void Start()
    {
        img.sprite = picture;
        // For example, id 17 with EpicCharacters[x] locked shows the fixed label instead of a
        // price.
        if (characterId < 16)
        {
            PriceTextBox.text = GameMeta.GetCharacterMeta(characterId, UpgradeId).CharacterAttributes.CoinsPrice.ToString();
        }
        else
        {
            if (SaveData.Instance.EpicCharacters[x].Unlock)
            {
                PriceTextBox.text = GameMeta.GetCharacterMeta(characterId, UpgradeId).CharacterAttributes.CoinsPrice.ToString();
            }
            else
            {
                PriceTextBox.text = "锁定";
            }
        }
    }
    public void Onclick()
    {
        // The branch depends on the parent InstantiateButtons type, not on characterId. An Epic
        // parent therefore applies the unlock check even for ids below 16.
        if (this.GetComponentInParent<InstantiateButtons>().type != CharacterTypes.Epic)
        {
            specification.gameObject.SetActive(true);
            specification.ShowSpecification(characterId,UpgradeId);
            NPCManager.Instance.SpecificationInOut.MoveOut();
            NPCManager.Instance.SpecificationInOut.MoveIn();
            specification.gameObject.SetActive(true);
            if (FindObjectOfType<GameTutorial>())
            {
                FindObjectOfType<GameTutorial>().ShowInstruction(1);
            }
        }
        else
        {
            if (SaveData.Instance.EpicCharacters[x].Unlock)
            {
                specification.gameObject.SetActive(false);
                Locked.SetActive(false);
                specification.gameObject.SetActive(true);
                specification.ShowSpecification(characterId, UpgradeId);
                specification.gameObject.SetActive(true);
                NPCManager.Instance.SpecificationInOut.MoveOut();
                NPCManager.Instance.SpecificationInOut.MoveIn();
            }
            else
            {
                specification.gameObject.SetActive(false);
                Locked.SetActive(false);
                Locked.SetActive(true);
                NPCManager.Instance.Locked.ScaleUp(2);
                // The parameterless overload only logs a message, so no stats are filled in for a
                // locked character.
                specification.ShowSpecification();
            }
        }
    }
    public void ToogleUI()
    {
        NPCSpawner.Instance.ToggleUI();
    }

    public static void showText(Text[] str,string strname)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.zalnerio.pro.MainActivity");
        jc.CallStatic("ShowMsg", "-------------text----------------" + strname);
        // An empty array returns after the header message, without sending the closing separator.
        if (str.Length == 0)
        {
            return;
        }
        for (int i = 0; i< str.Length; i++)
        {
            Text x = str[i];
            jc.CallStatic("ShowMsg", i + "--" + x.name + "--" + x.text);
        }
        jc.CallStatic("ShowMsg", "---------------------------------" + strname);
    }
    public static void showButton(Button[] str)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.zalnerio.pro.MainActivity");
        jc.CallStatic("ShowMsg", "--------------button---------------");
        if (str.Length == 0)
        {
            return;
        }
        for (int i = 0; i < str.Length; i++)
        {
            Button x = str[i];
            // Find returns the child Transform named Text, so that Transform itself is
            // concatenated into the message rather than any label string.
            jc.CallStatic("ShowMsg", i + "--" + x.name+" text:"+x.transform.Find("Text"));
        }
        jc.CallStatic("ShowMsg", "---------------------------------");
    }
}
