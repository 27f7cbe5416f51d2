/*
 * Keeps the first instance that wakes as a global and tracks the registered HUD canvases. When
 * disabled, it destroys each tracked canvas's GameObject and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance;
    public List<HUDCanvas> Canvases= new List<HUDCanvas>();
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void OnDisable()
    {
        foreach (var item in Canvases)
        {
            Destroy(item.gameObject);
        }
        Canvases.Clear();
        GC.Collect();
    }
}
