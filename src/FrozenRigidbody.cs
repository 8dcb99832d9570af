/*
 * Keeps a Rigidbody kinematic until anything collides with it or damages it, after which physics
 * takes over.
 */
using UnityEngine;

public class FrozenRigidbody : MonoBehaviour, IDamageable<int>
{
    public Rigidbody rbody;

    private void OnValidate()
    {
        // OnValidate runs in the editor, so rbody is filled there and must be saved with the
        // object.
        rbody = GetComponent<Rigidbody>();
        if (rbody)
        {
            rbody.isKinematic = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        rbody.isKinematic = false;
    }

    public void TakeDamage(int _damage, int _force)
    {
        rbody.isKinematic = false;
        
    }

    public void TakeDamage(ProjectileHit _hit)
    {
       
        TakeDamage(0, 0);
        rbody.isKinematic = false;
    }

    public Character GetParentCharacter()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
