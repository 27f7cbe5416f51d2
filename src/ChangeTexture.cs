/*
 * Has no behaviour; Start is empty.
 */
using UnityEngine;

public class ChangeTexture : MonoBehaviour
{
    
    void Start()
    {
    }
}
