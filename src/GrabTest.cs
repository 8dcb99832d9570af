/*
 * Switches the AnimationSyncher on in OnGrab and off in OnUnGrab and keeps no other state.
 */
using UnityEngine;

public class GrabTest : MonoBehaviour
{
    public AnimationSyncher AnimSyncher;
    public void OnGrab()
    {
        AnimSyncher.SetActive(true);

    }
    public void OnUnGrab()
    {
        AnimSyncher.SetActive(false);
    }
}
