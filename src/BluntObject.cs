/*
 * Damages whatever damageable it hits, but only while the object moved at least minSpeed during
 * the last physics step.
 */
using UnityEngine;

public class BluntObject : MonoBehaviour
{
    [SerializeField]
    private int Damage = 20;

    [SerializeField]
    private int Force = 20;

    [SerializeField]
    private float minSpeed;

    private float velocity;

    private Vector3 lastPos;

    void FixedUpdate()
    {
        // Speed is distance per FixedUpdate rather than per second, so minSpeed and Force use
        // those units; moving 0.1 units with Force 20 passes a force of 2.
        velocity = Vector3.Distance(lastPos, transform.position);
        lastPos = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (velocity < minSpeed)
            return;

        // A damageable touched at several contacts is damaged once, at the first.
        for (int i = 0; i < collision.contactCount; i++)
        {
            IDamageable<int> dmg = collision.GetContact(i).otherCollider.GetComponent<IDamageable<int>>();
            if (dmg != null)
            {
                dmg.TakeDamage(Damage, (int)(velocity * Force));
                break;
            }
        }
    }
}
