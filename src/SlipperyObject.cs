/*
 * Pushes a touching rigidbody downhill along the first contact's surface, as acceleration times
 * mass / 80, so heavier bodies slide faster.
 */
using UnityEngine;

public class SlipperyObject : MonoBehaviour
{
    [SerializeField] private float strength = 1f;
    private void OnCollisionStay(Collision collision)
    {
        if (!collision.rigidbody)
        {
            return;
        }

        collision.rigidbody.AddForce(Vector3.ProjectOnPlane(Vector3.down * strength, collision.contacts[0].normal) * (collision.rigidbody.mass / 80f), ForceMode.Acceleration);
    }
}
