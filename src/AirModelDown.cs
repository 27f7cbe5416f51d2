/*
 * Removes this object's BoxCollider when it collides with anything on layer index 31.
 */
using UnityEngine;

public class AirModelDown : MonoBehaviour
{
    private void OnCollisionEnter(Collision Col)
    {
        if (Col.gameObject.layer == 31)
        {
            Destroy(GetComponent<BoxCollider>());
        }
        
    }
}
