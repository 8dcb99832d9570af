/*
 * Moves a projectile by hand each frame. Its velocity decays, gravity pulls it down, and a raycast
 * the length of this frame's travel detects hits. IProjectileInteraction objects decide the
 * outcome themselves. Otherwise the projectile pushes rigidbodies and applies damage or impact
 * effects, then either penetrates or stops. FixedUpdate adds random drift once it is beyond
 * StableRange from its spawn point. Lifetime becomes an absolute expiry time in Start.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// ~0 sets every bit, so all layers are hit. The field is static and shared by all projectiles.
    /// </summary>
    public static int ProjectileMask = ~(0);
    [SerializeField]
    protected bool DestructOnImpact = true;
    [SerializeField]
    protected bool bKeepChildren = true;
    [SerializeField]
    private int damage = 35;
    [SerializeField]
    private float SpeedFallof = 1f;
    [SerializeField]
    private float fForce = 1f;
    [SerializeField]
    private float fDeformMultipler = 1f;

    [SerializeField]
    public float Instability = 1f;
    [SerializeField]
    public float StableRange = 20f;
    [SerializeField]
    private float Speed = 0;

    [SerializeField]
    private float PenetrateDistance;
    [SerializeField]
    private float Gravity = 1f;


    [SerializeField]
    private float Lifetime = 10f;
    /// <summary>
    /// Velocity in units per second. It can be added to with AddVelocity before Start.
    /// </summary>
    protected Vector3 MoveVector = Vector3.zero;
    private Vector3 SpawnPos = Vector3.zero;
    private bool moving = true;
    private float timeScale = 1f;
    [SerializeField]
    private EffectsContainer Pr_ImpactEffects;
    [SerializeField]
    private GameObject Pr_HitDecal;

    void Start()
    {

        // Added rather than assigned, so velocity given before Start is kept.
        MoveVector = MoveVector + transform.forward * Speed;
        Lifetime += Time.time;
        SpawnPos = transform.position;
        Debug.DebugBreak();
        // Advances one step straight away, in addition to Unity's own Update in the same frame.
        Update();
    }
    public void AddVelocity(Vector3 _Velocity)
    {
        MoveVector = MoveVector + _Velocity;
    }

    public void ScaleVelocity(float scale)
    {
        MoveVector *= scale;
    }
    /// <summary>
    /// Example: with 4 s left, a scale of 0.5 leaves 8 s. The projectile is also moved to hitpoint.
    /// </summary>
    public void setTimeScale(float newScale, Vector3 hitpoint)
    {
        timeScale = newScale;
        // Stretches the remaining time; Lifetime is an absolute expiry time since Start.
        Lifetime = Time.time + (Lifetime - Time.time) / newScale;
        transform.position = hitpoint;

    }
    public float getSpeed()
    {
        return MoveVector.magnitude;
    }

    public void addGravity(float newGravity)
    {
        Gravity += newGravity;
    }
    void FixedUpdate()
    {
        if (StableRange < Vector3.Distance(SpawnPos, transform.position))
        {
            // Adds a random vector with each component between -0.5 and 0.5, scaled by current
            // speed, Instability and the timestep.
            MoveVector += new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * MoveVector.magnitude * Instability * Time.deltaTime;
        }
    }
    void Update()
    {
        if (!moving)
        {
            return;
        }
        // Linear drag. Example: SpeedFallof 1 at 0.02 s per frame removes 2% of the speed each
        // frame.
        MoveVector = MoveVector - MoveVector * SpeedFallof * Time.deltaTime;
        MoveVector = MoveVector - Vector3.up * Gravity * Time.deltaTime;//perm speed downwards

        transform.rotation = Quaternion.LookRotation(MoveVector);


        RaycastHit hit;
        Ray ray = new Ray(transform.position, MoveVector);
        // The ray length equals this frame's travel, so anything between the current and the next
        // position is caught.
        if (Physics.Raycast(ray, out hit, MoveVector.magnitude * timeScale * Time.deltaTime, ProjectileMask))
        {
            IProjectileInteraction ProjectileInteract = hit.collider.gameObject.GetComponent<IProjectileInteraction>();
            if (ProjectileInteract != null)
            {
                // When interact returns false, the projectile is neither destroyed nor stopped,
                // and it keeps flying.
                if (ProjectileInteract.interact(this, hit.point))
                {
                    Destroy(this.gameObject);
                }
            }
            else
            {
                Rigidbody hitBody = hit.rigidbody;
                if (hitBody)
                {
                    hitBody.AddForceAtPosition(MoveVector * fForce, hit.point);

                }
                IDamageable<int> damag = hit.collider.gameObject.GetComponent<IDamageable<int>>();
                OnHit(hit);
                if (damag != null)
                {
                    // The impact point is 0.1 behind the surface along the negated normal. The
                    // force is fForce times the current speed.
                    damag.TakeDamage(new ProjectileHit(hit.point, hit.point - hit.normal * 0.1f, ray.direction, hit.normal, damage, fDeformMultipler, fForce * MoveVector.magnitude, true));

                }
                else
                {
                    // Impact effects spawn here only for objects without IDamageable.
                    SpawnEffects(hit);
                }


                //dumb penetration

                if (!Penetrate(hit.point, 1f))
                {
                    // Later Update calls return at the top, so a stopped projectile neither moves
                    // nor reaches the Lifetime check.
                    moving = false;
                    if (bKeepChildren)
                    {
                        // Detaching shrinks childCount, so the loop runs from the last child.
                        for (int i = transform.childCount - 1; i >= 0; i--)
                        {
                            transform.GetChild(i).SetParent(null);
                        }
                    }
                    if (DestructOnImpact)
                    {
                        // Hidden at once and destroyed after 0.1 s.
                        gameObject.SetActive(false);
                        Destroy(gameObject, 0.1f);
                    }
                    else
                    {
                        // Otherwise it stays stuck in the hit object at the hit point.
                        transform.SetParent(hit.collider.transform, true);
                        transform.position = hit.point;
                    }
                }
            }

        }
        if (moving)
            transform.position += MoveVector * timeScale * Time.deltaTime;


        if (Lifetime < Time.time)Destroy(this.gameObject);
    }

    protected virtual void OnHit(RaycastHit _hit)
    {
        Debug.DrawRay(_hit.point, _hit.normal, Color.gray, 1.0f);
    }

    /// <summary>
    /// Casts back toward the entry point from PenetrateDistance ahead along the motion, looking for
    /// an exit surface. Example: with PenetrateDistance 0.5, an entry at x=0 and motion along +x,
    /// the ray starts at x=0.5 and runs back up to 0.5. A hit spawns exit effects and returns true,
    /// so the projectile keeps moving.
    /// </summary>
    private bool Penetrate(Vector3 entryPoint, float multiplier = 1)
    {
        if (PenetrateDistance <= 0)
        {
            return false;
        }
        Vector3 originpoint = entryPoint + Vector3.Normalize(MoveVector) * PenetrateDistance * multiplier;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(originpoint, -MoveVector), out hit, PenetrateDistance))
        {
            SpawnEffects(hit);
            return true;
        }
        return false;

    }
    protected virtual void SpawnEffects(RaycastHit hit)
    {
        // Passes the hit collider's physic material, the point, a rotation facing along the
        // surface normal, and the collider's transform as parent.
        Spawner.SpawnEffect(hit.collider.material, Pr_ImpactEffects, hit.point, Quaternion.LookRotation(hit.normal), hit.collider.transform);
    }


}

/// <summary>
/// Hit data handed to IDamageable.TakeDamage: surface point, point inside the surface, direction,
/// normal, damage, deform multiplier, force and a player flag.
/// </summary>
public struct ProjectileHit
{
    public Vector3 vPoint, vImpact, vDirection, vNormal;
    public int iDamage;
    public float fDeform, fForce;

    public bool byPlayer;

    public ProjectileHit(Vector3 _vPoint, Vector3 _impact, Vector3 _direction, Vector3 _normal, int _damage, float _deform = 1, float _force = 0, bool _byPlayer = false)
    {
        vPoint = _vPoint;
        vImpact = _impact;
        vDirection = _direction;
        vNormal = _normal;
        iDamage = _damage;
        fDeform = _deform;
        fForce = _force;

        byPlayer = _byPlayer;
    }
}
