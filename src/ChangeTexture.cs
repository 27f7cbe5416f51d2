using UnityEngine;
using ArmyPro;

public class ChangeTexture : MonoBehaviour
{
    
    void Start()
    {
    }
}
