/*
 * Drives a root-motion animator toward a navmesh destination. Update eases raw movement input into
 * the Vel and TurnAngle animator parameters. OnAnimatorMove gives the animator's root velocity to
 * the NavMesh agent and turns the transform by the animator's yaw rate. Holding Return skips that
 * hand-off for the frame.
 */
using UnityEngine;
using UnityEngine.AI;

public class RaptorController : MonoBehaviour
{
    #region Variables

    private Animator rAnimator;
    private NavMeshAgent agent;
    public Vector3 SmoothedVel = Vector3.zero;
    public Vector3 VelDisplay;


    /// <summary>
    /// Each frame SmoothedVel closes SmoothStrength × deltaTime of the gap to the input. With 1 at
    /// 60 fps, that is about 1.7% per frame.
    /// </summary>
    public float SmoothStrength = 1;
    public NavMeshQueryFilter filter;

    #endregion

    #region  Unity Functions
    // Use this for initialization
    void Start () {
        rAnimator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        // The offset has non-negative components of up to 50 units on each axis. SetDestination
        // then snaps it onto the navmesh.
        SetDestination(transform.position + new Vector3(Random.value, Random.value, Random.value) * 50);

    }
	
	// Update is called once per frame
	void Update () {
        VelDisplay = new Vector3(Input.GetAxisRaw("MoveHorizontal"), Input.GetAxisRaw("MoveVertical"), Input.GetAxisRaw("MoveVertical"));
        SmoothedVel = Vector3.Lerp(SmoothedVel, VelDisplay, SmoothStrength * Time.deltaTime);
        rAnimator.SetFloat("Vel", SmoothedVel.z);
        rAnimator.SetFloat("TurnAngle", SmoothedVel.x);
        Debug.DrawLine(transform.position, agent.steeringTarget);
        Debug.DrawLine(transform.position, agent.destination, Color.red);
    }
    void OnAnimatorMove()
    {
    if (Input.GetKey(KeyCode.Return))
        {
            return;
        }
        agent.velocity = rAnimator.velocity;
       // The animator's angular velocity is in radians per second. Converting to degrees and
       // multiplying by deltaTime gives this frame's turn.
       transform.Rotate(transform.up, rAnimator.angularVelocity.y * Mathf.Rad2Deg * Time.deltaTime);
    }
    #endregion

    #region Functions

    public bool SetDestination(Vector3 target)
    {
        NavMeshHit hit;
        // Looks up to 999 units away for the nearest navmesh point that passes the filter. If none
        // is found, the raw target goes to the agent and false is returned.
        if (NavMesh.SamplePosition(target, out hit, 999, filter))
        {
            agent.SetDestination(hit.position);
            return true;
        }
        else
        {
            agent.SetDestination(target);
            return false;
        }
    }
    #endregion
}
