/*
 * Relays damage to a parent damageable set by Init or serialized by reference; on projectile hits
 * it also queues an impact effect at the hit point.
 */
using UnityEngine;

public class DamagebleSubObject : MonoBehaviour, IDamageable<int>
{
    [SerializeReference]
    public IDamageable<int> parent;

    public void Init(IDamageable<int> _parent)
    {
        parent = _parent;
    }

    public void TakeDamage(int _damage, int _force = 0)
    {
        // Force is dropped; the parent receives zero.
        parent.TakeDamage(_damage, 0);
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        print("Sub Damage");
        parent.TakeDamage(_hit);
        // Queued with container index 0 and no surface, so the first material's effects are used,
        // facing along the hit normal.
        Spawner.SpawnEffect(null, 0, _hit.vPoint, Quaternion.LookRotation(_hit.vNormal));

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
