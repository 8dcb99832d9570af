/*
 * Shows frames per second computed from the last frame's unscaled delta, refreshed every 0.2
 * seconds, so time scaling does not change the figure.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FPSCounter : MonoBehaviour
{
    public Text FPSDisplay;

    void OnEnable()
    {
        StartCoroutine(UpdateFPSCounter());
    }

    IEnumerator UpdateFPSCounter()
    {
        while (enabled)
        {
            // The cast truncates, so 0.016 s gives 62 rather than 62.5.
            FPSDisplay.text = ((int)(1f / Time.unscaledDeltaTime)).ToString();
            yield return new WaitForSeconds(0.2f);
        }
    }
}
