/*
 * Deals melee damage from a moving blade. Each physics step it takes the speed of the last ray
 * point, and above cuttingSpeed, with no hit timeout running, it casts from base to tip and then
 * sweeps each point from its previous position. The first cast that reaches a damageable character
 * other than the owner, of another faction or any faction when iFaction is -1, deals Damage and
 * starts the timeout. Positions are refreshed every step, so sweeps cover only the latest
 * movement.
 */
using UnityEngine;

public class SharpObject : MonoBehaviour
{
    [SerializeField] private float cuttingSpeed = 5f;
    [SerializeField] private float EdgeAlignTolerance = 5f;
    [SerializeField] private Vector3[] EdgeDirections = new[] {Vector3.forward, -Vector3.forward, Vector3.up};

    [SerializeField] private Transform[] RayPoints;
    [SerializeField] private GameObject Owner;
    [SerializeField] private int Damage;

    /// <summary>
    /// Seconds after a hit during which no casts run.
    /// </summary>
    [SerializeField] private float HitTimeOut = .5f;
    public int iFaction = -1;
    private float BladeSpeed;

    private Vector3[] LastPositions;

    private float HitTimeOutEnd;

    private Collider c_collider;

    private void Awake()
    {
        c_collider = GetComponent<Collider>();
        // FixedUpdate reads the last entry, so RayPoints needs at least one point.
        LastPositions = new Vector3[RayPoints.Length];
        for (int i = 0; i < RayPoints.Length; i++)
        {
            LastPositions[i] = RayPoints[i].position;
        }
    }


    private void FixedUpdate()
    {
        if (Owner == null) return;

        // Inside FixedUpdate, Time.deltaTime equals the fixed step. A tip that moves 0.2 in 0.02 s
        // has speed 10, above the default 5.
        BladeSpeed = Vector3.Distance(LastPositions[RayPoints.Length - 1], RayPoints[RayPoints.Length - 1].position) /
                     Time.deltaTime;


        Debug.DrawLine(Owner.transform.position,
            Owner.transform.position + Owner.transform.forward * BladeSpeed / 50f);

        // Points from the current tip position back to the previous one, opposite the blade's
        // motion.
        Vector3 CutDirection =
            LastPositions[RayPoints.Length - 1] - RayPoints[RayPoints.Length - 1].position;

        if (HitTimeOutEnd < Time.time)
            if(BladeSpeed > cuttingSpeed)
            {
                if (CheckEdgeAlign(CutDirection)) 
                {
                    // The base-to-tip line is cast first. The per-point sweeps since the last step
                    // run only if that line hit nothing that counted, and stop once one has dealt damage.
                    if(!Raycast(RayPoints[0].position, RayPoints[RayPoints.Length - 1].position))
                    {
                        for (int i = 0; i < RayPoints.Length && HitTimeOutEnd < Time.time; i++)
                        {
                            Raycast(LastPositions[i], RayPoints[i].position);
                        }
                    }
                }
            }

        // Stored even when no cast ran, so a later sweep never spans more than one step.
        for (int i = 0; i < RayPoints.Length; i++)
        {
            LastPositions[i] = RayPoints[i].position;
        }
    }


    /// <summary>
    /// Returns true on a block or on dealt damage; false when nothing counted.
    /// </summary>
    private bool Raycast(Vector3 _from, Vector3 _to)
    {
        Ray ray = new Ray(_from, _to - _from);

        if (Physics.Raycast(ray, out RaycastHit hit, Vector3.Distance(_from, _to),
                GameManager.getInstance().MeleeLayerMask))
        {
            Debug.DrawLine(_from, _to, Color.red);

            // Physics.Raycast reports only the nearest hit, so a hit on the owner or the blade
            // itself ends this cast without damage.
            if (hit.transform.gameObject != Owner.gameObject && hit.transform.gameObject != gameObject)
            {
                Debug.DrawLine(_from, hit.point, Color.red, 2);

                if (hit.transform.gameObject.tag == "BlockObject")
                {
                    GetBlocked();
                    return true;
                }

                // Searches parents, so a child collider finds the damageable on an ancestor; one
                // without a parent character is skipped.
                IDamageable<int> damageable = hit.transform.GetComponentInParent<IDamageable<int>>();
                if (damageable != null && damageable.GetParentCharacter() != null &&
                    damageable.GetParentCharacter().GetTransform().gameObject != Owner)
                {
                    if (iFaction == -1 || damageable.GetParentCharacter().GetFaction() != iFaction)
                    {
                        damageable.TakeDamage(new ProjectileHit(
                            hit.point, hit.point - hit.normal*.1f,
                            ray.direction, hit.normal,
                            Damage, 0,
                            100.0f, false));
                        Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow, 50f);


                        HitTimeOutEnd = Time.time + HitTimeOut;
                        return true;
                    }
                }
            }
        }

        Debug.DrawRay(_from, _to - _from, Color.white, 0.5f);

        return false;
    }

    private void GetBlocked()
    {
    }

    private bool CheckEdgeAlign(Vector3 _CutDirection)
    {
        return true;
    }

    /// <summary>
    /// Refreshes the stored positions before enabling, so the first step does not sweep from
    /// positions left over from before.
    /// </summary>
    public void SetEnable(bool _val)
    {
        if (_val)
        {
            for (int i = 0; i < RayPoints.Length; i++)
            {
                LastPositions[i] = RayPoints[i].position;
            }
        }

        this.enabled = _val;
    }
}
