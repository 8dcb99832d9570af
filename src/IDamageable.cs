using UnityEngine;

/// <summary>
/// Anything that takes damage; T is the type of the damage amount (the project uses int).
/// </summary>
public interface IDamageable<T>
{
    void TakeDamage(T damage, int force = 0);

    void TakeDamage(ProjectileHit hit);

    /// <summary>
    /// The character this object belongs to, or null if it is not part of one.
    /// </summary>
    Character GetParentCharacter();

    Transform GetTransform();
}
