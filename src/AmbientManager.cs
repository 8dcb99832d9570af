/*
 * Blends scene lighting, fog, camera far clipping and looping background audio between per-area
 * settings and a scene-wide default. AmbientArea trigger volumes report the player tag entering or
 * leaving to AmbientManager.instance, which must have run Start first. The manager tracks the area
 * in effect plus the areas entered earlier and still overlapped, so leaving an inner area returns
 * to an outer one. Entering and leaving only set targets, and FixedUpdate moves RenderSettings and
 * the player camera toward them each physics step while crossfading from one audio source to
 * another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// A trigger volume carrying one set of ambient, fog, clipping and audio settings.
/// </summary>
public class AmbientArea : MonoBehaviour
{
    [SerializeField]
    public Color AreaAmbientColor;

    [SerializeField]
    public Color AreaFogColor;

    [SerializeField]
    public Vector2 AreaFogDist;

    [SerializeField]
    public float AmbientFadeSpeed = 1;

    [SerializeField]
    public AudioSource AreaAudio;

    /// <summary>
    /// Filled in Start from the source's inspector volume, so a fade brings the area audio up to
    /// that level.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public float MaxAudioVolume;

    public float farClippingPlane = 1500;

    /// <summary>
    /// Hidden in Start, shown while the player is inside and hidden again on exit.
    /// </summary>
    [SerializeField]
    public GameObject[] ActiveWhenInside;

    public float AudioFadeSpeed = 1;

    void OnValidate()
    {
        if (AreaAudio == null)
        {
            AreaAudio = GetComponent<AudioSource>();
        }

        if (AreaAudio)
        {
            AreaAudio.loop = true;
        }
    }

    void Start()
    {
        if (AreaAudio == null)
        {
            AreaAudio = GetComponent<AudioSource>();
        }

        if (AreaAudio)
        {
            AreaAudio.loop = true;
        }

        if (AreaAudio)
        {
            // Kept silent until the manager plays it as a crossfade target.
            AreaAudio.Stop();
            MaxAudioVolume = AreaAudio.volume;
        }

        foreach(GameObject _go in ActiveWhenInside)
        {
            if (_go)
                _go.SetActive(false);
            else
                Debug.LogError("Missing Reference: " + gameObject.name);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            AmbientManager.instance.EnterAmbientArea(this);
            foreach (GameObject _go in ActiveWhenInside)
            {
                _go.SetActive(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            AmbientManager.instance.ExitAmbientArea(this);
            foreach (GameObject _go in ActiveWhenInside)
            {
                _go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Copies the current global render settings into this area, so its fog and ambient match the
    /// scene default.
    /// </summary>
    public void SetToGlobal()
    {
        AreaAmbientColor = RenderSettings.ambientLight;
        AreaFogColor = RenderSettings.fogColor;
        AreaFogDist.x = RenderSettings.fogStartDistance;
        AreaFogDist.y = RenderSettings.fogEndDistance;
    }

}

public class AmbientManager : MonoBehaviour
{
    public static AmbientManager instance;

    public AudioSource stdAudioSource;

    [SerializeField]
    [HideInInspector]
    private float stdAudioVolume;

    /// <summary>
    /// The source fading out, while TargetSource is the one fading in.
    /// </summary>
    [SerializeField]
    private AudioSource StartingSource;

    [SerializeField]
    private AudioSource TargetSource;

    public float AudioFadeSpeed = 15;
    private float stdAudioFadeSpeed = 15;

    /// <summary>
    /// Crossfade position: 0 means all StartingSource, 1 means all TargetSource.
    /// </summary>
    [SerializeField][Range(0, 1)]
    private float fade;
    private float fadeTarget = 0;

    [SerializeField]
    private Color stdAmbientColor;

    [SerializeField]
    private Color TargetAmbientColor;

    private float AmbientFadeSpeed = 1;

    [SerializeField]
    private Color stdFogColor;

    [SerializeField]
    private Color TargetFogColor = Color.grey;

    [SerializeField]
    private Vector2 stdFogDist;

    [SerializeField]
    private Vector2 TargetFogDistance;

    public float currentMaxVolume = 1;
    private float targetMaxVolume = 1;

    [SerializeField]
    [HideInInspector]
    private float stdMaxVolume = 1;

    private float targetClippingPlane = 0;
    private float stdClippingPlane = 0;

    AmbientArea currentArea;

    int triggerEnterCounter;

    /// <summary>
    /// Areas that were current before a newer one was entered and that the player has not left yet,
    /// the oldest at index 0.
    /// </summary>
    List<AmbientArea> currentAreasQueue;

    /// <summary>
    /// Takes the render settings present at the time as the defaults that AmbientFadeOut returns
    /// to, and Start calls it too, so the defaults come from the scene at Start.
    /// </summary>
    void OnValidate()
    {
        if (stdAudioSource == null)
        {
            stdAudioSource = GetComponent<AudioSource>();
        }

        if (stdAudioSource)
        {
            stdAudioVolume = stdAudioSource.volume;
            stdMaxVolume = stdAudioSource.volume;
        }

        StartingSource = stdAudioSource;

        stdAmbientColor = RenderSettings.ambientLight;
        TargetAmbientColor = stdAmbientColor;

        stdFogColor = RenderSettings.fogColor;
        TargetFogColor = stdFogColor;

        stdFogDist.x = RenderSettings.fogStartDistance;
        stdFogDist.y = RenderSettings.fogEndDistance;
        TargetFogDistance = stdFogDist;

        stdAudioFadeSpeed = AudioFadeSpeed;

        // The default far clipping plane is a fixed value, not read from the camera.
        stdClippingPlane = 2500;
        targetClippingPlane = stdClippingPlane;
    }

    void Start()
    {
        instance = this;
        currentMaxVolume = stdMaxVolume;

        currentAreasQueue = new List<AmbientArea>();

        // No crossfade runs while TargetSource is empty, and AudioFade turns this into 0 for the
        // first fade.
        fade = 1;

        OnValidate();
    }

    public void FixedUpdate()
    {
        if (TargetSource)
        {
            if(StartingSource)
            {
                // Each source plays at its share of its own peak: at fade 0.25 the old source is
                // at 75 percent of currentMaxVolume and the new one at 25 percent of
                // targetMaxVolume.
                StartingSource.volume = (1 - fade) * currentMaxVolume;
            }

            TargetSource.volume = fade * targetMaxVolume;

            float curDis = fadeTarget - fade;

            // While fade is below fadeTarget, fade moves a fraction of the remaining gap, capped
            // at the gap; with AudioFadeSpeed 15 and a 0.02 second step, 30 percent of the gap
            // closes per step.
            fade += Mathf.Clamp(curDis * Time.fixedDeltaTime * AudioFadeSpeed, -curDis, curDis);
        }

        // Each value closes AmbientFadeSpeed times the step length of its remaining gap per
        // physics step; with speed 1 and 0.02 seconds that is 2 percent, so it approaches the
        // target gradually.
        RenderSettings.ambientLight += (TargetAmbientColor - RenderSettings.ambientLight) * AmbientFadeSpeed * Time.fixedDeltaTime;
        RenderSettings.fogColor += (TargetFogColor - RenderSettings.fogColor) * AmbientFadeSpeed * Time.fixedDeltaTime;

        RenderSettings.fogStartDistance += (TargetFogDistance.x - RenderSettings.fogStartDistance) * AmbientFadeSpeed * Time.fixedDeltaTime;
        RenderSettings.fogEndDistance += (TargetFogDistance.y - RenderSettings.fogEndDistance) * AmbientFadeSpeed * Time.fixedDeltaTime;

        // The far clipping plane eases the same way, only while a player exists.
        if (GameManager.GetPlayer())
        {
            GameManager.GetPlayer().ref_camera.farClipPlane -= (GameManager.GetPlayer().ref_camera.farClipPlane - targetClippingPlane) * AmbientFadeSpeed * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Drops all area tracking and starts fading back to the defaults.
    /// </summary>
    public void ResetBeforeLoad()
    {
        triggerEnterCounter = 0;
        fade = 1;
        AudioFadeOut();
        AmbientFadeOut();
        currentAreasQueue.Clear();
        currentArea = null;
    }


    public void EnterAmbientArea(AmbientArea newArea)
    {
        // Entering the current area or one still queued changes nothing, so overlapping triggers
        // do not restart fades.
        if (newArea == currentArea)
        {
            return;
        }

        if (currentAreasQueue.Contains(newArea))
        {
            return;
        }

        triggerEnterCounter++;

        AmbientFadeTo(newArea.AreaAmbientColor, newArea.AreaFogColor, newArea.AreaFogDist, newArea.farClippingPlane, newArea.AmbientFadeSpeed);

        // An area without audio keeps whichever source is already playing.
        if (newArea.AreaAudio != null)
        {
            if (currentArea)
            {
                // The outgoing source's peak is the current area's level, or the default level
                // when no area is current.
                currentMaxVolume = currentArea.MaxAudioVolume;
            }
            else
            {
                currentMaxVolume = stdMaxVolume;
            }
            targetMaxVolume = newArea.MaxAudioVolume;
            AudioFadeTo(newArea.AreaAudio, newArea.AudioFadeSpeed);
        }

        if (currentArea)
        {
            // The previous area stays queued so that leaving the new one can fall back to it.
            currentAreasQueue.Add(currentArea);
        }

        currentArea = newArea;
    }

    public void ExitAmbientArea(AmbientArea leftArea)
    {
        currentAreasQueue.Remove(leftArea);

        // Leaving a queued area while still inside the current one keeps the current one.
        if (leftArea != currentArea)
        {
            return;
        }

        if (currentAreasQueue.Count > 0)
        {
            // Taken out of the queue first, as a queued area is not entered again; the left area
            // that entering queues is dropped again.
            AmbientArea nextArea = currentAreasQueue[0];
            currentAreasQueue.RemoveAt(0);
            EnterAmbientArea(nextArea);
            currentAreasQueue.Remove(leftArea);
            return;
        }

        // With no outer area left, everything fades to the defaults at the leaving area's speeds.
        targetMaxVolume = stdMaxVolume;

        AmbientFadeSpeed = leftArea.AmbientFadeSpeed;
        AudioFadeSpeed = leftArea.AudioFadeSpeed;

        AmbientFadeOut();
        AudioFadeOut();

        print("Go to Default Ambient");

        currentArea = null;
    }

    void AudioFadeTo(AudioSource _TargetSource, float _Speed)
    {
        // Cancels a crossfade still waiting to finish, so only the newest one stops a source at
        // its end.
        StopAllCoroutines();
        StartCoroutine(AudioFade(_TargetSource, _Speed));
    }

    void AudioFadeOut()
    {
        // Nothing to do when no area audio has played or the default source is already the target.
        if(TargetSource == null || TargetSource == stdAudioSource)
        {
            return;
        }
        AudioFadeTo(stdAudioSource, AudioFadeSpeed);
    }

    /// <summary>
    /// The previous starting source is stopped at once and the previous target becomes the starting
    /// source.
    /// </summary>
    IEnumerator AudioFade(AudioSource _TargetSource, float _Speed)
    {
        if (TargetSource)
        {
            StartingSource.Stop();
        }

        _TargetSource.Play();

        if (TargetSource)
        {
            StartingSource = TargetSource;

            currentMaxVolume = TargetSource.volume;
        }
        TargetSource = _TargetSource;
        currentMaxVolume = StartingSource.volume;
        fadeTarget = 1;
        // Mirrors the position so the outgoing source keeps the larger share: if the last fade
        // reached 0.7, the new one starts at 0.3.
        fade = 0 + (1 - fade);
        AudioFadeSpeed = _Speed;

        // Once the fade is within 0.1 of its target, the faded-out source is stopped.
        yield return new WaitUntil(() => Mathf.Abs(fadeTarget - fade) < 0.1f);

        StartingSource.Stop();
    }

    /// <summary>
    /// Only sets targets, which FixedUpdate then blends toward.
    /// </summary>
    void AmbientFadeTo(Color _TargetAmbientColor, Color _TargetFogColor, Vector2 _TargetFogDistance, float _clippingPlane, float _FadeSpeed)
    {
        TargetAmbientColor = _TargetAmbientColor;
        TargetFogColor = _TargetFogColor;
        AmbientFadeSpeed = _FadeSpeed;

        TargetFogDistance.x = RenderSettings.fogStartDistance;
        TargetFogDistance.y = RenderSettings.fogEndDistance;
        TargetFogDistance = _TargetFogDistance;

        targetClippingPlane = _clippingPlane;
    }

    /// <summary>
    /// Fade targets go back to the defaults captured in OnValidate.
    /// </summary>
    void AmbientFadeOut()
    {
        //Set Target Distance to current Distance at Start for Setting to Default and Vice Versa
        TargetFogDistance.x = RenderSettings.fogStartDistance;
        TargetFogDistance.y = RenderSettings.fogEndDistance;

        TargetFogColor = stdFogColor;
        TargetAmbientColor = stdAmbientColor;
        TargetFogDistance = stdFogDist;

        targetClippingPlane = stdClippingPlane;

    }
}
