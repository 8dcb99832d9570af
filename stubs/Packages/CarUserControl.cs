// Stand-in for UnityStandardAssets.Vehicles.Car.CarUserControl (the project's edited Standard Assets): reads the driving axes while enabled.
using System;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarUserControl : MonoBehaviour
    {
        // The latest input: steering ("Horizontal"), throttle/brake ("Vertical") and handbrake ("Jump").
        [NonSerialized] public float Steering, Accel, Handbrake;

        void Update()
        {
            Steering = Input.GetAxis("Horizontal");
            Accel = Input.GetAxis("Vertical");
            Handbrake = Input.GetAxis("Jump");
        }

        // Lets go of every control.
        public void StopCar()
        {
            Steering = 0f;
            Accel = 0f;
            Handbrake = 0f;
        }
    }
}
