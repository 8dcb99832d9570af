/*
 * Flips the enabled state of the assigned camera each time Key is pressed down.
 */
using UnityEngine;

public class ToggleActive : MonoBehaviour
{
    public Camera toggle;
    public KeyCode Key;
    void Update()
    {
        if (Input.GetKeyDown(Key))
        {
            toggle.enabled = !toggle.enabled;
        }
    }
}
