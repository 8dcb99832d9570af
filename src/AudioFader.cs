/*
 * Crossfades between two AudioSources on this object: SourceA plays at volume 1 - fade and SourceB
 * at volume fade. Start makes sure both sources exist. PlayClip starts a clip on one source and
 * sets fadeTarget. FixedUpdate then eases fade toward that target.
 */
using UnityEngine;

/// <summary>
/// Transitions between audio sources, One Clips's effect transitions into next clips
/// </summary>
public class AudioFader : MonoBehaviour
{
    AudioSource SourceA, SourceB;
    
    float fade;
    float fadeTarget;
    public float Speed = 15f;

    // Start is called before the first frame update
    void Start()
    {
        AudioSource[] mSources = GetComponents<AudioSource>();

        if(mSources.Length > 0)
            SourceA = mSources[0];
        if (mSources.Length > 1)
            SourceB = mSources[1];
        if(!SourceA)
        {
            SourceA = gameObject.AddComponent<AudioSource>();
        }
        // A SourceB created here copies the spatial settings from SourceA, so both sources sound
        // the same in 3D space.
        if(!SourceB)
        {
            SourceB = gameObject.AddComponent<AudioSource>();
            SourceB.volume = SourceA.volume;

            SourceB.spatialBlend = SourceA.spatialBlend;
            SourceB.spread = SourceA.spread;
            SourceB.minDistance = SourceA.minDistance;
            SourceB.maxDistance = SourceA.maxDistance;
        }
    }

    private void FixedUpdate()
    {
        // Volumes are applied before fade moves, so they trail the fade by one physics step.
        SourceA.volume = 1f - fade;
        SourceB.volume = fade;

        // Each step closes a fixed share of the gap to the target; with Speed 15 and a 0.02 fixed
        // step that share is 0.3, so fade goes 0, 0.3, 0.51, 0.657 toward 1.
        fade += (fadeTarget - fade) * Time.fixedDeltaTime * Speed;
    }

    public void PlayClip(AudioClip clip, bool interrupt = true)
    {
        // With interrupt true, the call is ignored while either source is still playing.
        if(interrupt)
        {
            if (SourceA.isPlaying || SourceB.isPlaying)
            {
                return;
            }
        }

        // When nothing is playing, the clip starts on SourceA at full volume at once, with no
        // fade.
        if(!SourceA.isPlaying && !SourceB.isPlaying)
        {
            SourceA.clip = clip;
            SourceA.Play();

            fade = 0;
            fadeTarget = 0;

            return;
        }

        // The new clip starts on the quieter source and the fade moves over to it.
        if(fade >= 0.5f)
        {
            SourceA.clip = clip;
            SourceA.Play();
            fadeTarget = 0;
        }
        else if(fade < 0.5f)
        {
            SourceB.clip = clip;
            SourceB.Play();
            fadeTarget = 1;
        }
    }
}
