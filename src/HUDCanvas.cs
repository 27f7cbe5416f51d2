/*
 * Registers each HUD canvas with HUDManager in Start, and UpdateInfo copies the inspector number
 * and sprite into its Text and Image. Registering in Start relies on HUDManager.Instance having
 * already been set by HUDManager's Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HUDCanvas : MonoBehaviour
{
    public int UpgradeNumberFromBehaviour;
    public Sprite BGfromSprite;

    public Text UpgradeNumber;
    public Image BG;
    private void Start()
    {
        HUDManager.Instance.Canvases.Add(this);
    }
    public void UpdateInfo()
    {
        UpgradeNumber.text = UpgradeNumberFromBehaviour.ToString();
        BG.sprite = BGfromSprite;
    }
    public void RemovefromList()
    {
        HUDManager.Instance.Canvases.Remove(this);
        HUDManager.Instance.Canvases.TrimExcess();
    }
}
