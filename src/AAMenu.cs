/*
 * Keeps an anti-aliasing dropdown in step with the "AntiAliasing" player preference, which
 * defaults to index 3, and passes each change to the game manager's player when there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;


public class AAMenu : MonoBehaviour
{
	public Dropdown ref_Dropdown;


    private void OnValidate()
    {
        if (!ref_Dropdown)
        {
            ref_Dropdown = GetComponent<Dropdown>();
        }
    }

    protected virtual void Awake()
    {

        // The value is set before the listener is added, so loading the saved setting does not run
        // OnValueChanged.
        ref_Dropdown.value = PlayerPrefs.GetInt("AntiAliasing",3);
        ref_Dropdown.onValueChanged.AddListener((a) =>
        {
            OnValueChanged();
        });
    }

    public virtual void OnValueChanged()
    {

        PlayerPrefs.SetInt("AntiAliasing", ref_Dropdown.value);
        // Without a game manager or player, the choice is only stored.
        if (GameManager.getInstance() && GameManager.getInstance().rPlayer)
        {
            GameManager.getInstance().rPlayer.SetAA(ref_Dropdown.value);
        }
    }
}
