// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): a mixer asset, only a type here.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
