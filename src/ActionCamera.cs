/*
 * Plays a short slow-motion cutaway: SetTarget hides the main camera, locks the player controls
 * and slows time, Update keeps this camera aimed at the target, and ResetTimer later restores
 * everything and hides ActionObj.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionCamera : MonoBehaviour
{
    public Transform Target;
    public GameObject MainCameraObj;
    public CanvasGroup PlayerControls;
    public GameObject ActionObj;
    void Update()
    {
        if (Target)
        {
            transform.LookAt(Target);
        }
    }

    public void SetTarget(Transform target)
    {
        Target = target;
        MainCameraObj.SetActive(false);
        ToggleControls(false);
        Time.timeScale = 0.2f;
        StartCoroutine(ResetTimer());
    }

    IEnumerator ResetTimer()
    {
        // WaitForSeconds counts scaled time, so at timeScale 0.2 this 0.8 s wait lasts about 4
        // real seconds.
        yield return new WaitForSeconds(0.8f);

        MainCameraObj.SetActive(true);
        ToggleControls(true);
        Time.timeScale = 1.0f;
        ActionObj.SetActive(false);
    }

    public void ToggleControls(bool State)
    {
        if(State)
        {
            PlayerControls.alpha = 1;
        }
        PlayerControls.interactable = State;
        PlayerControls.blocksRaycasts = State;
    }
}
