/*
 * Drives a NavMeshAgent toward either a followed Transform or a fixed point, and moves across
 * off-mesh links itself instead of letting the agent do it. OnEnable starts two looping
 * coroutines. PathUpdate re-sends the followed transform's position as the destination.
 * OffMeshChecker hands each off-mesh link to OffMeshJump, which turns the character, sets jump
 * stages or a custom animation on CAIAnimation, moves the body along a parabola, a straight line
 * or root motion, and then completes or cancels the link. TargetObject and vTargetPosition are
 * shared by the Goto/Follow calls and the distance queries, and a non-null TargetObject takes
 * priority.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

namespace ComponentAI
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class CAIMovement : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] public NavMeshAgent navAgent = null;

        /// <summary>
        /// When set, this takes priority over vTargetPosition in GetTargetPos and is polled by
        /// PathUpdate; Goto(Vector3) clears it.
        /// </summary>
        [SerializeField] public Transform TargetObject;
        protected Vector3 vTargetPosition;
        
        protected GameManager gm = null;
        protected AIManager AImanager = null;

        /// <summary>
        /// Largest gap, in world units, allowed between the end of the computed path and the target
        /// for IsReachable to still count the target as reachable.
        /// </summary>
        public float fReachableTolerance = 8f;

        public bool bIsOnOffMeshJump = false;        
        private float fLastJumpTime;
        
        /// <summary>
        /// Agent radius captured in Start, so OnGrabbed can restore it after setting it to zero.
        /// </summary>
        private float stdRadius = 0;

        public Vector3 GetTargetPos()
        {
            return TargetObject ? TargetObject.position : vTargetPosition;
        }
        
        public float remainingDistance
        {
            get
            {
                // Adds the straight-line gap from the path's end to the target, so a partial path
                // still reports a distance to the real target: 10 units left on a path that ends 2
                // units short gives 12.
                return navAgent.remainingDistance + Vector3.Distance(navAgent.pathEndPosition, GetTargetPos());
            }
        }
        
        public NavMeshPathStatus PathStatus
        {
            get { return navAgent.pathStatus; }
        }

        public bool isStopped { get { return navAgent.isStopped; } set { navAgent.isStopped = value; } }

        public bool ReachedTarget { 
            get
            {
                // True as soon as the agent is stopped, whether or not it is near the target.
                return navAgent.isStopped || (navAgent.remainingDistance <= navAgent.stoppingDistance);
            }
        }
        
        public float GetReachableDistance()
        {
            return Vector3.Distance(navAgent.pathEndPosition, GetTargetPos());
        }

        public bool IsReachable()
        {
            // Needs both a complete path and an end point near the target; with the default
            // tolerance of 8, a path ending 5 units away passes and one ending 9 units away fails.
            return (navAgent.pathStatus == NavMeshPathStatus.PathComplete && GetReachableDistance() < fReachableTolerance);    
        }

        //Sets properties for this script in the Inspector
        void OnValidate()
        {
            // Runs in the editor, so references found here are serialized, and a zero stopping
            // distance is replaced with 0.5 before play.
            if (!navAgent)
            { navAgent = GetComponent<NavMeshAgent>(); }
            if (!cAnimation)
            { cAnimation = GetComponent<CAIAnimation>(); }
            if (!cCharacter)
            { cCharacter = GetComponent<CAICharacter>(); }

            if (navAgent && navAgent.stoppingDistance == 0)
            { navAgent.stoppingDistance = 0.5f; }
        }
       
        [SerializeField] protected float fWalkSpeed = 1f;
        [SerializeField] protected float fRunSpeed = 3.5f;
        /// <summary>
        /// Seconds PathUpdate waits between checks of the followed target.
        /// </summary>
        [SerializeField] protected float fPathUpdateRate = 0.1f;
        public bool UpdateTargetPosition = true;

        //Overrideable
        protected virtual void Start()
        {
            gm = GameManager.getInstance();
            navAgent = GetComponent<NavMeshAgent>();

            // A speed that already matches walk or run speed is kept; any other value is reset to
            // walk speed.
            if (navAgent.speed != fWalkSpeed && navAgent.speed != fRunSpeed)
            { SetRun(false); }
            
            if (TargetObject)
                Follow(TargetObject);

            stdRadius = navAgent.radius;
        }

        private void OnEnable()
        {
            // Started here, so they run again when a deactivated character comes back.
            StartCoroutine(OffMeshChecker());
            StartCoroutine(PathUpdate());
            navAgent.isStopped = false;

            if (TargetObject)
                Follow(TargetObject);
        }

        // Traverse off-mesh links manually
        IEnumerator OffMeshChecker()
        {
            // Turned off so the agent halts at each link and waits for OffMeshJump to move it.
            navAgent.autoTraverseOffMeshLink = false;

            while (true)
            {
                if (navAgent.isOnOffMeshLink)
                {
                    // Yielding on the nested coroutine keeps the checker from starting a second
                    // jump while one is in progress; height 1 and duration 0.5 apply unless a
                    // CustomNavMeshLink overrides the duration.
                    yield return StartCoroutine(OffMeshJump(navAgent, 1f, 0.5f));
                }
                yield return new WaitForFixedUpdate();
            }
        }

        #region Movement
        IEnumerator PathUpdate()
        {
            Vector3 LastTargetPos = Vector3.zero;
            while (true)
            {
                if (TargetObject)
                {
                    // Repaths only when the target has moved more than 0.5 units since the
                    // previous tick. The comparison is against last tick's position, not against
                    // the last destination that was sent.
                    if (Vector3.Distance(LastTargetPos, TargetObject.position) > 0.5f)
                    {
                        navAgent.SetDestination(TargetObject.position);
                    }
                    LastTargetPos = TargetObject.position;
                }

                yield return new WaitForSeconds(fPathUpdateRate);

                // While UpdateTargetPosition is false, the loop waits here and resumes on the
                // first frame it becomes true.
                if (!UpdateTargetPosition)
                {
                    yield return new WaitUntil(()=> { return UpdateTargetPosition; });
                }
            }
        }

        /// <summary>
        /// Returns how far the character can go straight ahead on the NavMesh, up to distance: the
        /// hit distance if an edge blocks the ray, otherwise distance itself.
        /// </summary>
        protected float NavSpaceInfront(float distance)
        {
            bool blocked = NavMesh.Raycast(transform.position, transform.position + transform.forward * distance, out NavMeshHit hit, navAgent.areaMask);
            if (blocked)
            {
                Debug.DrawLine(transform.position, hit.position);
                return hit.distance;
            }

            return distance;
        }

        protected IEnumerator NormalSpeed(NavMeshAgent agent)
        {
            Vector3 endPos = agent.currentOffMeshLinkData.endPos + Vector3.up * agent.baseOffset;
            // MoveTowards lands exactly on endPos, so the equality test ends the loop; each frame
            // moves at most agent.speed times the frame time.
            while (agent.transform.position != endPos)
            {
                agent.transform.position = Vector3.MoveTowards(agent.transform.position, endPos, agent.speed * Time.deltaTime);
                yield return null;
            }
        }

        [SerializeField] private CAIAnimation cAnimation;
        [SerializeField, HideInInspector] private CAICharacter cCharacter;

        private CustomNavMeshLink r_CurrentCustomMeshlink;
        /// <summary>
        /// Run by OffMeshChecker while the agent sits on a link; bIsOnOffMeshJump stays true for
        /// the whole traversal.
        /// </summary>
        protected IEnumerator OffMeshJump(NavMeshAgent agent, float height, float duration, float _rotateSpeed = .5f)
        {
            bIsOnOffMeshJump = true;
            var data = agent.currentOffMeshLinkData;

            OffMeshLinkMoveMethod TraverseMethod = OffMeshLinkMoveMethod.PARABOLA;
            bool UseCustomAnimation = false;
            bool CancelOnFinish = false;

            r_CurrentCustomMeshlink = null;

            if (data.offMeshLink)
            {
                r_CurrentCustomMeshlink = data.offMeshLink.GetComponent<CustomNavMeshLink>();

                if (r_CurrentCustomMeshlink)
                {
                    // A CustomNavMeshLink on the link overrides the move method and duration. A
                    // CustomAnimation index of 0 or more plays that animation instead of the jump
                    // stages, and Cancel stops the agent at the end instead of completing the
                    // link.
                    TraverseMethod = r_CurrentCustomMeshlink.linkType;
                    duration = r_CurrentCustomMeshlink.AnimationDuration;
                    UseCustomAnimation = r_CurrentCustomMeshlink.CustomAnimation >= 0;
                    CancelOnFinish = r_CurrentCustomMeshlink.Cancel;
                }
            }

            if (!UseCustomAnimation)
            {
                OnPrepareJump();
            }
           
            Vector3 startPos = agent.transform.position;
            Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;
            
            float normalizedTime = 0.0f;

            Debug.DrawLine(startPos+Vector3.up, endPos, Color.cyan, 5);

            // Rotating to face the target
            Quaternion StartRot = transform.rotation;
            Vector3 TargetForward = endPos - startPos;
            TargetForward.y = 0.0f;

            Quaternion endRot = Quaternion.LookRotation(TargetForward, Vector3.up);

            float StartTime = Time.time;
            // Turns toward the link end over _rotateSpeed seconds, only in the horizontal plane
            // because y was zeroed; with the default 0.5, the lerp factor reaches 1 after half a
            // second.
            while ( (Time.time - StartTime) < 1f * _rotateSpeed)
            {
                Debug.DrawRay(transform.position, TargetForward, Color.green);

                agent.transform.rotation = Quaternion.Lerp(StartRot, endRot, (Time.time - StartTime) / _rotateSpeed);
                yield return null;
            }

            cAnimation.bRootTransformMode = true;

            if (UseCustomAnimation)
            {
                cAnimation.StartCustomAnimation(r_CurrentCustomMeshlink.CustomAnimation);
            }

            if (!UseCustomAnimation)
            {
                OnStartJump();
            }

            // Short pause after the animation is triggered, before the link is notified and the
            // body starts moving.
            yield return new WaitForSeconds(.1f);
            
            if (r_CurrentCustomMeshlink != null)
            {
                r_CurrentCustomMeshlink.OnUseMeshLink();
            }

            cAnimation.bJumpReady = false;
            
            while (normalizedTime < 1.0f)
            {
                switch (TraverseMethod)
                {
                    case OffMeshLinkMoveMethod.PARABOLA:
                        // 4·t·(1−t) is 0 at both ends and 1 at t=0.5, so the arc peaks at height
                        // halfway across; at t=0.25 with height 1, the lift is 0.75.
                        float parabola = height * 4.0f * (normalizedTime - normalizedTime * normalizedTime);
                        agent.transform.position = Vector3.Lerp(startPos, endPos, normalizedTime) + parabola * Vector3.up;
                        break;

                    case OffMeshLinkMoveMethod.LINEAR:
                        agent.transform.position = Vector3.Lerp(startPos, endPos, normalizedTime);
                        break;
                    case OffMeshLinkMoveMethod.ROOTTRANSFORM:
                        // Root-motion mode ignores startPos and endPos for placement and moves the
                        // body by the animator's velocity each frame; duration still decides when
                        // the loop ends.
                        agent.transform.position += cAnimation.rAnimator.velocity * Time.deltaTime;
                            break;
                }

                // Progress depends on time: with duration 0.5 and 0.02-second frames, t grows by
                // 0.04 per frame and the loop runs about 25 frames.
                normalizedTime += Time.deltaTime / duration;

                // bIsOnOffMeshJump stays true until the end, so once past the halfway point this
                // sets the landing stage again on every frame.
                if (bIsOnOffMeshJump && ( normalizedTime > 0.5f ) && !UseCustomAnimation)
                {
                    OnLandJump();
                }

                yield return null;
            }

            // Only a CustomNavMeshLink can select ROOTTRANSFORM, so r_CurrentCustomMeshlink is set
            // here; the link's end is moved to where root motion actually left the character.
            if (TraverseMethod == OffMeshLinkMoveMethod.ROOTTRANSFORM)
            {
                r_CurrentCustomMeshlink.meshLink.endTransform.position = transform.position;
            }

            if (!CancelOnFinish)
            {
                // Slides to the precomputed link end before completing the link, so the agent
                // resumes from that point.
                yield return LerpToTarget(endPos, 1f);
                navAgent.CompleteOffMeshLink();
            }
            else
            {
                // Cancelling holds the agent in place by stopping it and making its current
                // position the destination.
                navAgent.isStopped = true;
                navAgent.SetDestination(transform.position);
            }

            fLastJumpTime = Time.time;
            bIsOnOffMeshJump = false;
        }

        /// <summary>
        /// Uses idx to index the current custom link's parallel arrays of targets and speeds; does
        /// nothing when no custom link is being traversed.
        /// </summary>
        public void OnLerpToTarget(int idx)
        {
            if (r_CurrentCustomMeshlink)
            {
                StartCoroutine(LerpToTarget(r_CurrentCustomMeshlink.r_LerpTargets[idx].position, r_CurrentCustomMeshlink.fLerpTargetSpeeds[idx]));
            }
        }

        IEnumerator LerpToTarget(Vector3 _target, float _speed)
        {
            float fStartTime = Time.time;
            while (Vector3.Distance(_target, transform.position) > 0.01f)
            {
                // The lerp factor grows with elapsed time times _speed and reaches 1 after
                // 1/_speed seconds; the loop ends within 0.01 units of the target, then snaps
                // exactly onto it.
                transform.position = Vector3.Lerp(transform.position, _target, (Time.time - fStartTime) * _speed);
                yield return new WaitForFixedUpdate();
            }

            transform.position = _target;
        }

        public void SetRun(bool val)
        {
            if (val)
            {
                navAgent.speed = fRunSpeed;
            }
            else
            {
                navAgent.speed = fWalkSpeed;
            }
        }
        #endregion

        #region Jump/Crawl
        protected void OnPrepareJump()
        {
            // Jump stages sent to CAIAnimation: 1 when preparing, 2 at take-off, 0 on landing.
            cAnimation.SetJumpStage(1);
        }

        protected void OnStartJump()
        {
            cAnimation.SetJumpStage(2);
        }

        protected void OnLandJump()
        {
            cAnimation.SetJumpStage(0);
        }

        protected void OnCrawl()
        {
        }

        protected void OnEndCrawl()
        {
        }
        #endregion

        protected bool RaycastForward(float distance )
        {
            // Same forward probe as NavSpaceInfront, but over all NavMesh areas, and it returns
            // only whether an edge was hit within distance.
            return (NavMesh.Raycast(transform.position, transform.position + transform.forward * distance, out NavMeshHit hit, ~0) && hit.distance <= distance);
        }

        #region Utility functions
        public void OnGrabbed(bool val)
        {
            // Radius drops to 0 while grabbed; on release, the value captured in Start is
            // restored.
            if (val)
                navAgent.radius = 0;
            else
                navAgent.radius = stdRadius;
        }

        // Deactivates AI and movement
        public void Die()
        {
            // Stopping all coroutines ends PathUpdate, OffMeshChecker and any jump in progress.
            navAgent.enabled = false;
            StopAllCoroutines();
        }

        // Move AI towards location
        public void Goto(Vector3 target)
        {
            vTargetPosition = target;
            // Clearing the followed transform stops PathUpdate from repathing and makes
            // GetTargetPos return this point.
            TargetObject = null;
            navAgent.SetDestination(target);
        }

        // Move AI towards transform
        public void Goto(Transform target)
        {
            TargetObject = target;
            // Behaves like Follow: the transform is kept, and PathUpdate keeps tracking it.
            navAgent.SetDestination(target.position);
        }

        // Move AI towards transform
        public void Follow(Transform target)
        {
            TargetObject = target;
            navAgent.SetDestination(target.position);
        }

        // Return true if a complete path from the AI to the target exists
        public bool CheckPath(Vector3 _target)
        {
            NavMeshPath np = new NavMeshPath();
            // Computes a fresh path over all areas without moving the agent; a partial or invalid
            // path gives false.
            NavMesh.CalculatePath(transform.position, _target, ~0, np);

            return np.status == NavMeshPathStatus.PathComplete;
        }

        protected Vector3 FindAvoidPoint(Vector3 _DangerPos, float _distance, float _minDistance = 2f, float _SearchAngle = 90f, int _Iterations = 5)
        {
            // Tries _Iterations random headings within ±_SearchAngle degrees of the direction away
            // from _DangerPos, each _distance long. Returns the farthest candidate found, or the
            // current position if no candidate is farther.
            Vector3 offset = (transform.position - _DangerPos).normalized;
            Vector3 BestPos = transform.position;

            for (int i = 0; i < _Iterations; ++i)
            {
                float angle = Random.Range(-_SearchAngle, _SearchAngle);
                Vector3 Target = transform.position + Quaternion.AngleAxis(angle, Vector3.up) * (offset * _distance);

                bool blocked = NavMesh.Raycast(transform.position, Target, out NavMeshHit hit, navAgent.areaMask);

                // A blocked ray is scored by how far it got before hitting the NavMesh edge.
                if (blocked)
                {
                    if (hit.distance > Vector3.Distance(transform.position, BestPos))
                    {
                        BestPos = hit.position;
                    }
                }
                else if (Vector3.Distance(transform.position, Target) > Vector3.Distance(transform.position, BestPos))
                {
                    BestPos = hit.position;
                }

                if ((i == _Iterations -1) && Vector3.Distance(transform.position, BestPos) < _minDistance)
                {
                    _SearchAngle = 180f;
                }
            }

            return BestPos;
        }

        /// <summary>
        /// Check if AI has reached position
        /// </summary>
        /// <param name="position"></param>
        /// <returns>True if AI is at position</returns>
        public bool Reached(Vector3 position)
        {
            // Only a distance strictly inside stoppingDistance counts; a distance exactly equal to
            // it does not.
            return Vector3.Distance(transform.position, position) < navAgent.stoppingDistance;
        }

        /// <summary>
        /// Returns the remaining travel time, given the current velocity.
        /// </summary>
        /// <returns></returns>
        public float GetRemainingTime()
        {
            // A stationary agent reports infinity instead of dividing by zero; otherwise 6 units
            // left at 3 units per second gives 2 seconds.
            if (this.navAgent.velocity == Vector3.zero)
            {
                return Mathf.Infinity;
            }
            else
            {
                return this.navAgent.remainingDistance / this.navAgent.velocity.magnitude;
            }
        }
        #endregion
    }
}
