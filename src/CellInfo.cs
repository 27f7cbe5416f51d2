/*
 * Holds whether a grid cell is occupied and which object sits on it. The two values are set
 * separately, so callers must keep them consistent.
 */
#region

using UnityEngine;

#endregion

public class CellInfo : MonoBehaviour
{
    private bool IsOccupied;
    private GameObject SpawnObj;

    public void SetBoolOccupied(bool value)
    {
        IsOccupied = value;
    }

    public bool GetBoolOccupied()
    {
        return IsOccupied;
    }

    public void SetObjectOccupied(GameObject PlacedOnCell)
    {
        SpawnObj = PlacedOnCell;
    }

    public GameObject GetObjectOccupied()
    {
        return SpawnObj;
    }
}
