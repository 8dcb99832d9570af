/*
 * Makes a physics prop damageable. Damage plays a random impact sound at a volume set by the
 * damage; projectile hits also push the body and spawn an impact effect. A frozen prop stays
 * kinematic until it is damaged or handles a collision. Collisions above fDamageThreshold in
 * relative speed damage the other object by impact * fDamageMultiplier.
 */
using UnityEngine;

public class SmartRigidbody : MonoBehaviour, IDamageable<int>  { 
    
    [SerializeField] public SmartAudio[] pr_ImpactSounds;


    [SerializeField] public float fDamageMultiplier = 1;
    [SerializeField] public float fSoundThreshold = 2f;
    public float fDamageThreshold = 10f;
    [SerializeField] private float fForceMultiplier = 100f;

    /// <summary>
    /// While true the body is kinematic; any damage or handled collision clears it for good.
    /// </summary>
    public bool bFrozen;

    [SerializeField] protected Rigidbody rbody;
    [SerializeField] private MaterialImpactContainer Pr_ImpactEffects;

    private float LastImpact = 0;
    /// <summary>
    /// Fills in the Rigidbody when set in the editor, so a prefab usually arrives already linked.
    /// </summary>
    public void OnValidate()
    {
        if(rbody == null)
        {
            rbody = GetComponent<Rigidbody>();
        }
    }

    void Awake()
    {
        if (rbody == null)
        {
            rbody = GetComponent<Rigidbody>();
        }

        if (bFrozen)
        {
            rbody.isKinematic = true;
        }
    }
    public void TakeDamage(int _damage, int _force = 0)
    {
        // Volume works out to damage / 250; 100 damage gives 0.4.
        playImpact(_damage / 50f, transform.position);

        if (bFrozen)
        {
            rbody.isKinematic = false;
            bFrozen = false;
        }
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        playImpact(_hit.iDamage / 50f, _hit.vPoint);
        // Pushes along the hit's normalized direction with its fForce, at the hit point.
        rbody.AddForceAtPosition(Vector3.Normalize(_hit.vDirection) * _hit.fForce, _hit.vPoint);

        if (Pr_ImpactEffects)
        {
            Spawner.SpawnEffect(Pr_ImpactEffects, _hit.vImpact, Quaternion.LookRotation(_hit.vNormal), transform);
        }

        if (bFrozen)
        {
            rbody.isKinematic = false;
            bFrozen = false;
        }
    }

    public Character GetParentCharacter()
    {
        // Returning null makes SharpObject's damage check skip these props.
        return null;
    }

    void playImpact(float Strength, Vector3 pos)
    {

        // With no sounds, playImpact returns; OnCollisionEnter below also ignores every collision.
        if (pr_ImpactSounds.Length == 0)
        {
            return;
        }
        int index = UnityEngine.Random.Range(0, pr_ImpactSounds.Length);
        SmartAudio impactSound = pr_ImpactSounds[index];

        if (impactSound)
        {
            impactSound.Spawn(pos, transform).setVolume(Strength / 5f);
        }
    }

    public Transform GetTransform()
    {
        return transform;
    }

    private void OnCollisionEnter(Collision collision)
    {
        var impact = collision.relativeVelocity.magnitude;
        bool bImpact = false;
        Vector3 PlayPos = Vector3.zero;
        // Collisions are also ignored for 1 s after the last handled one, including their damage
        // and unfreezing.
        if (pr_ImpactSounds.Length == 0 || Time.time - LastImpact < 1)
        {
            return;
        }
        LastImpact = Time.time;

        ContactPoint contact = collision.contacts[0];
        Debug.DrawRay(contact.point, contact.normal, Color.white);

        if (rbody.GetRelativePointVelocity(contact.point).magnitude > fSoundThreshold)
        {
            bImpact = true;
            PlayPos = contact.point;
        }


        if (impact > fDamageThreshold)
        {
            GameObject CollidedObject = contact.otherCollider.gameObject;
            IDamageable<int> dam = CollidedObject.GetComponent<IDamageable<int>>();
            if (dam != null)
            {
                // Truncated to int; a relative speed of 15 with multiplier 1 deals 15.
                int damage = (int)(impact * fDamageMultiplier);

                dam.TakeDamage(
                    new ProjectileHit(
                        contact.point,
                        contact.point,
                        rbody.velocity,
                        contact.normal,
                        damage,
                        0,
                        Mathf.Clamp(collision.relativeVelocity.magnitude * rbody.mass * fForceMultiplier, 0, 0), 
                        false));
            }
        }


        if (bImpact)
        {
            playImpact(rbody.GetRelativePointVelocity(PlayPos).magnitude, PlayPos);
        }


        if (bFrozen)
        {
            rbody.isKinematic = false;
            bFrozen = false;
        }
    }
}
