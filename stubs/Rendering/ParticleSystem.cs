// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state only, no particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool playOnAwake = true;

        // Not yet played or stopped by a call: follows playOnAwake while the object is active.
        [System.NonSerialized] private bool called;
        [System.NonSerialized] private bool playing;

        public bool isPlaying => called ? playing : playOnAwake && gameObject.activeInHierarchy;

        // Like Unity, Play and Stop also act on the particle systems below this one.
        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);

        public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);

        private void SetPlaying(bool value, bool withChildren)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
            foreach (ParticleSystem system in systems)
            {
                system.called = true;
                system.playing = value;
            }
        }
    }
}
