/*
 * Spins the attached rigidbody with a scaled-down torque at start. One second later it applies a
 * torque against the rigidbody's angular velocity at that moment. Each press of Space or Left Ctrl
 * adds the full torque forward or in reverse.
 */
using UnityEngine;
using System.Collections;

public class AngularVelocityTest : MonoBehaviour
{
    [SerializeField]
    Vector3 torque = Vector3.up;
    Rigidbody rbody;

    void Start()
    {
        rbody = GetComponent<Rigidbody>();
        rbody.AddTorque(torque / 7.01304f);

        StartCoroutine(Timer(1));
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            rbody.AddTorque(torque);
        }
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            rbody.AddTorque(-torque);
        }

    }

    void SecondTorque(Vector3 _torque)
    {
        rbody.AddTorque(_torque/7.01304f);
    }
    IEnumerator Timer(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        // The counter-torque is proportional to the spin left when the timer ends, so faster spins
        // get a stronger brake.
        rbody.AddTorque(-rbody.angularVelocity / 0.12f);
    }
}
