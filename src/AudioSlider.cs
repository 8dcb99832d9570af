/*
 * Restores the master-audio slider from the "MasterAudio" preference, which defaults to 1, after
 * the base setup, and saves every change back to it.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioSlider : SliderFunction
{
    protected override void Awake()
    {
        base.Awake();
        slider.value = PlayerPrefs.GetFloat("MasterAudio", 1);
    }
 
    public override void OnValueChanged()
    {
        base.OnValueChanged();
        PlayerPrefs.SetFloat("MasterAudio", slider.value);
    }
}
