using UnityEngine;

/// <summary>
/// Lets an object decide what happens to a projectile that hits it.
/// </summary>
public interface IProjectileInteraction
{
    /// <summary>
    /// Returns true when the projectile should be destroyed, false when it flies on.
    /// </summary>
    bool interact(Projectile hitProjectile, Vector3 hitpoint);
}
