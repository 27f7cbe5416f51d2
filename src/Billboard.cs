/*
 * Each frame, turns this object to face the same way as the main camera, so it stays flat to the
 * view.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public Camera MainCamera;

    void Start()
    {

        MainCamera = Camera.main;

    }
    void Update()
    {
        if (MainCamera)
        {
            transform.LookAt(transform.position + MainCamera.transform.rotation * Vector3.forward, MainCamera.transform.rotation * Vector3.up);
        }
    }
}
