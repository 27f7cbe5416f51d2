/*
 * Enables or disables every assigned ObjectRotator at once, so they run only between StartMovement
 * and EndMovement.
 */
using UnityEngine;

public class WheelRotater : MonoBehaviour
{
    public ObjectRotator[] Wheel;
    
    public void StartMovement()
    {
        foreach (var item in Wheel)
        {
            item.enabled = true;
        }
    }
    public void EndMovement()
    {
        foreach (var item in Wheel)
        {
            item.enabled = false;
        }
    }
}
