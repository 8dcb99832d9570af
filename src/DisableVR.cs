/*
 * Turns XR off and restores auto-rotating screen orientation each time the component is enabled,
 * in edit mode as well. StartVR instead locks landscape and asks for a named device through a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

using UnityEngine.XR;

[ExecuteInEditMode]
public class DisableVR : MonoBehaviour
{
    void OnEnable()
    {
        StopVR();
    }

    void StopVR()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
        XRSettings.enabled = false;
    }

    void StartVR()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        StartCoroutine(LoadDevice("cardboard"));
        XRSettings.enabled = true;
    }
    /// <summary>
    /// XR is switched on and landscape is set again one frame after the device load is requested,
    /// not in the same frame.
    /// </summary>
    IEnumerator LoadDevice(string newDevice)
    {
        XRSettings.LoadDeviceByName(newDevice);
        yield return null;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        XRSettings.enabled = true;
    }


}
