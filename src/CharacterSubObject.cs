/*
 * Passes damage from a collider on part of a character on to the Character that owns it, so hits
 * on that part are handled by the parent.
 */
using UnityEngine;

public class CharacterSubObject : MonoBehaviour, IDamageable<int>
{
    [SerializeField]
    private Character parentChar;


    public void TakeDamage(int _damage, int _force = 0)
    {
        // Force is dropped here; the parent always receives zero.
        parentChar.TakeDamage(_damage, 0);
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        // Projectile hits with no parent assigned are only logged.
        if (!parentChar)
        {
            print("error");
            return;
        }
        parentChar.TakeDamage(_hit);
    }

    public Character GetParentCharacter()
    {
        return parentChar;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
