/*
 * Moves a follower character toward a lead point each physics step while active, and rotates both
 * characters toward each other. Lerp computes the step, and GetProjectedPos can pin the target to
 * the navmesh. The five-argument SetActive assigns the leader, the follower and their points.
 * SetActive(bool) then resets the delay counter. Lerp stores LeadPosition, and Attach reads it
 * straight afterwards. lastPosition carries this object's position from one step to the next for
 * the navmesh raycast. BreakLink clears both characters' grab states and deactivates the link.
 */
using UnityEngine;

//allows antoher character to be moved based on an animation
public class AnimationSyncher : MonoBehaviour
{
    /// <summary>
    /// Gates FixedUpdate. It is set by SetActive and cleared by BreakLink.
    /// </summary>
    private bool bActive;
    [SerializeField]
    public Character Follower;
    [SerializeField]
    public Character Leader;
    [SerializeField]
    public Transform LeadPoint;
    [SerializeField]
    public Transform FollowPoint;
    public bool LockToNavmesh = true;
    [SerializeField]
    private bool MoveLeader = true;
    [SerializeField]
    private bool MoveFollower = true;
    [SerializeField]
    public float LeaderMoveMultiplier = 1f;
    public bool ProjectToNavmesh = true;


    [SerializeField]
    private Vector3 AxisMultipler = Vector3.one;

    [SerializeField]
    private float fFollowSpeed = 10;

    [SerializeField]
    private float maxDistance = 1.0f;
    [SerializeField]
    private float StartDelay = 1.0f;
    [SerializeField]
    private float MagnetTime = 3.0f;
    /// <summary>
    /// Seconds since the last SetActive call, advanced by fixedDeltaTime on each active step.
    /// </summary>
    private float startDelayCounter = 0;


    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// This object's position after the previous active step, used as the navmesh raycast origin in
    /// GetProjectedPos.
    /// </summary>
    Vector3 lastPosition;

    private Vector3 LeadPosition;
    [SerializeField]
    private GameObject ref_DeactivateWhenActive;

    /// <summary>
    /// Captured by the five-argument SetActive. When MoveLeader is false, the leader is put back
    /// here on every step.
    /// </summary>
    Vector3 LeaderStartingPosition;

    void FixedUpdate()
    {
        if (bActive)
        {
            startDelayCounter += Time.fixedDeltaTime;
            if (!FollowPoint || !LeadPoint)
            {
                print("Cancel Grab missing Lead or FollowPoint");
                BreakLink();
                return;
            }
            // During the start delay the follower also snaps onto the lead point; too large a gap
            // within MagnetTime breaks the link.
            if (startDelayCounter < StartDelay)
            {
                Lerp();
                LookAtRotation();
                if (Attach() > maxDistance && startDelayCounter < MagnetTime)
                {
                    //overextended cancel link
                    print("Cancel Grab");
                    BreakLink();
                    return;
                }
            }
            else
            {
                Lerp();
                LookAtRotation();
            }
            // Recorded after moving, so the next projection raycasts from this step's end point.
            lastPosition = transform.position;
        }
    }
    private float Lerp()
    {
        // Only with LockToNavmesh is the lead position projected onto the navmesh.
        LeadPosition = LockToNavmesh ? GetProjectedPos(LeadPoint.position) : LeadPoint.position;

        float distance = Vector3.Distance(LeadPosition, FollowPoint.position);
        // The step is the gap times fFollowSpeed times the timestep, clamped to the gap so it
        // never overshoots. Example: a gap of 2, speed 10 and timestep 0.02 give a step of 0.4.
        // With fFollowSpeed times the timestep above 1, the clamp caps the step at 2.
        velocity = Vector3.ClampMagnitude((LeadPosition - FollowPoint.position) * fFollowSpeed * Time.fixedDeltaTime, distance);
        // Per-axis scaling. For example, (1,0,1) removes vertical movement.
        velocity = Vector3.Scale(velocity, AxisMultipler);
        if (MoveFollower) Follower.Move(velocity);

        // The leader moves by the opposite vector, so both sides close the gap.
        if (MoveLeader) Leader.Move(-velocity);
        else Leader.transform.position = LeaderStartingPosition;

        return distance;
    }
    public float Attach()
    {
        // Uses the LeadPosition that Lerp has just computed, and moves the follower by the whole
        // remaining gap in one call.
        velocity = LeadPosition - FollowPoint.position;
        if (MoveFollower) Follower.Move(velocity);

        // Returns how far the projected lead position lies from the raw lead point. The
        // maxDistance check in FixedUpdate therefore measures the projection offset.
        return Vector3.Distance(LeadPosition, LeadPoint.position);
    }
    private Vector3 GetProjectedPos(Vector3 pos)
    {
        // Returns the point unprojected when ProjectToNavmesh is false.
        if (!ProjectToNavmesh) return pos;

        Vector3 projectedPoint;
        UnityEngine.AI.NavMeshHit hit;
        // Searches within 4 units on all navmesh areas (mask -1).
        if (UnityEngine.AI.NavMesh.SamplePosition(pos, out hit, 4, -1))
        {
            // Lifts the sampled point 0.1 above the navmesh surface.
            projectedPoint = hit.position + Vector3.up * 0.1f;
        }
        else
        {
            print("Nav Not found");
            projectedPoint = pos;
        }

        // NavMesh.Raycast returns true when a navmesh edge lies between the two points, and in
        // that case the position is held at lastPosition.
        if (UnityEngine.AI.NavMesh.Raycast(lastPosition, projectedPoint, out hit, -1))
        {
            //cannot go through navmesh
            projectedPoint = lastPosition;
        }

        return projectedPoint;
    }
    /// <summary>
    /// Turns the follower toward a point one unit behind the leader, blending by 5 times the
    /// timestep each call, after FollowRotation has turned the leader.
    /// </summary>
    void LookAtRotation()
    {
        //look at rot
        FollowRotation();
        //player slowly trys to look the same way

        Follower.GetTransform().rotation = Quaternion.Lerp(Follower.GetTransform().rotation, Quaternion.LookRotation(Leader.GetTransform().position - Leader.GetTransform().forward - Follower.GetTransform().position, Vector3.up), 5 * Time.fixedDeltaTime);
    }
    void FollowRotation()
    {
        //player slowly trys to look the same way
        Leader.GetTransform().rotation = Quaternion.Lerp(Leader.GetTransform().rotation, FollowPoint.rotation, 5 * Time.fixedDeltaTime);
    }
    public void BreakLink(bool CalledFromLeader = false)
    {
        // Does nothing when inactive, so repeated calls are harmless.
        if (!bActive) return;
        // CalledFromLeader skips resetting the leader's grab mode.
        if (!CalledFromLeader && Leader != null && Leader.GetGrabSyncState())
        {
            Leader.SetGrabmode(false);
        }
        if (Follower != null && Follower.GetGrabSyncState())
        {
            Follower.SetGrabbedmode(false, Character.GRABTYPE.KNOCKOVER);
        }
        // BreakLink is also called when FollowPoint is missing.
        if (FollowPoint) Debug.DrawLine(LeadPosition, FollowPoint.position, new Color(0, 0.5f, 0.5f), 0.25f);
        bActive = false;
    }
    public void SetActive(bool _val)
    {
        bActive = _val;
        startDelayCounter = 0f;


        // The referenced object is shown while the link is inactive and hidden while it is active.
        if (ref_DeactivateWhenActive) ref_DeactivateWhenActive.SetActive(!_val);


    }
    /// <summary>
    /// With _val false, the stored participants stay as they are and only the deactivation runs.
    /// </summary>
    public void SetActive(bool _val, Character _Leader, Transform _LeadPoint, Character _Follower, Transform _FollowPoint)
    {
        if (_val)
        {
            // Rejects a character paired with itself. The call then returns before SetActive, so
            // bActive keeps its value.
            if (_Leader == _Follower) return;
            Leader = _Leader;
            LeadPoint = _LeadPoint;
            Follower = _Follower;
            FollowPoint = _FollowPoint;
            LeaderStartingPosition = Leader.transform.position;
        }


        SetActive(_val);

    }
    public bool GetActive()
    {
        return bActive;
    }
}
