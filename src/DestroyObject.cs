/*
 * DestroyItself destroys this GameObject at the end of the current frame.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour
{ 
    public void DestroyItself()
    {
        Destroy(gameObject);
    }
}
