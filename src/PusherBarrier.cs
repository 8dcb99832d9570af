/*
 * Pushes a rigidbody tagged Player along each negated contact normal on every physics step while
 * it touches this barrier. Each contact applies mass times PushStrength, so more contacts push
 * harder.
 */
using UnityEngine;

public class PusherBarrier : MonoBehaviour
{
    [SerializeField]
    private float PushStrength = 80f;
    void OnCollisionStay(Collision collision)
    {
        if (!collision.rigidbody || collision.rigidbody.tag != "Player")
        {
            return;
        }

        foreach (ContactPoint contact in collision.contacts)
        {
            collision.rigidbody.AddForce(-contact.normal * collision.rigidbody.mass * PushStrength);//push force scales with characterbody mass
        }

    }
}
