using UnityEngine;

/// <summary>
/// Turns its object about Axis at Speed degrees a second while enabled.
/// </summary>
public class ObjectRotator : MonoBehaviour
{
    public Vector3 Axis = Vector3.right;
    public float Speed = 360f;

    void Update()
    {
        float step = Speed * Time.deltaTime;
        transform.Rotate(Axis.x * step, Axis.y * step, Axis.z * step, Space.Self);
    }
}
