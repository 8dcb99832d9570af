/*
 * When the projectile hits something, it spawns a bouncing flare rigidbody pushed along the
 * reflected move direction, then stops the linked particle trail if one is set.
 */
using UnityEngine;

public class FlareProjectile : Projectile
{
    public Rigidbody pr_BounceFlare;
    public ParticleSystem ref_particles;
    public float bounce = 1.0f;
    protected override void OnHit(RaycastHit _hit)
    {
        // The flare starts 0.2 units out along the surface normal so it does not begin inside the
        // collider that was hit.
        var flare = Instantiate(pr_BounceFlare, _hit.point + _hit.normal * 0.2f, Quaternion.identity);
        flare.AddForce(Vector3.Reflect(MoveVector, _hit.normal) * bounce, ForceMode.VelocityChange);

        if (ref_particles)
        {
            ref_particles.Stop();
        }
    }
}
