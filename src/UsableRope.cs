/*
 * A Gun that shoots a grappling rope. Use records the holder's rigidbody and rebinds an existing
 * rope's root to the player. The first Fire raycasts 4 units from the main camera against
 * attachableMask and only accepts capsule colliders. On a hit it places a knot prefab on the
 * capsule's axis and spawns a rope from the player to the hit point. Later Fire calls lengthen the
 * rope by 0.1. OnDrop rebinds the rope's attach end to this item.
 */
using UnityEngine;

public class UsableRope : Gun
{
    [SerializeField] private Rope pr_Rope;
    /// <summary>
    /// The live rope. A non-null value means a rope is attached.
    /// </summary>
    private Rope ref_Rope;

    [SerializeField]
    private GameObject pr_AttachKnot;
    /// <summary>
    /// Set in Use. AttachRope reads it for the rope's player end.
    /// </summary>
    private Rigidbody PlayerRigidbody;
    [SerializeField]
    public Vector3 RopeAttachOffset = Vector3.zero;
    [SerializeField]
    private LayerMask attachableMask = 0;
    private Rigidbody rbody;

    protected override void Start()
    {
        base.Start();
        rbody = GetComponent<Rigidbody>();
    }

    public override void Use(Character user)
    {
        print("pickupRope");
        base.Use(user);
        PlayerRigidbody = user.GetTransform().GetComponent<Rigidbody>();
        if (ref_Rope)
        {
            ref_Rope.rootRBody = PlayerRigidbody;
            ref_Rope.rootTransform = transform;
        }

    }
    public override void Fire()
    {

        if (ref_Rope)
        {
            //rope already attached
            ref_Rope.SetLength(ref_Rope.GetLength() + 0.1f);
            return;
        }
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 4f, attachableMask))
        {
            Collider hitCol = hit.collider;
            if (hitCol)
            {
                // Only capsule colliders accept a rope, and other hits are ignored.
                if (hitCol is CapsuleCollider)
                {


                    CapsuleCollider capsule = (CapsuleCollider)hitCol;
                    CreateAttachKnot(hit.point, capsule);
                    AttachRope(hit.point, hit.collider);
                    FireEffects();
                }
            }





        }
    }
    public override void OnDrop()
    {
        base.OnDrop();


        if (ref_Rope)
        {
            // On drop, the rope's attach end moves from the hit object to this item's own
            // rigidbody with zero offset.
            ref_Rope.attachRBody = rbody;
            ref_Rope.attachTransform = transform;
            ref_Rope.attachOffset = Vector3.zero;
        }



    }
    private void CreateAttachKnot(Vector3 _hitPoint, CapsuleCollider _capsule)
    {
        Vector3 direction;
        // CapsuleCollider.direction 0, 1 and 2 select the local X, Y and Z axis.
        switch (_capsule.direction)
        {
            case 0:
                direction = new Vector3(1, 0, 0);
                break;
            case 1:
                direction = new Vector3(0, 1, 0);
                break;
            case 2:
                direction = new Vector3(0, 0, 1);
                break;
            default:
                print("unknown direction " + _capsule.direction);
                return;
        }
        Vector3 RelativeHitOnRay = _capsule.transform.InverseTransformPoint(_hitPoint);
        // Projects the local hit point onto the axis through the capsule's local origin. Example:
        // a local hit at (0.3, 1.2, 0) on a Y-axis capsule gives (0, 1.2, 0).
        Vector3 projected = Vector3.Project(RelativeHitOnRay, direction);

        Vector3 ProjectedWorld = _capsule.transform.TransformPoint(projected);

        // The axis is rotated -90° about Z, converted to world space and used as the knot's
        // forward. The knot is parented to the capsule.
        GameObject instantiated = GameObject.Instantiate(pr_AttachKnot, ProjectedWorld, Quaternion.LookRotation(_capsule.transform.TransformDirection(Quaternion.AngleAxis(-90, Vector3.forward) * direction)), _capsule.transform);
        // The knot is scaled by the capsule's diameter, radius times 2.
        instantiated.transform.localScale *= _capsule.radius * 2;






    }
    private void AttachRope(Vector3 _hitPoint, Collider AttachObj)
    {
        // The rope spawns at the player's position as a child of this item.
        ref_Rope = Rope.Instantiate(pr_Rope, PlayerRigidbody.transform.position, Quaternion.identity, transform);
        if (PlayerRigidbody == null)
        {
            print("noplayer");
        }
        // The anchor is a child of the hit object, so the rope end follows it.
        Transform _RopeAttachPoint = new GameObject("GrappleAttach").transform;
        _RopeAttachPoint.transform.position = _hitPoint;
        _RopeAttachPoint.SetParent(AttachObj.transform);
        // Passes the anchor and the player's transform, their rigidbodies, and start points at the
        // hit point and one unit above the player.
        ref_Rope.Init(_RopeAttachPoint, PlayerRigidbody.transform, AttachObj.attachedRigidbody, PlayerRigidbody, _RopeAttachPoint.position, PlayerRigidbody.transform.position + Vector3.up, -1.0f);

    }
}
