/*
 * Restores the field of view from the "FOV" preference, which defaults to 65. On each change it
 * stores the value and applies it through the game manager.
 */
using UnityEngine;

public class FovSlider : SliderFunction
{
    protected override void Awake()
    {
        base.Awake();
        slider.value = PlayerPrefs.GetFloat("FOV", 65);
    }
    public override void OnValueChanged()
    {
        base.OnValueChanged();
        PlayerPrefs.SetFloat("FOV", slider.value);
        GameManager.getInstance().SetFov(slider.value);
    }
}
