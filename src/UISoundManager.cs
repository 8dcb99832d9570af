/*
 * Sets a warning sound's volume from a shared warning strength, and plays a separate alert that,
 * once raised, stops the warning and blocks warning updates until it is cleared. The last instance
 * to run Start is stored in insance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISoundManager : MonoBehaviour
{
    public static UISoundManager insance;

    bool bAlert = false;

    [SerializeField]
    public AudioSource ref_WarningPlayer, ref_Alert;

    /// <summary>
    /// Static, so all instances share it; setWarningStrength can only raise it.
    /// </summary>
    private static float warningStrength = 0;

    void Start()
    {
        insance = this;
    }

    void FixedUpdate()
    {
        // Volume is refreshed every physics step while the strength is above zero.
        if (warningStrength > 0)
            updateWarning();
    }

    void updateWarning()
    {
        if (ref_WarningPlayer == null)
        {
            return;
        }

        ref_WarningPlayer.volume = warningStrength;


    }

    public void setWarningStrength(float newWarningStrength)
    {
        if (bAlert)
            return;
        if (warningStrength < newWarningStrength)
        {
            warningStrength = newWarningStrength;
        }
        // Zero or below stops the sound, even though the stored strength keeps its higher value.
        if (newWarningStrength <= 0)
        {
            ref_WarningPlayer.Stop();
        }
        else if (!ref_WarningPlayer.isPlaying)
        {
            ref_WarningPlayer.Play();

        }

    }

    public void setAlert(bool val)
    {
        // Only the change from not alerting to alerting stops the warning and starts the alert;
        // repeated true calls do nothing more.
        if (val && !bAlert)
        {
            if (ref_WarningPlayer)
            {
                ref_WarningPlayer.Stop();
                print("Stop");
            }
            if (ref_Alert)
                ref_Alert.Play();
        }
        bAlert = val;
    }
}
