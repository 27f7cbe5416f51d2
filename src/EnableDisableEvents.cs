/*
 * Forwards this object's enable and disable callbacks to two UnityEvents configured in the
 * inspector.
 */
using UnityEngine;

public class EnableDisableEvents : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnEnableEvent;
    public UnityEngine.Events.UnityEvent OnDisableEvent;
 
    void OnEnable()
    {
        OnEnableEvent.Invoke();
    }
    void OnDisable()
    {
        OnDisableEvent.Invoke();
    }
}
