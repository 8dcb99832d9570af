/*
 * Drives a NavMesh creature that wanders, seeks nodes that satisfy its highest need, and chases,
 * grabs or melees characters of other factions. A single Behaviour coroutine, started in OnEnable,
 * switches between two modes: PatroulSearch runs while no target is held, and GotoNode runs while
 * one is. GotoNode hands off to GotoMelee for character targets. The current target is shared
 * state: perception callbacks, need changes, sounds and consumption all replace or clear it, so
 * each polling loop re-reads it after every wait. Damage feeds a stun counter and health
 * thresholds that lead to injury and death. Grab state is kept in step with the AnimationSyncher
 * link and two lock timers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace ComponentAI
{
    /// <summary>
    /// Movement, perception and needs references are filled in only by OnValidate, while the
    /// animation reference is also fetched again in Start.
    /// </summary>
    [RequireComponent(typeof(CAIMovement))]
    [RequireComponent(typeof(AIPerception))]
    [RequireComponent(typeof(AINeeds))]
    [RequireComponent(typeof(CAIAnimation))]
    public class CAICharacter : Character
    {
        [Header("References")]
        [SerializeField] public DamageManager ref_DamageManager;

        [Header("Components")]
        [SerializeField] [HideInInspector] public CAIMovement cMovement;
        [SerializeField] [HideInInspector] private AIPerception cPerception;
        [SerializeField] [HideInInspector] public CAIAnimation cAnimation;
        [SerializeField] [HideInInspector] private AINeeds cNeeds;

        [Header("Positions")]
        [SerializeField] private Transform rHead;
        [SerializeField] private Transform rCenterOfMass;
        /// <summary>
        /// Every entry is switched off in Die; if the first slot is empty, OnValidate fills it with
        /// a child SharpObject.
        /// </summary>
        [SerializeField] GameObject[] rDeactivateOnDeath;

        /// <summary>
        /// Origin for melee and grab distance checks, and the anchor handed to the AnimationSyncher
        /// when grabbing.
        /// </summary>
        [SerializeField] protected Transform rUseHand;
        [SerializeField] private Transform rGun;
        /// <summary>
        /// Returned to a grabber by SetGrabbedmode; while it is unset, grabs on this creature are
        /// refused.
        /// </summary>
        [SerializeField] private Transform rGrabPoint;
        [HideInInspector] [SerializeField] protected AnimationSyncher cAnimSyncher;

        [Header("Properties")]
        [SerializeField] protected int iFaction = 1;
        /// <summary>
        /// Reduced by each damage amount. Below 10 the creature becomes injured, and at -50 or
        /// lower it dies. Example: from 100, a total of 91 damage leaves 9 and injures it, and
        /// death needs 150 in total.
        /// </summary>
        [SerializeField] protected int Health = 100;
        [SerializeField] protected float fPatroulRange = 5f;
        /// <summary>
        /// Hand-to-target distance for melee attacks in GotoMelee. A third of it (4 with the
        /// default 12) is the chase distance beyond which a DISTRACT sound can pull the creature
        /// away.
        /// </summary>
        [SerializeField] protected float fMeleeRange = 12f;
        /// <summary>
        /// CheckReachable compares against this for every grab and jump-attack check, measured from
        /// either the hand or the body.
        /// </summary>
        [SerializeField] protected float fGrabDistance = 5f;
        /// <summary>
        /// A grab is released after this many seconds, and grabbing stays locked for the same time
        /// again. With 5, a new grab can start 10 seconds after the last one began.
        /// </summary>
        [SerializeField] protected float fGrabTime = 5f;
        /// <summary>
        /// Damage dealt once when a grab is set up; 0 or less deals none.
        /// </summary>
        [SerializeField] protected int iGrabDamage = 10;
        /// <summary>
        /// When set, grab damage is skipped unless the target's health exceeds it. Example: health
        /// 10 with damage 10 is skipped, while health 11 is hit down to 1.
        /// </summary>
        public bool bNoGrabKill;
        /// <summary>
        /// Passed to the target's SetGrabbedmode. This class's own SetGrabbedmode accepts only
        /// KNOCKOVER, so another value makes grabs on CAICharacter targets return no grab point.
        /// </summary>
        [SerializeField] protected GRABTYPE KnockOverOnGrab;
        protected GameManager gm;
        protected AIManager AImanager;
        public bool bHasJumpAttack;
        public bool bHasGrabAttack = true;

        [Header("States")]
        [SerializeField] protected bool bDisabled;
        protected bool bDead;
        protected bool bWalking = true;
        protected bool bInjured;
        protected bool bInCover;

        //keep this public since its read only and usefuel for an animator
        public enum AIMode { AGGRESSVE, FLEE, DEFENSIVE, IGNORE, HYPERAGGRESSIVE }

        [Header("Debug")]
        [SerializeField] protected bool bLog;

        /// <summary>
        /// Current goal, either a need node or a character node; null makes Behaviour run the
        /// patrol search. Coroutines re-check it after each wait because callbacks can clear or
        /// replace it at any time.
        /// </summary>
        private NodeMemory m_rCurrentTarget;
        [SerializeField]
        private NodeMemory rCurrenTarget
        {
            get { return m_rCurrentTarget; }
            set {
                m_rCurrentTarget = value; 
            }
        }

        public AIMode Mode;
        /// <summary>
        /// True while a grab is held or cooling down; TryGrab refuses to start a grab while it is
        /// set.
        /// </summary>
        private bool bLockGrab;

        public Transform TestTarget;

        /// <summary>
        /// Time of the last TakeDamage call. It sets the window for the stun counter and throttles
        /// projectile deformation to one per 0.2 seconds.
        /// </summary>
        float lastDamageTime;
        /// <summary>
        /// Accumulated damage plus force must exceed this to stun. With 1, a single 1-damage hit
        /// without force doesn't stun, but a 2-damage hit does.
        /// </summary>
        public int StunDamageThreshold = 1;
        /// <summary>
        /// A gap longer than this since the previous hit restarts the stun count from zero.
        /// </summary>
        public float StunDamageResetInterval = 1f;
        /// <summary>
        /// Switched off at startup and whenever GotoMelee begins; TryMeleeAttack is what turns it
        /// on.
        /// </summary>
        public GameObject ref_DamageTriggerObj;
        int StunDamageCounter;

        [HideInInspector]
        public float fLastStun;
        /// <summary>
        /// True once more than 5 seconds have passed since the last stun.
        /// </summary>
        public bool AllowJump()
        {
            return Time.time - fLastStun > 5;
        }


        public override void Start()
        {
            base.Start();

            gm = GameManager.getInstance();
            AImanager = AIManager.getInstance();

            // Registers the discovery and need callbacks so perception and needs can push new
            // targets into this class.
            cPerception.Setup(OnDiscoverNode);
            cNeeds.Setup(OnNeedChange);

            cAnimation = GetComponent<CAIAnimation>();

            if (ref_DamageTriggerObj)
                ref_DamageTriggerObj.SetActive(false);
        }

        /// <summary>
        /// Starts the main loop each time the object is enabled; Die stops it with
        /// StopAllCoroutines.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(Behaviour());
        }


        /// <summary>
        /// Editor-time wiring of sibling components. An AnimationSyncher is added when none exists
        /// because the grab and death code calls it directly.
        /// </summary>
        public override void OnValidate()
        {
            base.OnValidate();

            if(!cAnimSyncher)
                cAnimSyncher = GetComponent<AnimationSyncher>();

            if (!cMovement)
                cMovement = GetComponent<CAIMovement>();

            if (!cPerception)
                cPerception = GetComponent<AIPerception>();

            if (!cNeeds)
                cNeeds = GetComponent<AINeeds>();

            if (!ref_DamageManager)
                ref_DamageManager = GetComponent<DamageManager>();

            if (!cAnimSyncher)
            {
                cAnimSyncher = GetComponent<AnimationSyncher>();
                if(!cAnimSyncher)
                    cAnimSyncher = gameObject.AddComponent<AnimationSyncher>();
            }

            if(rDeactivateOnDeath != null && rDeactivateOnDeath.Length > 0 && rDeactivateOnDeath[0] == null)
            {
                SharpObject sharpObj = GetComponentInChildren<SharpObject>();
                if (sharpObj)
                    rDeactivateOnDeath[0] = sharpObj.gameObject;
            }
        }

        /// <summary>
        /// Each pass runs one sub-behaviour to completion, then decides again. PatroulSearch
        /// returns once a target is held or a candidate is found, and GotoNode returns once the
        /// target is cleared.
        /// </summary>
        IEnumerator Behaviour()
        {
            while (true)
            {
                if(rCurrenTarget == null)
                    yield return PatroulSearch((NEEDS)cNeeds.currentHighestNeedIdx);
                else
                    yield return GotoNode(rCurrenTarget);
            }
        }

        /// <summary>
        /// True when A is strictly nearer this creature than B; ties favour B.
        /// </summary>
        bool ACloserToB(Vector3 A, Vector3 B)
        {
            return Vector3.Distance(transform.position, A) < Vector3.Distance(transform.position, B);
        }

        IEnumerator GotoNode(NodeMemory nodeMem)
        {
            bool cancel = false;
            rCurrenTarget = nodeMem; //save the current target
            Vector3 TargetPos = rCurrenTarget.LastKnownPosition;
            cMovement.Goto(TargetPos);

            while(!cancel)
            {
                yield return new WaitForSeconds(0.5f); //check every 0.5 seconds to optimize

                if (rCurrenTarget == null)
                {
                    cancel = true;
                    break;
                }

                // The remembered position can change while the target is held, so the path is
                // reissued only when it actually moves.
                if (TargetPos != rCurrenTarget.LastKnownPosition)
                { 
                    TargetPos = rCurrenTarget.LastKnownPosition;
                    cMovement.Goto(TargetPos);
                }


                // Character nodes are chased in melee in aggressive or hyperaggressive mode, or
                // when the character belongs to another faction. A same-faction character in other
                // modes is walked to like a need node.
                if (rCurrenTarget.node.character != null && (Mode == AIMode.AGGRESSVE || rCurrenTarget.node.character.GetFaction() != GetFaction() || Mode == AIMode.HYPERAGGRESSIVE))
                {
                    yield return GotoMelee(rCurrenTarget);
                    continue;
                }

                //reached target without interuption
                if (cMovement.Reached(rCurrenTarget.LastKnownPosition))
                {
                    NEEDS type = rCurrenTarget.node.needType;

                    cNeeds.ReduceNeed(type, rCurrenTarget.node.SatisfyValue); //drain need

                    // Indices of 10 and above are played as custom animations; lower ones fall
                    // back to the generic animation for the need type.
                    if (rCurrenTarget.node.CustomAnimationIdx >= 10)
                        cAnimation.StartCustomAnimation(rCurrenTarget.node.CustomAnimationIdx); //start custom or need animation
                    else
                        cAnimation.StartNeedAnimation(type);

                    yield return new WaitForSeconds(rCurrenTarget.node.ConsumeTime);

                    // A distraction may have cleared the target during the wait.
                    if (rCurrenTarget == null)
                        break;

                    // Consume returns the node to visit next, or null. A null ends GotoNode and
                    // sends Behaviour back to patrolling.
                    AINode next = rCurrenTarget.node.Consume(this, 1f);

                    if(!next)
                    { 
                        cancel = true;
                        rCurrenTarget = null;
                    } else
                    { 
                        SetTarget(next); //try new target after eating
                    }
                }
            }
        }

        /// <summary>
        /// Chases a character target every 0.1 seconds, attempting melee, grab and jump attack on
        /// each tick. It stops when the target or its character is gone, or when the target is
        /// judged unreachable, and on a normal exit it leaves the agent running.
        /// </summary>
        public IEnumerator GotoMelee(NodeMemory _target)
        {
            Log("GotoMelee " + _target.ToString());
            bool cancel = false;
            rCurrenTarget = _target; //save the current target

            // Uses the node's live transform rather than its last known position, so the chase
            // follows the character directly.
            Vector3 TargetPos = rCurrenTarget.node.transform.position;
            cMovement.Goto(TargetPos);

            if (ref_DamageTriggerObj)
                ref_DamageTriggerObj.SetActive(false);

            while (!cancel)
            {
                yield return new WaitForSeconds(0.1f); //100ms reaction time

                if (rCurrenTarget == null || rCurrenTarget.node == null)
                    break;

                cAnimation.LookAt(rCurrenTarget.node.transform, 2);

                if (_target == null)
                {
                    cancel = true;
                    break;
                }

                cMovement.Goto(rCurrenTarget.node.transform);

                //haveing a lower remaining dist to keep up running
                if (cMovement.remainingDistance < 20f && !cMovement.IsReachable())
                {
                    // Once close to an unreachable target, a reachable gap over 50 ends the chase.
                    // A smaller gap makes the creature stand still and watch until the target
                    // comes within reach again.
                    if (cMovement.GetReachableDistance() > 50f)
                    {
                        cAnimation.StartCustomAnimation(201);
                        // The target is dropped, and the mode switch is permanent here; only damage
                        // (TakeDamage) turns defensive back into aggressive.
                        cancel = true;
                        rCurrenTarget = null;
                        Mode = AIMode.DEFENSIVE;
                    }
                    else
                    {
                        cMovement.isStopped = true;
                        cAnimation.LookAt(rCurrenTarget.node.transform, 1.5f);
                    }
                }
                else
                {
                    //restart the agent
                    cMovement.isStopped = false;
                }

                // Within 7 units the pre-attack sound plays on every 0.1-second tick that the
                // target stays that close.
                if (cMovement.remainingDistance < 7)
                {
                    cAnimation.PlaySound(cAnimation.PreAttackClip);
                }

                // All three attacks are attempted on each tick, and each one does its own range
                // and state checks.
                if (rCurrenTarget.node.character != null) {
                    TryMeleeAttack(rCurrenTarget.node, fMeleeRange);
                    TryGrab(rCurrenTarget.node);
                    TryStartJumpAttack(rCurrenTarget.node);
                }
                else
                {
                    // A node that has lost its character ends the chase and returns the creature
                    // to walking speed.
                    cancel = true;
                    rCurrenTarget = null;

                    cMovement.SetRun(false);
                }
            }

            cMovement.isStopped = false;
        }

        /// <summary>
        /// Walks to random patrol points and, once a second, looks for a target: an enemy in
        /// aggressive mode, otherwise a node for the highest need. It returns when it finds a
        /// candidate or when something else sets the target. A candidate becomes the target only if
        /// OnDiscoverNode accepts it; otherwise Behaviour starts a new search.
        /// </summary>
        IEnumerator PatroulSearch(NEEDS need)
        {
            cMovement.Goto(RandomPatroulPoint()); //only walk to random positions when no need checking behaviour is activated

            NodeMemory target = null;

            yield return new WaitForSeconds(1f);

            while (target == null && rCurrenTarget == null)
            {
                if (rCurrenTarget == null)
                {
                    yield return new WaitForSeconds(1f); //throttle frequency of checks during idle
                    need = (NEEDS)cNeeds.currentHighestNeedIdx;

                    if (Mode == AIMode.AGGRESSVE && cPerception.ClosestEnemy != null)
                        target = cPerception.ClosestEnemy; //agressive mode attacks enemy
                    else
                        target = cPerception.SearchForNeed(need);

                    if (target != null)
                    {
                        // Routed through OnDiscoverNode so the same need, distance and faction
                        // rules apply as for perception events.
                        OnDiscoverNode(target);
                    }
                }

                // A new random point is chosen each time the last one is reached, so wandering
                // continues between checks.
                if (cMovement.ReachedTarget)
                {
                    cMovement.Goto(RandomPatroulPoint());
                }
            }
        }

        /// <summary>
        /// While the target is visible but has no reachable path, holds the agent still and facing
        /// the target, polling every half second. It then restarts the agent.
        /// </summary>
        IEnumerator WaitForReachable(NodeMemory _target)
        {
            while (!cMovement.IsReachable() && CheckSightline(_target.node.transform))
            {
                cMovement.isStopped = true;
                cAnimation.LookAt(_target.node.transform, 1.5f);
                yield return new WaitForSeconds(0.5f);
            }

            cMovement.isStopped = false;
        }

        /// <summary>
        /// Arms the damage trigger and plays the melee animation when two checks pass: the hand is
        /// within attackDist of the target, and CheckMeleeReachable succeeds from this creature's
        /// own node position.
        /// </summary>
        public void TryMeleeAttack(AINode _Target, float attackDist)
        {
            if (!_Target || !_Target.gameObject)
                return;

            if (
                Vector3.Distance(rUseHand.position, _Target.transform.position) < attackDist &&
                CheckMeleeReachable(rAINode.transform.position, _Target)
                )
            {
                if (ref_DamageTriggerObj)
                    ref_DamageTriggerObj.SetActive(true);

                cAnimation.Melee(_Target.transform);
            }
        }


        /// <summary>
        /// Grabs the current target's node if one is held.
        /// </summary>
        public void TryGrab()
        {
            Log("tryGrab");
            if (rCurrenTarget != null) TryGrab(rCurrenTarget.node);
        }

        /// <summary>
        /// Creatures without a grab attack fall back to the jump attack. Otherwise a grab needs a
        /// target character, no grab lock and a passing reach check, and a successful grab
        /// schedules its own release.
        /// </summary>
        protected void TryGrab(AINode _Target)
        {
            Log("tryGrab " + _Target.character);
            if (!bHasGrabAttack)
            {
                if (bHasJumpAttack)
                    TryStartJumpAttack(_Target);
                return;
            }

            if (bDead || _Target.character == null || bLockGrab)
                return;

            if (CheckReachable(fGrabDistance, _Target) && SetGrabmode(true, _Target.character))
            {
                StartCoroutine(UngrabTimer(fGrabTime)); //max grab time reached, release grab
            }
        }

        /// <summary>
        /// Only starts the animation; the grab itself is attempted by TryJumpAttackAttach. The
        /// 50-degree limit requires the target to be roughly ahead.
        /// </summary>
        public void TryStartJumpAttack(AINode _Target)
        {
            if (bHasJumpAttack && CheckReachable(fGrabDistance, _Target, 50f))
            {
                cAnimation.StartJumpAttack();

            }
        }
        /// <summary>
        /// Re-checks the current target, its reach and its angle, and cancels the animation unless
        /// the grab succeeds.
        /// </summary>
        public void TryJumpAttackAttach()
        { 
            if (rCurrenTarget == null || !CheckReachable(fGrabDistance, rCurrenTarget.node, 50f) || !SetGrabmode(true, rCurrenTarget.node.character))
            {
                cAnimation.Cancel();
            }
        }
        public override bool CheckSightline(Transform _target)
        {
            return cPerception.CheckSightline(_target);
        }

        /// <summary>
        /// Requires three things in order: the target within _AngleRange degrees of forward, then
        /// the hand or body within fGrabDistance, then a melee path from this creature's node.
        /// Vector3.Angle never exceeds 180, so the default 360 always passes the angle test.
        /// </summary>
        public bool CheckReachable(float range, AINode _Target, float _AngleRange = 360f)
        {
            if (Vector3.Angle(transform.forward, _Target.transform.position - transform.position) <= _AngleRange)
            {

                float DistToRh = Vector3.Distance(rUseHand.position, _Target.transform.position);
                float DistToT = Vector3.Distance(transform.position, _Target.transform.position);
                float DistToLh = Vector3.Distance(rUseHand.position, _Target.transform.position);

                if (Vector3.Distance(rUseHand.position, _Target.transform.position) < fGrabDistance || Vector3.Distance(transform.position, _Target.transform.position) < fGrabDistance)
                {
                    if (CheckMeleeReachable(rAINode.transform.position, _Target))
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Locks new grabs for the grab duration, releases the grab, then keeps the lock for the
        /// same duration again.
        /// </summary>
        IEnumerator UngrabTimer(float time)
        {
            bLockGrab = true;
            yield return new WaitForSeconds(time);
            SetGrabmode(false);
            yield return LockGrabTimer(time);
        }

        IEnumerator LockGrabTimer(float time)
        {
            bLockGrab = true;
            yield return new WaitForSeconds(time);
            bLockGrab = false;
        }

        /// <summary>
        /// Releases the grab and the sync link at once, then blocks new grabs for 5 seconds.
        /// </summary>
        public void UnGrab()
        {
            SetGrabmode(false);
            cAnimSyncher.BreakLink(false);
            bLockGrab = false;
            StartCoroutine(LockGrabTimer(5f));
        }

        /// <summary>
        /// Wraps a node in a fresh NodeMemory; null clears the target.
        /// </summary>
        public void SetTarget(AINode node)
        {
            if (node != null)
                SetTarget(new NodeMemory(node));
            else
                SetTarget((NodeMemory)null);
        }


        /// <summary>
        /// The running GotoNode or GotoMelee loop picks up the new value after its next wait.
        /// </summary>
        public void SetTarget(NodeMemory nodeMem)
        {
            Log("Switch to new Target " + nodeMem?.node);
            rCurrenTarget = nodeMem;
        }

        public void ClearTarget()
        {
            rCurrenTarget = null;
        }

        /// <summary>
        /// Switches to whatever node perception reports for the new need, even mid-chase; when none
        /// is found the current target is kept.
        /// </summary>
        protected void OnNeedChange(NEEDS need)
        {
            //search closest node of new highest need and switch active behaviour

            NodeMemory target = cPerception.SearchForNeed(need);

            if (target != null)
            {
                SetTarget(target);
            }
        }


        /// <summary>
        /// Samples the NavMesh within fPatroulRange of a random offset, using area mask 1. If no
        /// point is found, the creature stays where it is.
        /// </summary>
        Vector3 RandomPatroulPoint()
        {
            NavMeshHit closestHit = new NavMeshHit();
            // With the default range of 5, the offset is up to 5 units and the sample radius
            // another 5, so the chosen point can be up to about 10 units away.
            Vector3 randomDirection = Random.insideUnitSphere * fPatroulRange;
            if (!NavMesh.SamplePosition(transform.position + randomDirection, out closestHit, fPatroulRange, 1))
                return transform.position;

            return closestHit.position;
        }

        #region interface interactions
        /// <summary>
        /// Any hit turns defensive mode into aggressive, counts toward a stun, emits an interest
        /// sound of radius 15 to nearby AI, and lowers Health.
        /// </summary>
        public override void TakeDamage(int _damage, int _force = 0)
        {
            base.TakeDamage(_damage);

            if (Mode == AIMode.DEFENSIVE)
                Mode = AIMode.AGGRESSVE;

            // Example with the defaults: two 1-damage hits within a second stun on the second
            // (count 2 > 1); with a longer gap the count restarts at 1 and no stun occurs.
            if(Time.time > lastDamageTime + StunDamageResetInterval)
            {
                StunDamageCounter = 0;
            }

            StunDamageCounter += _damage + _force;

            if (StunDamageCounter > StunDamageThreshold)
                Stun();

            Log("TakeDamage: " + _damage);
            AImanager.CreateAISound(transform.position, 15f, SOUNDTYPE.INTEREST); //tell npcs to take care about you

            Health -= _damage;
            // Injury runs once, since SetInjured sets bDisabled. Later hits above -50 only lower
            // Health and add to the stun count.
            if (Health <= -50)
            {
                Die();
            }
            else if (!bDisabled && Health < 10)
            {
                SetInjured(Vector3.zero, Vector3.zero);
            }

            // Updated last so the reset check above compares against the previous hit.
            lastDamageTime = Time.time;
        }

        /// <summary>
        /// Ignored during off-mesh jumps. Otherwise it releases any held grab and plays the stun
        /// animation at most once per second.
        /// </summary>
        public void Stun()
        {
            if (cMovement.bIsOnOffMeshJump)
                return;

            // The release is requested before fLastStun is updated below, because SetGrabmode
            // refuses any change within 5 seconds of the last stun.
            SetGrabmode(false);

            if (Time.time - fLastStun > 1 && !cMovement.bIsOnOffMeshJump)
            {
                fLastStun = Time.time;
                cAnimation.Stun();
            }
        }

        public override void TakeDamage(ProjectileHit _hit)
        {
            // This check runs before the inner TakeDamage updates lastDamageTime. Hits 0.2 seconds
            // or less apart still deal damage, but only the first one deforms.
            if(Time.time - lastDamageTime > 0.2f && ref_DamageManager)
                ref_DamageManager.TakeDamageDeform(_hit.iDamage, _hit.fDeform, _hit.vImpact, _hit.vDirection, 1, _hit.byPlayer); //we assume that AI produce noise

            TakeDamage(_hit.iDamage, (int)_hit.fForce);
            // Turns toward a point 10 units against the hit direction.
            cAnimation.LookAt(transform.position - _hit.vDirection * 10, 5f);
        }

        //used to be for player only but now is everywhere
        public override bool SetGrabmode(bool _active, Character _Target = null)
        {
            // Returns true only when the grab state changes here. base.SetGrabmode runs before the
            // remaining checks, so it is called even when this method then returns false, and the
            // 5-second post-stun block applies to releasing as well as grabbing.
            if (_active && bGrabbed)
                return false;

            base.SetGrabmode(_active, _Target);

            if (_active == true && !_Target)
                return false;

            if (Time.time - fLastStun < 5)
                return false;

            if (_active == cAnimSyncher.GetActive())
            {
                return false; //dont run if grabstate did not change
            }

            if (_active == true)
            {
                //sets character into gab mode and gets grabmode position
                Transform grabPoint = _Target.SetGrabbedmode(true, KnockOverOnGrab);

                if (grabPoint)
                {
                    cAnimSyncher.SetActive(_active, this, rUseHand, _Target, grabPoint);
                    cAnimation.Grab();
                }
                else
                    return false;

                // Grab damage is applied once, when the grab is set up, through the target's own
                // TakeDamage.
                if (iGrabDamage > 0 && (!bNoGrabKill || _Target.GetHealth() > iGrabDamage))
                {
                    _Target.TakeDamage(iGrabDamage);
                }
            }
            else
            {
                cAnimation.UnGrab();

                if (cAnimSyncher)
                {
                    cAnimSyncher.BreakLink(true);
                }
            }

            return true;
        }

        public override Transform SetGrabbedmode(bool _value, GRABTYPE GrabType = GRABTYPE.KNOCKOVER)
        {
            // Only knock-over grabs are accepted, only when the grab state changes and with a grab
            // point set.
            if (bGrabbed == _value || GrabType != GRABTYPE.KNOCKOVER || rGrabPoint == null)
                return null;

            // Being grabbed triggers Stun below, which also releases any grab this creature was
            // holding.
            base.SetGrabbedmode(_value, GrabType);

            cAnimation.SetGrabbed(_value);

            if (_value)
            {
                //if we got grabbed we should be stunned
                Stun();
            }

            cMovement.OnGrabbed(_value);

            bGrabbed = _value;


            return rGrabPoint;
        }


        #endregion
        #region interface tools
        /// <summary>
        /// A creature is its own parent character.
        /// </summary>
        public override Character GetParentCharacter()
        {
            return this;
        }

        public override Transform GetTransform()
        {
            return transform;
        }

        public override Transform GetCenterOfMass()
        {
            return rCenterOfMass;
        }

        public override Transform GetHead()
        {
            return rHead;
        }

        /// <summary>
        /// Reported as a float and can be negative, since death only happens at -50.
        /// </summary>
        public override float GetHealth()
        {
            return Health;
        }


        #endregion
        /// <summary>
        /// Leaves both grab roles, marks the creature disabled and not walking, and stuns it.
        /// </summary>
        protected void SetInjured(Vector3 Force, Vector3 Pos)
        {
            SetGrabmode(false);
            SetGrabbedmode(false, GRABTYPE.KNOCKOVER);

            bDisabled = true;
            bWalking = false;
            Stun();
        }

        /// <summary>
        /// Returns at once if already dead. Otherwise it releases grabs, ragdolls, stops all
        /// coroutines and disables movement, animation and perception.
        /// </summary>
        public override void Die()
        {
            if (bDead == true)
                return;

            base.Die();


            foreach (GameObject g in rDeactivateOnDeath)
                g.SetActive(false);

            SetGrabmode(false);
            SetGrabbedmode(false, GRABTYPE.KNOCKOVER);

            AImanager.RemoveCharacter(this);
            bDisabled = true;

            cMovement.Die();

            ref_DamageManager.Ragdollize();
            StopAllCoroutines();
            cAnimSyncher.BreakLink(false);
            cAnimation.enabled = false;
            cAnimation.StopAllCoroutines();

            cMovement.enabled = false;
            cPerception.enabled = false;

            // The corpse's node becomes a hunger node with no character, worth 500 and taking 10
            // seconds to consume, so other creatures can seek it for that need.
            rAINode.needType = NEEDS.HUNGER;
            rAINode.character = null;
            rAINode.SatisfyValue = 500f;
            rAINode.ConsumeTime = 10f;

            bDead = true;
        }

        /// <summary>
        /// Non-character nodes are adopted in two cases: nothing is targeted and they match the
        /// highest need, or they share the current target's need type and are closer. A character
        /// of another faction plays animation 201 and makes the creature run. In aggressive mode it
        /// also becomes the target, and in defensive mode it draws a look. Anything else, including
        /// need nodes, draws a 5-second look.
        /// </summary>
        private void OnDiscoverNode(NodeMemory nodeMem)
        {
            //if not already targeting a character
            if (!nodeMem.node.character)
            {
                if (rCurrenTarget == null && nodeMem.GetNeed() == cNeeds.GetHighestNeed())
                    SetTarget(nodeMem);

                //closer node of same type
                if (rCurrenTarget != null && nodeMem.node.needType == rCurrenTarget.node.needType && ACloserToB(nodeMem.LastKnownPosition, rCurrenTarget.LastKnownPosition)) 
                    SetTarget(nodeMem);
            }

            //if an enemy is seen
            if (nodeMem.node.character != null && nodeMem.node.character.GetFaction() != iFaction)
            {
                //is seeing cloaked enemies anyway since its so close
                cAnimation.StartCustomAnimation(201); //cast detect cloak spell

                if (Mode == AIMode.AGGRESSVE)
                {
                    SetTarget(nodeMem); //attack  enemy
                }
                else if (Mode == AIMode.DEFENSIVE)
                {
                    cAnimation.LookAt(nodeMem.node.transform, 3f); //look at enemy only
                }

                cMovement.SetRun(true);
            } else
            { 
                cAnimation.LookAt(nodeMem.node.transform, 5f); //look at other character
            }
        }

        

        /// <summary>
        /// INTEREST only turns the head, and THREAT is ignored. FORCEDISTRACT always clears the
        /// target, follows the source and goes defensive for 20 seconds. DISTRACT does the same
        /// unless the creature is chasing a character within a reachable distance of a third of the
        /// melee range.
        /// </summary>
        public override void HearSound(Vector3 _source, float _range, SOUNDTYPE _type)
        {
            //ignore sound if chasing own need.
            Log("Hearsound type: "+_type);

            switch (_type)
            {
                case SOUNDTYPE.INTEREST:
                    cAnimation.LookAt(_source, 5f);
                    break;

                case SOUNDTYPE.DISTRACT:
                    if (GetTargetCharacter() == null || cMovement.GetReachableDistance() > fMeleeRange/3)
                    {
                        ClearTarget(); //cancel whatever was doing before
                        cMovement.Goto(_source); //and follow player
                        SwitchModeForSeconds(AIMode.DEFENSIVE, 20.0f);
                    }

                    break;
                case SOUNDTYPE.FORCEDISTRACT:

                    ClearTarget(); //cancel whatever was doing before
                    cMovement.Goto(_source); //and follow player
                    SwitchModeForSeconds(AIMode.DEFENSIVE, 20.0f);
                break;

                case SOUNDTYPE.THREAT:
                break;
            }
        }

        public bool bWaitingForAIModeSwitchBack;
        /// <summary>
        /// Example: from AGGRESSVE, a switch to DEFENSIVE for 20 seconds records AGGRESSVE and
        /// restores it afterwards. A repeat call while already DEFENSIVE returns early and doesn't
        /// extend the time.
        /// </summary>
        public void SwitchModeForSeconds(AIMode _mode, float _seconds)
        {
            if (Mode == _mode)
                return;

            AIMode previousMode = Mode;
            Mode = _mode;

            if (!bWaitingForAIModeSwitchBack)
                StartCoroutine(DelayedSwitchMode(previousMode, _seconds));
        }

        IEnumerator DelayedSwitchMode(AIMode _mode, float _delay)
        {
            yield return new WaitForSeconds(_delay);
            Mode = _mode;
            print("switch mode back to: " + _mode);
        }



        /// <summary>
        /// Null when there is no target, its node is destroyed, or it is a need node without a
        /// character.
        /// </summary>
        public Character GetTargetCharacter()
        {
            if (rCurrenTarget != null && rCurrenTarget.node)
                return rCurrenTarget.node.character;

            return null;
        }

        #region interface

        /// <summary>
        /// Passes the offset to the movement component's agent; ignored after death.
        /// </summary>
        public override void Move(Vector3 Velocity)
        {
            if (bDead == true)
                return;

            cMovement.navAgent.Move(Velocity);
        }

        public override int GetFaction()
        {
            return iFaction;
        }

        public override bool IsAlive()
        {
            return !bDisabled;
        }

        public override Transform GetUseHand()
        {
            return rUseHand;
        }
        #endregion

        /// <summary>
        /// Messages reach Logger only when bLog is set for this creature.
        /// </summary>
        protected void Log(string msg)
        {
            if (bLog)
                Logger.addLog(gameObject, msg);
        }

        /// <summary>
        /// Disabling control isn't implemented for this creature; the call only prints a message.
        /// </summary>
        public override void SetControlDisabled(bool _val)
        {
            print("SetDisabled not Supported");
        }

        public override void DiscoverNode(AINode _node)
        {
            
        }

        public override PickUpable GetEquippedObject()
        {
            return null;
        }

        /// <summary>
        /// Prints the object of the first contact for every collision.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            print("Collision with: " + collision.contacts[0].otherCollider.gameObject);
        }
    }
}
