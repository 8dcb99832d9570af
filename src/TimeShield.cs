/*
 * Slows projectiles that pass through it: each sets the current scale as the projectile's time
 * scale and gets the instability and extra gravity. Every interaction raises the scale by
 * OverloadSpeed, clamped to 0..1, and each step the scale eases back toward Scale.
 */
using UnityEngine;

public class TimeShield : MonoBehaviour, IProjectileInteraction
{
    [SerializeField] private float Scale = .05f;
    [SerializeField] private float instabilize;
    [SerializeField] private float OverloadSpeed;

    [SerializeField] private float gravityIncrease;

    private float currScale;
    // Start is called before the first frame update
    public void Start()
    {
        currScale = Scale;
    }

    public void FixedUpdate()
    {
        // Closes deltaTime of the gap each step; a gap of 0.5 with a 0.02 step shrinks by 0.01.
        currScale += (this.Scale - currScale) * Time.deltaTime;
    }

    public void setActivated(bool active)
    {
        
        gameObject.SetActive(active);
    }

    public bool interact(Projectile hitProjectile, Vector3 hitpoint)
    {
        hitProjectile.setTimeScale(currScale, hitpoint);
        hitProjectile.Instability = instabilize;
        // Any positive instability also sets the projectile's StableRange to zero.
        if (instabilize > 0.0f)
        {
            hitProjectile.StableRange = 0.0f;
        }
        hitProjectile.addGravity(gravityIncrease);
        currScale += OverloadSpeed;
        currScale = Mathf.Clamp(currScale, 0, 1);
        return false;
    }
}
