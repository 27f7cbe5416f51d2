/*
 * Swaps which of two panels is active: ShowPanel hides this object and shows the given panel, and
 * HidePanel does the reverse.
 */
using UnityEngine;

public class ActiveDeactiveObjects : MonoBehaviour
{
    public void ShowPanel(GameObject NextPanel)
    {
        this.gameObject.SetActive(false);
        NextPanel.SetActive(true);
    }
    public void HidePanel(GameObject NextPanel)
    {
        this.gameObject.SetActive(true);
        NextPanel.SetActive(false);
    }
}
