using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random, on its AudioSource (or the one on this object).
/// </summary>
public class AudioPicker : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] Clips;

    [SerializeField]
    private AudioSource audioSource;

    public void Play()
    {
        if (!audioSource)
            audioSource = GetComponent<AudioSource>();

        if (!audioSource || Clips.Length == 0)
            return;

        audioSource.clip = Clips[Random.Range(0, Clips.Length)];
        audioSource.Play();
    }
}
