/*
 * Simulates one segment of a rope between two anchor points, each stored as a transform plus a
 * local offset so the points follow moving objects. In each physics step the segment measures its
 * span, pulls the attached rigidbodies back toward its rest length, and breaks after staying far
 * overstretched. While an end moves, a raycast along the segment can split it at a static obstacle
 * into two segments that bend around the obstacle. A segment can also merge back into its
 * root-side neighbour once the straight line past the bend is clear. Segments form a chain through
 * rootRope and AttachRope, and the static numRopes counts live segments across all ropes.
 */
using UnityEngine;

public class Rope : MonoBehaviour, IUsable
{
    [SerializeField] private float strength = 1f;
    [SerializeField] private float strengthCap = 1000f;
    /// <summary>
    /// Rest length. Pulling starts only past Length * (1 + strech / 2); with Length 2 and strech
    /// 0.2 that is 2.2.
    /// </summary>
    [SerializeField] private float Length = 1f;
    /// <summary>
    /// Fractional stretch tolerance, used for the pull threshold, the break threshold and the rest
    /// length MakeLengthDistance derives.
    /// </summary>
    [SerializeField] public float strech = 0.2f;
    [SerializeField] private float Bounce = 1f;
    [SerializeField] private float MinLength = .1f;
    [SerializeField] public Transform rootTransform;
    [SerializeField] public Transform attachTransform;
    [SerializeField] public Rigidbody rootRBody;
    [SerializeField] public Rigidbody attachRBody;
    [SerializeField] public Vector3 rootOffset = Vector3.zero;
    [SerializeField] public Vector3 attachOffset = Vector3.zero;
    /// <summary>
    /// Span measured each physics step; TryStraighten overwrites it with the distance from the root
    /// neighbour's root to this attach point.
    /// </summary>
    [SerializeField] private float distance = 0;
    private Vector3 force;
    [SerializeField] private Renderer StrechableMaterial;
    [SerializeField] private LayerMask CollisionMask;

    /// <summary>
    /// End positions at the end of the previous step. isStatic compares against them, and OnCollide
    /// uses the previous line to place a bend.
    /// </summary>
    private Vector3 lastRootPos;
    private Vector3 lastAttachPos;


    public bool bIsUsable = true;
    public bool bAllowBending = true;

    /// <summary>
    /// Unit direction from a split's hit point out toward the rope's previous line; TryStraighten
    /// keeps the bend while the rope still wraps against it.
    /// </summary>
    [SerializeField] private Vector3 bendNormal = Vector3.zero;
    /// <summary>
    /// Chain neighbours: rootRope is the segment on the root side of this one, AttachRope the
    /// segment on the attach side.
    /// </summary>
    [SerializeField] private Rope rootRope;
    [SerializeField] private Rope AttachRope;

    /// <summary>
    /// Shared by all instances; Init adds one, BreakRope and JoinWithAttachRope each subtract one.
    /// </summary>
    private static int numRopes = 0;

    /// <summary>
    /// Seconds spent over the break threshold in consecutive steps; reset as soon as the span drops
    /// back.
    /// </summary>
    private float breakTimer = 0;

    private Vector3 rootForce;
    private Vector3 attachForce;



    /// <summary>
    /// The transforms must be set before the length, because MakeLengthDistance reads the endpoints
    /// through them. A negative _Length, the default, derives the rest length from the current
    /// span. Storing the last positions makes the first step see no motion. More than 120 live
    /// segments pauses the editor.
    /// </summary>
    public void Init(Transform _Root, Transform _Attach, Rigidbody _RootRbody, Rigidbody _AttachRbody, float _Length = -1)
    {

        rootTransform = _Root;
        attachTransform = _Attach;
        rootRBody = _RootRbody;
        attachRBody = _AttachRbody;

        if (_Length < 0f)
        {
            MakeLengthDistance();
        }
        else
        {
            SetLength(_Length);
        }

        lastRootPos = getRootPos();
        lastAttachPos = getAttachPos();

        numRopes++;
        if (numRopes > 120)
        {
            print("FeedbackLoop");
            Debug.Break();
            return;
        }
    }

    /// <summary>
    /// Converts the world points into local offsets on each transform before the main Init, so the
    /// points move with their transforms. A zero position only prints a message and is still used.
    /// </summary>
    public void Init(Transform _Root, Transform _Attach, Rigidbody _RootRbody, Rigidbody _AttachRbody, Vector3 _RootPos, Vector3 _AttachPos, float _Length = -1)
    {
        if (_RootPos == Vector3.zero || _AttachPos == Vector3.zero)
        {
            print("PosError");
        }
        rootOffset = _Root.InverseTransformPoint(_RootPos);
        attachOffset = _Attach.InverseTransformPoint(_AttachPos);

        Init(_Root, _Attach, _RootRbody, _AttachRbody, _Length);
        return;
    }



    /// <summary>
    /// Runs after the physics step and animation, so the model spans the endpoints' final positions
    /// for the frame.
    /// </summary>
    private void LateUpdate()
    {
        if (rootTransform && attachTransform)
        {
            UpdateModel();
        }
    }

    private void FixedUpdate()
    {
        // Losing either anchor breaks this segment and the rest of its chain.
        if (!rootTransform || !attachTransform)
        {
            BreakRope();
            return;
        }

        UpdateDistance();
        Debug.DrawRay(getRootPos(), GetTangent() * distance);

        if (distance > Length + Length * strech / 2f)
        {
            force = (getAttachPos() - getRootPos()).normalized * Mathf.Clamp((distance - Length), -strengthCap, strengthCap) * strength;

            // CalculateForce gets direction 1 at the root and -1 at the attach end, which flips
            // its bounce term. An end without a rigidbody contributes zero.
            if (rootRBody)
            {
                rootForce = CalculateForce(rootRBody, 1, getRootPos(), GetTangent());
            }
            else
            {
                rootForce = Vector3.zero;
            }

            if (attachRBody)
            {
                attachForce = CalculateForce(attachRBody, -1,getAttachPos(), GetTangent());
            }
            else
            {
                attachForce = Vector3.zero;
            }


            if (rootRBody)
            {
                // |tangent + unit net force| > 1 holds only when the angle between them is under
                // 120 degrees. A zero net force normalizes to zero, gives magnitude 1 and applies
                // nothing. The root gets (rootForce - attachForce) * mass and the attach end gets
                // the opposite.
                if ((GetTangent() + (rootForce - attachForce).normalized).magnitude > 1)
                {
                    rootRBody.AddForceAtPosition((rootForce - attachForce) * rootRBody.mass, getRootPos());
                }
            }

            if (attachRBody)
            {
                if ((GetTangent() + (rootForce - attachForce).normalized).magnitude > 1)
                {
                    attachRBody.AddForceAtPosition((attachForce - rootForce) * attachRBody.mass, getAttachPos());
                }
            }
        }

        // Break threshold is Length * (1 + 100 * strech); with Length 1 and strech 0.2 it is 21.
        // The span must stay above it for more than 0.2 s.
        if (distance > Length + Length * strech * 2 * 50)
        {
            breakTimer += Time.fixedDeltaTime;
            if (breakTimer > .2f)
            {
                BreakRope();
            }
        }
        else
        {
            breakTimer = 0;
        }

        // Splitting is tested only while an endpoint moved since the last step.
        if (!isStatic())
        {
            CheckCollision();
        }

        // Merging is tried if this segment or its root neighbour moved.
        if(!isStatic() || (rootRope && !rootRope.isStatic()))
        {
            TryStraighten();
        }

        // Must come last, so the next step's isStatic and OnCollide compare against this step's
        // positions.
        lastRootPos = getRootPos();
        lastAttachPos = getAttachPos();
    }

    /// <summary>
    /// Follows rootRope links until a segment has none, which is the chain's root end;
    /// getRootRopeRecursive below does the same on the attach side.
    /// </summary>
    public Rope getRootRopeRecursive()
    {
        if (!rootRope)
        {
            return this;
        }

        return rootRope.getRootRopeRecursive();
    }

    public Rope getAttachRopeRecursive()
    {
        if (!AttachRope)
        {
            return this;
        }

        return AttachRope.getAttachRopeRecursive();
    }

    /// <summary>
    /// True when both endpoints equal their previous-step positions under Unity's Vector3 equality.
    /// </summary>
    public bool isStatic()
    {
        return lastAttachPos == getAttachPos() && lastRootPos == getRootPos();
    }

    private void UpdateDistance()
    {
        distance = Vector3.Distance(getRootPos(), getAttachPos());
    }

    private Vector3 getAttachPos()
    {
        return attachTransform.TransformPoint(attachOffset);
    }

    private Vector3 getRootPos()
    {
        return rootTransform.TransformPoint(rootOffset);
    }

    /// <summary>
    /// Projects the body's velocity at the point onto the tangent. When overstretched, it adds a
    /// bounce term along the unnormalized root-to-attach vector, scaled by the overshoot clamped to
    /// [0, 4 * strech] and by -Bounce * 0.06. It then adds one step of gravity along the tangent.
    /// Negating this sum and dividing by the step gives the acceleration that cancels it in one
    /// step. That result is scaled by the overshoot clamped to [0, 1], so an overshoot of 0.5
    /// applies half.
    /// </summary>
    private Vector3 CalculateForce(Rigidbody _rbody, float _direction, Vector3 WorldPoint, Vector3 _RopeTangent)
    {
        Vector3 proj = Vector3.Project(_rbody.GetPointVelocity(WorldPoint), _RopeTangent);
        
        if(distance > Length)
        {
            proj += _direction * (getAttachPos() - getRootPos()) * Mathf.Clamp((distance - Length), 0, strech*4f) * -Bounce * 0.06f;
            
        }
        proj += Vector3.Project(Physics.gravity * Time.fixedDeltaTime, _RopeTangent);

        return (-proj / Time.fixedDeltaTime) * Mathf.Clamp((distance - Length), 0, 1);
    }

    private bool CheckCollision(bool TriggerCollision = true, int recursiveDepth = 0)
    {
        // Lastly, a zero last position counts as not yet initialised.
        if (!bAllowBending || lastAttachPos == Vector3.zero || lastRootPos == Vector3.zero || distance <= MinLength)
        {
            return false;
        }

        RaycastHit hit;
        var Tangent = getAttachPos() - getRootPos();
        // The final ray starts MinLength in from the attach end and points toward the root. Its
        // length, distance - 2 * MinLength, stops MinLength short of the root, so colliders
        // touching either end are not hit.
        Ray ray = new Ray(getRootPos() + Tangent.normalized * MinLength, Tangent);
        ray.origin = getAttachPos() - Tangent.normalized * MinLength;
        ray.direction = -Tangent;

        if (Physics.Raycast(ray, out hit, distance - (MinLength * 2), CollisionMask))
        {
            if (!TriggerCollision)
            {
                Debug.DrawLine(ray.origin, hit.point, Color.black, 5f);
                Debug.DrawRay(ray.origin, Vector3.up * .1f, Color.black, 5f);
                print("Bend not Resolved " + hit.collider.gameObject);
            }

            if (TriggerCollision)
                OnCollide(hit, recursiveDepth);
            return true;

        }

        return false;
    }

    /// <summary>
    /// Splits at a hit, and only for colliders without a rigidbody. The bend point lies on the
    /// previous step's line at the hit's distance from the root, pushed 0.025 away from the hit
    /// along bendNormal. A clone becomes the root-side segment from the old root to the bend, and
    /// this segment then runs from the bend to the attach end. A bend within 0.1 of either end
    /// destroys the clone and leaves this segment unchanged.
    /// </summary>
    private void OnCollide(RaycastHit hit, int recursiveDepth = 0)
    {
        if (hit.collider.attachedRigidbody) { return; }


        var hitToRoot = Vector3.Distance(hit.point, getRootPos());
        var LastTangent = (lastAttachPos - lastRootPos).normalized;
        var newRootPos = lastRootPos + LastTangent * hitToRoot;
        Transform newRootTransform = hit.collider.transform;

        Rope NewRope = Instantiate(this);

        bendNormal = (newRootPos - hit.point).normalized;
        newRootPos = hit.point + bendNormal * .025f;

        Debug.DrawRay(hit.point, bendNormal, Color.red, 6f);

        if (Vector3.Distance(newRootPos, getRootPos()) < .1f || Vector3.Distance(newRootPos, getAttachPos()) < .1f)
        {
            Destroy(NewRope.gameObject);
            return;
        }
        Debug.DrawRay(newRootPos, hit.normal * .1f, Color.red, 5f);


        var TotalDistnace = Vector3.Distance(getRootPos(), getAttachPos());
        // Divides the rest length by the hit's share of the span: Length 4 with the hit 3 of 6
        // from the root gives the clone 2, and this segment keeps |4 - 2| = 2.
        var distanceScale = hitToRoot / TotalDistnace;
        var NewLength = Length * distanceScale;
        var NewCurrentStrechDistance = Mathf.Abs(Length - NewLength);

        NewRope.Init(rootTransform, newRootTransform, rootRBody, hit.collider.attachedRigidbody, rootTransform.TransformPoint(rootOffset), newRootPos, NewLength);
        NewRope.name = "Rope " + numRopes;

        //setattach
        NewRope.rootRope = rootRope;
        // Inserts the clone between the old root neighbour and this segment, relinking both sides.
        NewRope.AttachRope = this;
        if (rootRope)
        {
            rootRope.AttachRope = NewRope;
        }

        NewRope.UpdateModel();


        //setroot
        rootRope = NewRope;
        // Rigidbody hits returned early, so this is null and the bend end receives no pull.
        rootRBody = hit.collider.attachedRigidbody;
        rootTransform = newRootTransform;
        rootOffset = rootTransform.InverseTransformPoint(newRootPos);

        Debug.DrawRay(getRootPos(), Vector3.up * .1f, Color.red, 4f);
        SetLength(NewCurrentStrechDistance);

        if(Length < .1f )
        {
            Debug.DrawRay(newRootPos, Vector3.up, Color.cyan, 66f);
        }

        UpdateDistance();
        NewRope.UpdateDistance();

        // Only the root moved, and recording its new position keeps the next isStatic from reading
        // the jump to the bend as motion.
        lastRootPos = getRootPos();
        UpdateModel();

        Debug.DrawRay(getRootPos(), Vector3.Cross(GetTangent(), rootRope.GetTangent()), Color.cyan, 5f);
        // Past depth 15 the whole chain breaks. Otherwise both halves are tested again, and either
        // may split further.
        if (recursiveDepth > 15)
        {
            print("FeedbackLoop -- break Rope");
            BreakRope();
            return;
        }
        NewRope.CheckCollision(true, recursiveDepth + 1);
        CheckCollision(true, recursiveDepth + 1);
    }

    /// <summary>
    /// Tests whether the bend between this segment and its root neighbour can be removed. GoalPos
    /// is where the bend would sit on the straight line from the neighbour's root to this attach
    /// point.
    /// </summary>
    private bool TryStraighten()
    {
        if (!rootRope || !rootTransform || !attachTransform)
        {
            return false;
        }

        var Tangent = rootRope.getRootPos() - getAttachPos();
        distance = Vector3.Distance(rootRope.getRootPos(), getAttachPos());

        bool HadCollision = false;

        RaycastHit hit;
        rootRope.UpdateDistance();

        //Calculate if inside
        var GoalPos = rootRope.getRootPos() - Tangent.normalized * rootRope.distance;

        Debug.DrawLine(GoalPos, (GoalPos - getRootPos()).normalized, Color.black);

        Debug.DrawRay(getRootPos(), bendNormal, Color.red, 1);
        var diff = (GoalPos - getRootPos());
        // |direction + bendNormal| < 1 means the move toward the straight line points more than
        // 120 degrees against bendNormal, so the rope still wraps the obstacle and the bend stays.
        if ((diff.normalized + bendNormal).magnitude < 1f)
        {
            HadCollision = true;
            return true;
        }

        // Casts along the straight line from both ends, each ray stopping MinLength short. Any hit
        // keeps the bend.
        if (Physics.Raycast(getAttachPos(), Tangent, out hit, distance - MinLength, CollisionMask))
        {
            HadCollision = true;
            Debug.DrawLine(getAttachPos(), hit.point, Color.red);

            return true;
        }

        if (Physics.Raycast(rootRope.getRootPos(), -Tangent, out hit, distance - MinLength, CollisionMask))
        {
            HadCollision = true;
            print(hit.collider.gameObject);
            Debug.DrawLine(getRootPos(), hit.point, Color.black);

            return true;
        }
        if (!HadCollision)
        {
            Debug.DrawRay(getAttachPos(), Tangent, Color.green);

            JoinWithAttachRope();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Absorbs the root neighbour: this segment takes its root anchor and bendNormal and the sum of
    /// both lengths. The neighbour is then destroyed, and this segment links to the neighbour's own
    /// root neighbour. The count drops here because BreakRope is not used.
    /// </summary>
    private void JoinWithAttachRope()
    {
        rootTransform = rootRope.rootTransform;
        rootOffset = rootRope.rootOffset;
        rootRBody = rootRope.rootRBody;
        bendNormal = rootRope.bendNormal;

        if(rootRope.Length < 0.0f || Length < 0.0f)
        {
            Debug.LogError("not right");
        }

        SetLength(Length + rootRope.Length);


        Destroy(rootRope.gameObject);
        rootRope = rootRope.rootRope;
        if (rootRope)
        {
            rootRope.AttachRope = this;
        }
        numRopes--;
        if(numRopes == 1)
        {
            Debug.DebugBreak();
        }
        UpdateDistance();
        UpdateModel();
    }

    /// <summary>
    /// Puts the object at the root facing the attach point, with its z scale equal to the span, so
    /// one unit of local z covers the whole segment.
    /// </summary>
    private void UpdateModel()
    {
        transform.position = getRootPos();
        transform.rotation = Quaternion.LookRotation(getAttachPos() - getRootPos());
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Vector3.Distance(getRootPos(), getAttachPos()));
    }

    /// <summary>
    /// The material's vertical texture tiling follows the length, so the texture repeats once per
    /// unit. A negative value only prints a message.
    /// </summary>
    public void SetLength(float _Length)
    {
        if(_Length < 0)
        {
            print("somting wong");
        }
        this.Length = _Length;
        if (StrechableMaterial)
        {
            StrechableMaterial.material.mainTextureScale = new Vector2(1, _Length);
        }
    }

    public void MakeLengthDistance()
    {
        // Rest length is span * (1 - strech); a span of 5 with strech 0.2 gives 4. The pull
        // threshold is then 4.4, so a fresh rope pulls at once.
        SetLength(Vector3.Distance(getRootPos(), getAttachPos()) - Vector3.Distance(getRootPos(), getAttachPos()) * strech);
    }

    /// <summary>
    /// The parameter shadows the field and is subtracted as an absolute distance.
    /// </summary>
    public void MakeLengthDistance(float strech)
    {
        SetLength(Vector3.Distance(getRootPos(), getAttachPos()) - strech);
    }

    public float GetLength() {
        return Length;
    }

    public float getCurrentStrechDistance()
    {
        // Positive when stretched past the rest length, negative when slack.
        return (Vector3.Distance(getRootPos(), getAttachPos()) - Length);
    }

    public Vector3 GetTangent()
    {
        return (getAttachPos() - getRootPos()).normalized;
    }

    /// <summary>
    /// dir 0 spreads both ways along the chain. A neighbour called with 1 continues only toward the
    /// attach end, and one called with -1 only toward the root, so no segment is visited twice.
    /// </summary>
    public void BreakRope(int dir = 0)
    {
        print("BreakRope: " + this.gameObject.name + "dist: " + distance + "len:" + Length);
        if (AttachRope != null && dir >= 0)
        {
            AttachRope.BreakRope(1);
        }
        if (rootRope != null && dir <= 0)
        {
            rootRope.BreakRope(-1);
        }

        Destroy(this.gameObject);
        numRopes--;
    }

    /// <summary>
    /// Pushes each end's rigidbody along its current velocity direction; a body at rest gets none.
    /// </summary>
    public void Boost(float _force)
    {
        if (rootRBody)
        {
            rootRBody.AddForce(rootRBody.velocity.normalized * _force);
        }

        if (attachRBody)
        {
            attachRBody.AddForce(attachRBody.velocity.normalized * _force);
        }
    }

    /// <summary>
    /// Moves only the root anchor to the user's transform origin and that transform's Rigidbody;
    /// chain links are untouched.
    /// </summary>
    public void Use(Character user)
    {
        rootTransform = user.GetTransform();
        rootOffset.Set(0,0,0);
        rootRBody = user.GetTransform().GetComponent<Rigidbody>();
        return;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public virtual bool IsUsable()
    {
        return bIsUsable;
    }

    public void Use(ToolPickup tool)
    {
        
    }
}
