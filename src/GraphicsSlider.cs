/*
 * Binds a slider to the engine's quality level. It starts at the current level, and each change
 * sets the level from the slider value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSlider : SliderFunction
{
    #region Variables

    [SerializeField]
    private Toggle VsyncToggle;

    #endregion Variables

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();
        slider.value = QualitySettings.GetQualityLevel();
    }

    #endregion Unity Functions

    public override void OnValueChanged()
    {
        base.OnValueChanged();
        // The cast truncates, so a value of 2.7 selects level 2.
        QualitySettings.SetQualityLevel((int)slider.value);
        print("qualty: " + QualitySettings.names[QualitySettings.GetQualityLevel()] + slider.value);
    }
}
