using UnityEngine;

/// <summary>
/// Plays a random clip for the surface that was stepped on; a surface without clips uses the
/// DEFAULT clips.
/// </summary>
public class MatAudioPicker : MonoBehaviour
{
    public enum MATERIAL
    {
        DEFAULT,
        MUD
    }

    /// <summary>
    /// The clips of one surface.
    /// </summary>
    [System.Serializable]
    public class SurfaceClips
    {
        public MATERIAL material;
        public AudioClip[] clips;
    }

    [SerializeField]
    private SurfaceClips[] Surfaces;

    [SerializeField]
    private AudioSource audioSource;

    public void Play(MATERIAL _material)
    {
        if (!audioSource)
            audioSource = GetComponent<AudioSource>();

        AudioClip[] clips = GetClips(_material);
        if (clips == null)
            clips = GetClips(MATERIAL.DEFAULT);

        if (!audioSource || clips == null)
            return;

        audioSource.clip = clips[Random.Range(0, clips.Length)];
        audioSource.Play();
    }

    /// <summary>
    /// The first non-empty clip list of that surface, or null.
    /// </summary>
    AudioClip[] GetClips(MATERIAL _material)
    {
        for (int i = 0; i < Surfaces.Length; i++)
        {
            if (Surfaces[i] != null && Surfaces[i].material == _material && Surfaces[i].clips != null && Surfaces[i].clips.Length > 0)
                return Surfaces[i].clips;
        }
        return null;
    }
}
