using UnityEngine;

/// <summary>
/// A one-shot sound: plays its AudioSource's clip when it starts and destroys its GameObject once
/// the clip has finished. Spawn places a copy of a SmartAudio prefab in the world.
/// </summary>
public class SmartAudio : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {
        // Spawner.SpawnAudio sets the field after adding this component; a prefab may leave it empty.
        if (!audioSource)
            audioSource = GetComponent<AudioSource>();

        // Without a clip there is nothing to wait for.
        if (!audioSource || !audioSource.clip)
        {
            Destroy(gameObject);
            return;
        }

        audioSource.Play();
        Destroy(gameObject, audioSource.clip.length);
    }

    /// <summary>
    /// Instantiates this prefab at pos, under parent when one is given, and returns the copy.
    /// </summary>
    public SmartAudio Spawn(Vector3 pos, Transform parent = null)
    {
        return Instantiate(this, pos, Quaternion.identity, parent);
    }

    /// <summary>
    /// Called on the copy right after Spawn, before it starts playing.
    /// </summary>
    public void setVolume(float volume)
    {
        if (!audioSource)
            audioSource = GetComponent<AudioSource>();

        if (audioSource)
            audioSource.volume = volume;
    }
}
