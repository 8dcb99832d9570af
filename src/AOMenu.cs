/*
 * Stores the ambient-occlusion dropdown choice under the "AmbientOcclusion" preference, which
 * defaults to index 3. On each change it looks up a post-process volume in the scene and fetches
 * that volume profile's ambient-occlusion settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;


public class AOMenu : MonoBehaviour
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
        // The value is set before the listener is added, so restoring the saved index does not
        // call OnValueChanged.
        ref_Dropdown.value = PlayerPrefs.GetInt("AmbientOcclusion",3);
        ref_Dropdown.onValueChanged.AddListener((a) =>
        {
            OnValueChanged();
        });
    }

    public virtual void OnValueChanged()
    {
        PlayerPrefs.SetInt("AmbientOcclusion", ref_Dropdown.value);
        if (ref_Dropdown.value == 0)
        {

        }
        if (ref_Dropdown.value == 1)
        {

        }
        // FindObjectOfType returns a single volume even when there are several. It returns null
        // when there are none, and the check below skips that case.
        PostProcessVolume pVolume = FindObjectOfType<PostProcessVolume>();
        if (pVolume)
        {
            AmbientOcclusion aO;
            // TryGetSettings leaves aO null when the profile has no ambient-occlusion effect.
            pVolume.profile.TryGetSettings(out aO);
            if (aO)
            {

            }
        }
    }
}
