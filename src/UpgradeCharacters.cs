/*
 * Builds the upgrade screen. Start adds one prefab row for each non-epic meta entry and appends
 * the row's Button and UpgradeInfo to the inspector lists. SetListener then pairs row i with
 * SaveData.Instance.CharacterIDs[i]. Rows that can still upgrade show the next level's gem price
 * and call UpgradeLogic on click, while the others are disabled with a fixed label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UpgradeCharacters : MonoBehaviour
{
    public static UpgradeCharacters Instance { get; set; }
    [Header("Class Buttons")]
    public List<Button> ClassButtons;
    [Header("Info Setting")]
    public List<UpgradeInfo> Info;
    [Header("")]
    public UpgradeLogic upgrade;
    public Transform parent;
    public GameObject Prefab;
    public float offset;
    public Text GemsText;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Start()
    {
        for (int i = 0; i < GameMeta.GetMetaList().Count; i++)
        {
            if (GameMeta.GetCharacterMeta(i, 0).CharacterType != CharacterTypes.Epic)
            {
                // Later rows are spawned at the world position of Info[i - 1], where i is the meta
                // index. For example, with an empty inspector list, i = 1 places the new row at
                // the first row's position.
                if (i >= 1)
                {
                    GameObject tmp = Instantiate(Prefab, new Vector3(Info[i - 1].transform.position.x, Info[i - 1].transform.position.y, Info[i - 1].transform.position.z), Quaternion.identity, parent);
                    ClassButtons.Add(tmp.GetComponentInChildren<Button>());
                    Info.Add(tmp.GetComponent<UpgradeInfo>());
                }
                else
                {
                    GameObject tmp = Instantiate(Prefab, parent);
                    ClassButtons.Add(tmp.GetComponentInChildren<Button>());
                    Info.Add(tmp.GetComponent<UpgradeInfo>());
                }
            }
        }
        GemsText.text = SaveData.Instance.Gems.ToString();
        SetListener();
    }

    void SetListener()
    {
        for (int i = 0; i < ClassButtons.Count; i++)
        {
            // Button i is tied to the i-th saved character entry, not to the meta index used when
            // the rows were built.
            int clicksIndex = SaveData.Instance.CharacterIDs[i].CharacterID;
            int UpgradeIndex = SaveData.Instance.CharacterIDs[i].UpgradeID;
            if (GameMeta.IsUpgradeAvailable(clicksIndex))
            {
                Button tmp = ClassButtons[i];
                // The label shows the gem price of the next upgrade level, UpgradeIndex + 1.
                tmp.GetComponentInChildren<Text>().text = GameMeta.GetCharacterMeta(clicksIndex, UpgradeIndex + 1).CharacterAttributes.GemsPrice.ToString();
                // clicksIndex and UpgradeIndex are declared inside the loop, so each listener
                // captures its own row's values.
                ClassButtons[i].onClick.AddListener(() => { upgrade.Upgrade(clicksIndex, UpgradeIndex, GemsText, tmp); });
            }
            else
            {
                ClassButtons[i].interactable = false;
                ClassButtons[i].GetComponentInChildren<Text>().text = "最高";
            }
            Info[i].characterId = clicksIndex;
            Info[i].upgradeid = UpgradeIndex;
        }
    }
}
