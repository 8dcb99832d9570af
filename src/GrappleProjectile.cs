/*
 * Hook projectile. On impact it spawns a Rope between itself and a new attach object, which is
 * placed at the owner's rigidbody plus RopeAttachOffset and parented to the owner's hand, linking
 * the hit body to the owner's rigidbody. Init must be called before the hit. Release flags the
 * hook, which blocks any later rope, and boosts and breaks a rope if one exists.
 */
using UnityEngine;


public class GrappleProjectile : Projectile
{
    [SerializeField]
    Rope pr_Rope;
    [SerializeField]
    Vector3 RopeAttachOffset = Vector3.zero;
    [SerializeField]
    public float ReleaseBoostForce = 8000.0f;
    Rope ref_Rope;

    bool bReleased;

    Rigidbody attachedRigidbody;
    Transform AttachPoint;

    public void Init(Rigidbody _attachedRigidbody, Transform _attachPoint)
    { 
        attachedRigidbody = _attachedRigidbody;
        AttachPoint = _attachPoint;
    }
    protected override void OnHit(RaycastHit _hit)
    {
        // A hook released while still in flight lands without creating a rope.
        if(bReleased)
        {
            return;
        }

        ref_Rope = Instantiate(pr_Rope, transform.position, Quaternion.identity);
        
        Transform attachTrans = new GameObject("GrappleAttach").transform;
        attachTrans.transform.position = attachedRigidbody.position + RopeAttachOffset;
        attachTrans.SetParent(AttachPoint);
            
        ref_Rope.Init(transform,
                      attachTrans,
                      _hit.collider.attachedRigidbody,
                      attachedRigidbody);

        if (!bKeepChildren)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Returns whether a rope was broken. boostScaler scales ReleaseBoostForce, so 0.5 gives 4000
    /// with the default.
    /// </summary>
    public bool Release(float boostScaler = 1.0f)
    {
        bReleased = true;
        if (ref_Rope)
        {
            ref_Rope.Boost(ReleaseBoostForce * boostScaler);
            ref_Rope.BreakRope();
            return true;
        }
        return false;
    }
}
