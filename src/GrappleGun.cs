/*
 * Grapple launcher built on Gun. Fire spawns a hook with random spread and hands it the owner's
 * rigidbody and hand transform, recording it as the last hook and in a list. In single mode the
 * next trigger pull releases the held hook instead of firing, and the view-model grapple is hidden
 * while a hook is out. In multi mode the secondary button releases the oldest hook with a boost
 * divided by the number attached. Holstering or dropping releases every hook.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrappleGun : Gun
{
    [SerializeField]
    GrappleProjectile pr_GrappleProjectile;
    GrappleProjectile ref_lastProjectile;

    [SerializeField]
    bool MultiGrapples = true;
    List<GrappleProjectile> ref_lastProjectiles = new List<GrappleProjectile>();

    public GameObject ref_GrappleinViewModel;

    public float BoostMultiplier = 1.0f;

    protected override bool UseAmmo(int amount = 1)
    {
        // Returning false after a release makes Gun.Update treat the pull as empty, and
        // FireButtonUp clears the held trigger so the next frame does not fire a new hook.
        if (!MultiGrapples)
        {
            rRecoilSp.SetAiming(false);

            if (ref_lastProjectile)
            {
                //Release last projectile
                ref_lastProjectile.Release();
                ref_lastProjectile = null;

                if(ref_GrappleinViewModel)
                {
                    ref_GrappleinViewModel.SetActive(true);
                }

                FireButtonUp();
                return false;
            }
        }

        return base.UseAmmo(amount);
    }
    public override void Fire()
    {
        // Adds a random offset of up to half fBulletSpread on each axis to the forward direction.
        Vector3 shootDirection = transform.forward + new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * fBulletSpread;
        ref_lastProjectile = Instantiate(pr_GrappleProjectile, transform.position, Quaternion.LookRotation(shootDirection));
        ref_lastProjectile.Init(rRecoilSp.parent.GetTransform().GetComponent<Rigidbody>(), rRecoilSp.parent.GetUseHand());

        ref_lastProjectiles.Add(ref_lastProjectile);

        if (!MultiGrapples && ref_GrappleinViewModel)
        {
            ref_GrappleinViewModel.SetActive(false);
        }

        FireEffects();
    }

    public override bool FireSecondary()
    {
        if(!MultiGrapples)
        {
            return base.FireSecondary();
        }

        //Calling Mutligrapple second function only releases
        if (ref_lastProjectiles.Count > 0)
        {
            GrappleProjectile gp = ref_lastProjectiles[0];

            // Example: with BoostMultiplier 1 and two hooks out, the first is released with 0.5
            // and the remaining one later with 1.
            gp.Release(BoostMultiplier / ref_lastProjectiles.Count); //Booststrength proportional to how many greapples were used
            ref_lastProjectiles.Remove(gp);
            if(ref_GrappleinViewModel)
            {
                ref_GrappleinViewModel.SetActive(true);
            }
        }

        return true;
    }

    public override void OnDrop()
    {
        base.OnDrop();
        foreach (GrappleProjectile gp in ref_lastProjectiles)
        {
            gp.Release();
        }
        ref_lastProjectiles.Clear();
        if (ref_GrappleinViewModel)
        {
            ref_GrappleinViewModel.SetActive(true);
        }
    }

    public override void OnHolster()
    {
        base.OnHolster();

        // Releases every hook so no rope stays attached to a player who put the gun away.
        foreach (GrappleProjectile gp in ref_lastProjectiles)
        {
            gp.Release();
        }
        ref_lastProjectiles.Clear();
        ref_lastProjectile = null;
        if (ref_GrappleinViewModel)
        {
            ref_GrappleinViewModel.SetActive(true);
        }
    }
}
