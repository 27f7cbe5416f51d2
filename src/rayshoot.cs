/*
 * Draws a straight trail by setting the LineRenderer's first two points to StartPoint and AimPoint
 * whenever DrawRay is called.
 */
using UnityEngine;

public class rayshoot : MonoBehaviour {

    public LineRenderer Trail;
    public Vector3 StartPoint;
    public Vector3 AimPoint;
    
    
    public void DrawRay()
    {
        Trail.SetPosition(0, StartPoint);
        Trail.SetPosition(1, AimPoint);
    }
}
