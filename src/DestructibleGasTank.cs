/*
 * Models a gas tank that springs leaks when hit hard enough and is pushed around by them until it
 * breaks. A projectile hit above DamageThreshold parents a hit effect to the tank and stores its
 * transform as a leak. Every physics step, FixedUpdate adds leak damage and thrust at each stored
 * leak. Once Health drops below zero, destruction is delayed by a random time through a coroutine,
 * and bWaitingForDestroy stops that coroutine from being started twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DestructibleGasTank : DestructibleObject
{
    [SerializeField]
    [HideInInspector]
    Rigidbody rbody;
    bool bWaitingForDestroy;
    Coroutine LeakUpdateCoroutine;

    public float LeakDamagePerFixedUpdate = 1;
    public float LeakStrength = 100;

    List<Transform> Leaks;

    public override void OnValidate()
    {
        // Caches the Rigidbody in the editor; the field is serialized, so the reference is kept at
        // runtime.
        rbody = GetComponent<Rigidbody>();
    }

    public override void TakeDamage(int _damage, int _force = 0)
    {
        if (_damage < DamageThreshold || Health < 0) return;
        Health -= _damage;

        if (Health < 0 && !bWaitingForDestroy) {
            bWaitingForDestroy = true;
            StartCoroutine(DelayedDestruct());
        }
    }


    public override void TakeDamage(ProjectileHit _hit)
    {
        TakeDamage(_hit.iDamage, 0);

        if(_hit.vPoint.magnitude < 0.1f)
        {
            print("zero");
        }

        GameObject o = null;
        if (pr_HitEffects.Length != 0)
        {
            // Effect choice scales with damage: with four effects, 30 damage gives 3 * 30 / 50 =
            // 1, while 100 gives 6, which is clamped to 3.
            int i = (pr_HitEffects.Length - 1) * _hit.iDamage / 50;
            i = Mathf.Clamp(i, 0, pr_HitEffects.Length - 1);
            o = Instantiate(pr_HitEffects[i], _hit.vPoint, Quaternion.LookRotation(_hit.vNormal));
            o.transform.SetParent(this.transform);
        }

        // The test is strictly above the threshold, so a hit exactly equal to it damages the tank
        // but opens no leak.
        if(_hit.iDamage > DamageThreshold)
        {
            if(o != null)
            {
                Leaks.Add(o.transform);
            }
            else
            {
                Debug.LogError("Gastank leak requires Hiteffects", this);
            }
            AIManager.getInstance().CreateAISound(this.transform.position, 70, SOUNDTYPE.FORCEDISTRACT);
        }

        
    }

    public override void OnDestruct()
    {
        base.OnDestruct();

        ToolPickup tp = GetComponent<ToolPickup>();
        if (tp)
        {
            tp.bIsUsable = false;
        }
    }


    IEnumerator DelayedDestruct()
    {
        // Waits between 0.5 and 2.5 seconds; squaring the random value favours the shorter waits.
        yield return new WaitForSeconds(.5f + Mathf.Pow(Random.value, 2) * 2);
        OnDestruct();
    }


    private void Start()
    {
        if(Leaks == null)
        {
            Leaks = new List<Transform> { };
        }
    }

    public void FixedUpdate()
    {
        foreach(Transform L in Leaks)
        {
            // One counter is shared by all leaks, so two leaks fill it twice as fast. With the
            // default rate of 1 and a threshold of 1000, the counter reaches 1001 and applies that
            // as one hit, which passes the threshold check.
            damageCounter += LeakDamagePerFixedUpdate;
            if (damageCounter > DamageThreshold)
            {
                TakeDamage((int)damageCounter);

                damageCounter = 0;
            }
            if (rbody)
            {
                // Thrust points along the leak's negative up axis with a slight upward bias, and
                // it is applied at the leak so it also spins the tank.
                rbody.AddForceAtPosition((-L.up + Vector3.up*0.2f) * LeakStrength, L.transform.position);
            }
            Debug.DrawRay(L.transform.position, -L.up + Vector3.up * 0.2f, Color.red, 0.5f);
        }
    }


    float damageCounter = 0;
    IEnumerator UpdateLeaks()
    {
        float damageCounter = 0;
        while (true)
        {
            foreach (Transform L in Leaks)
            {
                damageCounter += LeakDamagePerFixedUpdate;
                if (damageCounter > DamageThreshold)
                {
                    TakeDamage((int)damageCounter);

                    damageCounter = 0;
                }
                if (rbody)
                {
                    rbody.AddForceAtPosition((-L.up + Vector3.up*0.2f) * LeakStrength, L.transform.position);
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }
}
