/*
 * Keeps one static instance that, on Awake, builds an inactive checkerboard of cells under
 * ParentB, and on request spawns the current level's team B characters above child positions of
 * GridB. Each level entry is a string that InstantiateLevel splits by DelimiterChars into a grid
 * index, a character id and an upgrade id. It uses these to pick a GameMeta prefab and a grid
 * child to stand above. GameManager.Instance.CurrentLevel is read as 1-based, so level 1 uses
 * Levels[0].
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first LevelManager to run Awake; any later instance leaves it unchanged.
    /// </summary>
    public static LevelManager Instance { get; private set; }

    [System.Serializable]
    public struct TotalLevels {
        public string LevelNo;
        [Tooltip("Name like PlacingIndex->delimiterChar->CharacterId->delimiterChar->UpgradeID")]
        public string[] Levels;
    }

    public char[] DelimiterChars;
    public Transform GridB;
    public Transform ParentTeamB;

    /// <summary>
    /// Indexed by CurrentLevel - 1, so entry 0 holds level 1.
    /// </summary>
    public TotalLevels[] Levels;

    [Space(5)]
    [Header("Grid Cell Info")]
    public float Rows;
    public float Columns;
    public float CellOffset;
    public float CellOffsetZ;
    public GameObject Cell;
    public Material TeamAM1;
    public Material TeamAM2;

    public GameObject ParentA;
    public GameObject ParentB;

    private void Awake()
    {

        if (Instance == null)
        {
            Instance = this;
        }
        // Runs on every Awake, including for an instance that did not become Instance.
        GenerateGrid(ParentB.transform, true, TeamAM1, TeamAM2);
    }

    public void InstantiateLevel()
    {
        for (int i = 0; i < Levels[GameManager.Instance.CurrentLevel - 1].Levels.Length; i++)
        {
            // With '_' as the delimiter, "3_7_1" gives val = {"3","7","1"}: grid child 3,
            // character 7, upgrade 1. int.Parse throws on non-numeric parts, and fewer than three
            // parts throws an index exception.
            string[] val = Levels[GameManager.Instance.CurrentLevel - 1].Levels[i].Split(DelimiterChars);
            int value = int.Parse(val[1]);
            int upgradeValue = int.Parse(val[2]);
            int gridValue = int.Parse(val[0]);

            // A Player save spawns the PrefabTeamB variant and a Mob save spawns PrefabTeamA; both
            // are set to NPCTeams.TeamB under ParentTeamB. Any other type spawns nothing.
            if (SaveData.Instance.Type == TeamType.Player)
            {
                // Placed two units above the chosen grid child, with AlreadyPlaced set before the
                // ids are copied in.
                GameObject obj = Instantiate(GameMeta.Instance.MetaData[value].PrefabTeamB, GridB.GetChild(gridValue).position + (Vector3.up * 2), Quaternion.identity, ParentTeamB);
                obj.GetComponent<AttributesSetter>().AlreadyPlaced = true;
                obj.GetComponent<AttributesSetter>().Team = NPCTeams.TeamB;
                obj.GetComponent<AttributesSetter>().characterID = value;
                obj.GetComponent<AttributesSetter>().upgradeID = upgradeValue;
            }
            else if (SaveData.Instance.Type == TeamType.Mob)
            {
                GameObject obj = Instantiate(GameMeta.Instance.MetaData[value].PrefabTeamA, GridB.GetChild(gridValue).position + (Vector3.up * 2), Quaternion.identity, ParentTeamB);
                obj.GetComponent<AttributesSetter>().AlreadyPlaced = true;
                obj.GetComponent<AttributesSetter>().Team = NPCTeams.TeamB;
                obj.GetComponent<AttributesSetter>().characterID = value;
                obj.GetComponent<AttributesSetter>().upgradeID = upgradeValue;
            }
        }
    }

    /// <summary>
    /// Lays out Rows x Columns cells in ParentObj's local space at x = row * CellOffset and z =
    /// column * CellOffsetZ. gx and gy count the column and row so the colour test uses whole
    /// numbers.
    /// </summary>
    private void GenerateGrid(Transform ParentObj, bool isPlayer, Material M1, Material M2)
    {
        float y = 0;
        float gy = 0;
        // Rows advance by CellOffset and columns by CellOffsetZ, so each row gets Columns cells.
        for (; y < Rows * CellOffset; y += CellOffset)
        {
            float x = 0;
            float gx = 0;
            for (; x < Columns * CellOffsetZ; x += CellOffsetZ)
            {
                // The rotation is copied from the parent; the zero position is replaced by
                // localPosition once the cell is parented.
                GameObject obj = Instantiate(Cell, Vector3.zero,ParentObj.transform.rotation);
                obj.tag = ParentObj.tag;
                
                // An odd row + column gets M1 and an even one gets M2: cell (0,0) is M2, while
                // (0,1) and (1,0) are M1.
                if ((gy + gx) % 2 == 1)
                {
                    obj.GetComponent<MeshRenderer>().material = M1;
                }
                else
                {
                    obj.GetComponent<MeshRenderer>().material = M2;
                }
                obj.transform.SetParent(ParentObj);
                obj.transform.localPosition = new Vector3(y, 0, x);
                obj.layer = ParentObj.gameObject.layer; 
                obj.tag = ParentObj.gameObject.tag; 
                // Every cell starts inactive and carries the parent's layer and tag.
                obj.SetActive(false);
                gx++;
            }
            gy++;
        }
    }
}
