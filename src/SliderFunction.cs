using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for settings sliders: calls OnValueChanged whenever the Slider on this object changes.
/// </summary>
public class SliderFunction : MonoBehaviour
{
    protected Slider slider;

    protected virtual void Awake()
    {
        slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener((value) => OnValueChanged());
    }

    public virtual void OnValueChanged()
    {
    }
}
