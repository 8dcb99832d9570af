/*
 * Moves a root-motion character either from player input or by wandering between random navmesh
 * destinations. In wander mode, Update picks a new target whenever the agent is within stopping
 * distance or has only a partial path. It then turns the agent's desired velocity into local Speed
 * and TurnAngle animator parameters. OnAnimatorMove copies the animator's root velocity back into
 * the agent and rotates the transform by the yaw rate times RotateScale.
 */
using UnityEngine;
using UnityEngine.AI;

public class RootMotionTester : MonoBehaviour
{
    #region Variables

    private Animator rAnimator;
    private NavMeshAgent agent;
    public Vector3 SmoothedVel = Vector3.zero;
    public float SmoothStrength = 1;
    public float RotateScale = 0.5f;
    public Vector3 RandomDirection = new Vector3(0, 0, 0);
    public Vector3 DestinationDisplay;

    public Vector3 VelDisplay;
    public NavMeshQueryFilter filter;
    public float TurnAngleOffset;
    public bool DebugTestBool;
    public bool PlayerControl;
    #endregion
    #region Unity Functions
    // Use this for initialization
    void Start()
    {
        
        rAnimator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        if (DebugTestBool)
        {
            print("a");
        }
        // RandomDirection shifts the random 0..1 box before scaling. For example, (0.5, 0, 0.5)
        // gives x and z from -25 to 25 instead of 0 to 50.
        SetDestination(transform.position + (new Vector3(Random.value, 0, Random.value) - RandomDirection) * 50);

    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerControl)
        {
            // Vertical input is doubled, so full forward gives Speed 2. TurnAngleSmooth gets the
            // smoothed axis and TurnAngle the raw one.
            rAnimator.SetFloat("Speed", Input.GetAxis("MoveVertical") * 2);
            rAnimator.SetFloat("TurnAngleSmooth", Input.GetAxis("MoveHorizontal"));
            rAnimator.SetFloat("TurnAngle", Input.GetAxisRaw("MoveHorizontal"));

        }
        else
        {
            if (DebugTestBool)
            {
                print("a");
            }
            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                SetDestination(transform.position + new Vector3(Random.value, Random.value, Random.value) * 10);
            }
            // Re-targeting near the goal keeps the character wandering. The new target lies 25 to
            // 75 units away, in a direction with non-negative components.
            if (agent.remainingDistance < agent.stoppingDistance)
            {
                SetDestination(transform.position + new Vector3(Random.value, Random.value, Random.value).normalized * (25 + 50 * Random.value));
            }

            // A partial path cannot reach its goal, so a fresh target is chosen the same way.
            if (agent.pathStatus == NavMeshPathStatus.PathPartial)
            {
                SetDestination(transform.position + new Vector3(Random.value, Random.value, Random.value).normalized * (25 + 50 * Random.value));
            }
            // Normalizing strips speed, so only direction counts: straight ahead gives z = 1, and
            // fully sideways gives z = 0.
            VelDisplay = transform.InverseTransformDirection(agent.desiredVelocity).normalized;
            // Each frame closes SmoothStrength × deltaTime of the gap. With 1 at 50 fps, that is
            // 2%.
            SmoothedVel += (VelDisplay - SmoothedVel) * SmoothStrength * Time.deltaTime;
            // Dividing by 45 scales the signed yaw. A target 45° to the right gives 1, and one 90°
            // to the left gives -2.
            float turnAngle = Vector3.SignedAngle(transform.forward, agent.desiredVelocity, Vector3.up) / 45;
            rAnimator.SetFloat("Speed", SmoothedVel.z);
            rAnimator.SetFloat("TurnAngle", turnAngle + TurnAngleOffset);
            Debug.DrawLine(transform.position, agent.steeringTarget);
            Debug.DrawLine(transform.position, agent.destination, Color.red);

        }
    }
    void OnAnimatorMove()
    {
        if (Input.GetKey(KeyCode.Return))
        {
            return;
        }
        agent.velocity = rAnimator.velocity;
        // RotateScale damps the animator's turn. At 0.5, a 90°/s root yaw turns the body 45°/s.
        transform.Rotate(transform.up, rAnimator.angularVelocity.y * Mathf.Rad2Deg * Time.deltaTime * RotateScale);
    }
    #endregion

    #region Functions

    public bool SetDestination(Vector3 target)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(target, out hit, 999, filter))
        {
            agent.SetDestination(hit.position);
            return true;
        }
        else
        {
            agent.SetDestination(target);
            // Only targets that could not be snapped onto the navmesh are recorded here.
            DestinationDisplay = target;
            return false;
        }
    }
    #endregion
}
