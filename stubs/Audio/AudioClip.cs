// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with a length, no sample data.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int m_Samples;
        [SerializeField] private int m_Frequency;

        private AudioClip() { }

        // Length in seconds: samples / frequency.
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { m_Samples = lengthSamples, m_Frequency = frequency };
            clip.name = name;
            return clip;
        }
    }
}
