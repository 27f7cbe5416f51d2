/*
 * Creates one child prefab instance for each meta entry whose character type matches type, and
 * returns the instances in meta order.
 */
using System.Collections.Generic;
using UnityEngine;

public class InstantiateButtons : MonoBehaviour
{
   public CharacterTypes type;
   public GameObject Prefab;
    List<GameMetaData> GameMetaList;
    public List<int> index;
    public List<GameObject> InitiateObjects()
    {
        GameMetaList = GameMeta.GetMetaList();
        List<GameObject> ObjectList = new List<GameObject>();
        for (int i = 0; i < GameMetaList.Count; i++)
        {
            if (GameMetaList[i].CharacterType == type)
            {
                GameObject tmp= Instantiate(Prefab, this.transform);
                ObjectList.Add(tmp);
                // index receives the matching meta position in step with the returned list. This
                // method does not clear it, so repeated calls keep appending.
                index.Add(i);
            }
        }
        return ObjectList;
    }
}
