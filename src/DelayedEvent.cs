/*
 * Invokes a UnityEvent once, fDelay seconds after Start; it does not fire again when the object is
 * re-enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DelayedEvent : MonoBehaviour
{
    public UnityEvent afteDelay;

    public float fDelay;
    void Start()
    {
        StartCoroutine(WaitForEvent());
    }

    IEnumerator WaitForEvent()
    {

        yield return new WaitForSeconds(fDelay);
        afteDelay.Invoke();
    }
}
