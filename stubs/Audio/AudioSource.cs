// Stand-in for UnityEngine.AudioSource (Unity engine): play state and playback time, no sound output.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float pitch = 1f;
        public float spatialBlend;
        public float spread;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        [SerializeField] private float m_Volume = 1f;

        [NonSerialized] private bool m_Playing;
        [NonSerialized] private float m_Time;
        [NonSerialized] private int m_PlayFrame = -1;

        // Kept between 0 and 1, as Unity does.
        public float volume
        {
            get => m_Volume;
            set => m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        // A disabled or inactive source is silent.
        public bool isPlaying => m_Playing && isActiveAndEnabled;

        // Seconds into the clip.
        public float time
        {
            get => m_Playing ? m_Time : 0f;
            set => m_Time = value < 0f ? 0f : value;
        }

        // Starts the clip from the beginning; a disabled source or one without a clip does not play.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_Playing = true;
            m_Time = 0f;
            m_PlayFrame = Time.frameCount;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        // Disabling stops the clip; Play On Awake plays each time the source becomes enabled and
        // active, before any script's Start.
        internal override void EngineEnable(bool live)
        {
            if (!live) Stop();
            else if (playOnAwake) Play();
        }

        // Called once a frame while enabled and active: advances the clip at |pitch| in scaled time.
        internal override void EngineUpdate()
        {
            // The frame Play was called in does not count toward the clip.
            if (!m_Playing || m_PlayFrame == Time.frameCount || AudioListener.pause) return;
            float length = clip != null ? clip.length : 0f;
            m_Time += Time.deltaTime * Math.Abs(pitch);
            if (m_Time < length) return;
            if (loop && length > 0f) m_Time %= length;
            else Stop();
        }
    }
}
