/*
 * Toggles a sibling Light at a fixed interval while enabled, playing a sibling AudioSource on each
 * toggle when one exists.
 */
using System.Collections;
using UnityEngine;

public class BlinkingLight : MonoBehaviour
{
    // Inspector members
    [SerializeField, HideInInspector]
    Light m_Light;
    [SerializeField, HideInInspector]
    protected AudioSource m_AudioSource;
    public float m_Interval = 0.5f;


    // Inspector events
    void OnValidate()
    {
        // Filled in the editor whenever values change, so the Light and AudioSource must sit on
        // this same GameObject.
        m_Light = GetComponent<Light>();
        m_AudioSource = GetComponent<AudioSource>();
    }

    // Event callbacks
    void OnEnable()
    {
        StartCoroutine(Blink());
    }

    // Blinking control
    IEnumerator Blink()
    {
        // A random first wait of up to one interval keeps several lights from blinking in step.
        yield return new WaitForSeconds(m_Interval * Random.value);

        for (; ; )
        {
            yield return new WaitForSeconds(m_Interval);
            m_Light.enabled = !m_Light.enabled;
            if (m_AudioSource) { m_AudioSource.Play(); }
        }
    }

    void OnDisable()
    {
        // Ends the blink loop so that the next OnEnable runs a single new one.
        StopAllCoroutines();
    }
}
