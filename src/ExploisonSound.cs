/*
 * Plays the attached AudioSource whenever OnSpawned is called, and RequireComponent makes sure
 * that source exists.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ExploisonSound : MonoBehaviour
{
    AudioSource Source;
    private void Awake()
    {
        Source = GetComponent<AudioSource>();
    }
    void OnSpawned()
    {
        Source.Play();
    }
}
