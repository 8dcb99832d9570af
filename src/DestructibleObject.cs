/*
 * Gives objects a health pool that only hits at or above DamageThreshold can reduce, and runs
 * destruction once Health falls below zero. Projectile hits also spawn a hit effect chosen by
 * damage and parent it to the object. OnDestruct can toggle children, detach the active ones,
 * remove the object and play a break sound.
 */
using System;
using UnityEngine;

public class DestructibleObject : SaveableObject, IDamageable<int>
{
    [SerializeField]
    protected float Health = 1000;
    [SerializeField]
    protected float DamageThreshold = 1000;
    [SerializeField]
    private GameObject pr_CollsionSound;
    [SerializeField]
    private SmartAudio pr_BreakSound;
    [SerializeField]
    protected GameObject[] pr_HitEffects;
   
    [SerializeField]
    private bool bRemoveOnDestruct;
    [SerializeField]
    private bool bActivateChildrenOnDestroy;

    /// <summary>
	/// Destructible Behaviour
	/// </summary>
    public virtual void OnDestruct()
    {
        
        // Each child's active state is flipped, so children hidden until now appear and visible
        // ones hide.
        if (bActivateChildrenOnDestroy)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(!transform.GetChild(i).gameObject.activeSelf);
            }

            if (bRemoveOnDestruct){

                // Active children are detached so they survive the object being destroyed; the loop
                // runs backwards so detaching one does not skip the next.
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    if (transform.GetChild(i).gameObject.activeSelf)
                    {
                        transform.GetChild(i).SetParent(null);
                    }
                }

            }
        }

       

        if (bRemoveOnDestruct)
        {
            // Destroy takes effect after the current frame, so the break sound below and any
            // subclass code after base.OnDestruct still run.
            Destroy(gameObject);
        }
        if(pr_BreakSound)
        {
            
            pr_BreakSound.Spawn(transform.position, null);
        }
    }

    public virtual void TakeDamage(int _damage, int _force = 0)
    {
        // With Health 1000 and threshold 1000, a first hit of 1000 leaves Health at 0 without
        // destruction; a second drops it to -1000 and destructs. Negative Health then blocks
        // further damage.
        if(_damage < DamageThreshold || Health < 0) return;
        Health -= _damage;
        print("damage: "+_damage);
        if (Health < 0)
        {
            OnDestruct();

        }
    }

    public virtual void TakeDamage(ProjectileHit _hit)
    {
        TakeDamage(_hit.iDamage, 0);

        
        //Spawn particles
        if (pr_HitEffects.Length != 0)
        {
            int i = (pr_HitEffects.Length-1) * _hit.iDamage / 50;
            i = Mathf.Clamp(i, 0,pr_HitEffects.Length-1);
            GameObject o = Instantiate(pr_HitEffects[i], _hit.vImpact, Quaternion.LookRotation(_hit.vNormal));
            // A random roll around the effect's forward axis makes repeated impacts look
            // different.
            o.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0, 360));
            o.transform.SetParent(this.transform);
        }

     
    }

    public virtual Character GetParentCharacter()
    {
        return null;
    }
    public virtual Transform GetTransform()
    {
        return this.transform;
    }

   
}
