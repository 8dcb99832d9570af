using UnityEngine;

public class Penetratable : MonoBehaviour, IProjectileInteraction
{
    [SerializeField] float minVelocity = 0.1f;
    public bool interact(Projectile hitProjectile, Vector3 hitpoint)
    {
        // At or below minVelocity the projectile is stopped here; faster ones return false and
        // pass through.
        if (hitProjectile.getSpeed() <= minVelocity)
        {
            //projektil piercen, normalerweise wenn beim hit des objecti stop muss projektil projektil sein
            return true;
        }
        else
        {
            return false;
        }
    }
}
