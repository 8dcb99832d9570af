// Stand-in for UnityEngine.AudioListener (Unity engine): the scene's ears; pause halts every AudioSource.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;

        // Called by StandIn.Reset(): back to full volume, not paused.
        internal static void ResetState() { volume = 1f; pause = false; }
    }
}
