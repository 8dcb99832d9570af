/*
 * Applies a one-off blast on spawn: optionally fires projectiles in a random spread, damages each
 * damageable collider in range and pushes other rigidbodies, then removes this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Explosion : MonoBehaviour
{

    
    [SerializeField]
    int iDamage = 100;
    [SerializeField]
    float range = 5;
    [SerializeField]
    float fDamageFallof = 1;
    [SerializeField]
    float fForce = 10;

    [SerializeField]
    Projectile pr_Projectile;
    [SerializeField]
    int SpawnProjectiles = 0;


    void Start()
    {
        transform.rotation = Quaternion.identity;
       
        if (pr_Projectile != null)
        {
            for (int i = 0; i < SpawnProjectiles; i++)
            {
                // Each projectile aims along forward plus up to one unit of random sideways and
                // upward offset in either direction.
                Instantiate(pr_Projectile, transform.position, Quaternion.LookRotation(transform.forward+ transform.right *2*(UnityEngine.Random.value- 0.5f)+transform.up * 2*(UnityEngine.Random.value - 0.5f)));
            }
        }

        Collider[] hitColliders = Physics.OverlapSphere(transform.position, range);

        List<Rigidbody> noDuplicateRigids = new List<Rigidbody>();
        foreach (Collider _col in hitColliders)
        {
            Vector3 _force = _col.transform.position - transform.position;

            IDamageable<int> _damageable = _col.GetComponent<IDamageable<int>>();
            if (_damageable != null)
            {
                Vector3 _hitPoint = _col.ClosestPoint(transform.position);
                // Damage falls with the distance between centers: iDamage 100, distance 4 and
                // falloff 1 give 25.
                _damageable.TakeDamage(new ProjectileHit(_hitPoint, _hitPoint, _force, _force, (int)(iDamage / (_force.magnitude*fDamageFallof)), 0, fForce));

                // Damageable colliders only receive the hit and get no explosion force here.
                continue;
            }
            Rigidbody _rigidBody = _col.GetComponent<Rigidbody>();
            // Several colliders can share one Rigidbody; the list makes sure it is pushed only
            // once.
            if (_rigidBody && !noDuplicateRigids.Contains(_rigidBody))
            {
                _rigidBody.AddExplosionForce(fForce, transform.position, range);
                noDuplicateRigids.Add(_rigidBody);
            }
        }

        // Removes only this component; the GameObject stays.
        Destroy(this);
    }

    public Transform getTransform()
    {
        return transform;
    }
}
