// Stand-in for UnityStandardAssets.Vehicles.Car.CarAudio (the project's edited Standard Assets): starts and stops the car's engine sources.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarAudio : MonoBehaviour
    {
        // Plays (looping) or stops every AudioSource on the car's object.
        public void SetSoundPlaying(bool play)
        {
            foreach (AudioSource source in GetComponents<AudioSource>())
            {
                if (!play) source.Stop();
                else if (!source.isPlaying)
                {
                    source.loop = true;
                    source.Play();
                }
            }
        }
    }
}
