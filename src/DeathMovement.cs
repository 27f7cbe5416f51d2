using UnityEngine;

public class DeathMovement : MonoBehaviour
{
    bool godown;
    // Start is called before the first frame update
    void Start()
    {
        // The unit lives 8 seconds and sinks from 2 seconds at 1 unit per second, about 6 units in
        // all.
        Destroy(gameObject ,8f);
        Invoke("godownchange", 2f);
    }

    // Update is called once per frame
    void Update()
    {
        if(godown)
        {
            transform.position += Vector3.down * Time.deltaTime;
        }
    }

    void godownchange()
    {
        godown = true;
    }
}
