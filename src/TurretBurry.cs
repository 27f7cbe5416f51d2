/*
 * On a collision with a layer 8 object, switches off its own collider and gravity and adds a tiny
 * ConstantForce that keeps pulling it downward.
 */
using UnityEngine;

public class TurretBurry : MonoBehaviour {

    void OnCollisionEnter(Collision  Col)
    {
        if (Col.gameObject.layer == 8)
        {
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Collider>().enabled = false;
            GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<Rigidbody>().useGravity = false;
            GetComponent<Rigidbody>().mass = 0.00000001f;
            this.gameObject.AddComponent<ConstantForce>();
            // A force of 1e-8 on a mass of 1e-8 gives about 1 m/s² of downward acceleration.
            GetComponent<ConstantForce>().force = new Vector3(0, -0.00000001f, 0);


        }
    }
}
