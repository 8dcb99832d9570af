/*
 * Turns number-key presses into indices into clips and hands the chosen clip to the AudioFader on
 * the same object.
 */
using UnityEngine;

public class AudioFadeTester : MonoBehaviour
{
    #region Variables

    private AudioFader fader;

    [SerializeField]
    private AudioClip[] clips;

    #endregion

    #region Unity Functions

    void Start()
    {
        fader = GetComponent<AudioFader>();
    }

    void OnGUI()
    {
        Event e = Event.current;
        if (e.isKey && Input.anyKeyDown)
        {
            // Alpha keys are consecutive in KeyCode, so Alpha1 gives 1 and therefore index 0.
            // Alpha0 and keys below it give negative indices, which SelectClip ignores.
            int keyNum = (int)e.keyCode - (int)KeyCode.Alpha0;
            SelectClip(keyNum - 1);
        }
    }

    #endregion

    #region Functions

    private void SelectClip(int clipIndex)
    {
        // Any index outside the array, including one from a non-digit key, is dropped here.
        if (clipIndex >= 0 && clipIndex < clips.Length)
        {
            fader.PlayClip(clips[clipIndex], true);
        }
    }

    #endregion
}
