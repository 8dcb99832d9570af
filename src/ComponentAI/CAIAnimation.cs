/*
 * Drives a navmesh-following character's Animator from its NavMeshAgent, and turns the animation's
 * root motion back into agent velocity and body rotation. OnEnable starts two loops.
 * AnimatorUpdate samples aim, velocity and turn every updateRate seconds and writes smoothed
 * Animator floats. SlowUpdate clears the aim once LookAtTimer has passed. OnAnimatorMove copies
 * the Animator's velocity into the agent and rotates the body. Public methods and animation events
 * set the shared aim fields, jump stage and triggers, and play voice and footstep audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ComponentAI
{

    [RequireComponent(typeof(Animator))]
    public class CAIAnimation : MonoBehaviour
    {
        [Header("Animation")]
        [SerializeField] private float TurnSpeed = 1;
        /// <summary>
        /// Used both as the wait between AnimatorUpdate passes and as a factor in each Lerp there.
        /// With the defaults the aim closes 0.5 × 0.3 = 0.15 of its gap per pass.
        /// </summary>
        [SerializeField] private float updateRate = 0.3f;
        [SerializeField] private float TurnAngleOffset;
        [SerializeField] private float VelSmooth = 1;
        private Vector2 AimAngle = new Vector2(0.5f, 0.5f);
        private Vector2 SmoothAimAngle = new Vector2(0.5f, 0.5f);
        [SerializeField] private float AimSmoothing = 0.5f;
        [SerializeField] private float TurnSensitivity = 1.0f;
        [SerializeField] private float TurnSmoothing = 1.0f;
        [SerializeField] private Vector3 DesiredVel = Vector3.zero;
        [SerializeField] private Vector3 SmoothedVel = Vector3.zero;
        /// <summary>
        /// Expiry in Time.time seconds; -1 means no look is running.
        /// </summary>
        private float LookAtTimer = -1f;

        [SerializeField] public Animator rAnimator;

        [SerializeField]
        private CAIMovement rMovementComp;
        [SerializeField]
        private Transform RootBone;

        [SerializeField]
        private DamageManager DamageManager;

        [SerializeField]
        private GameObject DroppableWeapon;

        [SerializeField]
        private Transform AimTarget;
        [SerializeField]
        private Vector3 AimPosition;

        /// <summary>
        /// Set to 1, 2 and 0 by the prepare, start and land events; any non-zero value blocks
        /// rotation in OnAnimatorMove.
        /// </summary>
        private int JumpStage = 0;

        [SerializeField]
        private float TurnAngle = 0;
        [SerializeField]
        private float SmoothTurnAngle = 0;

        private Vector3 lastForward;

        [SerializeField]
        private float Dot;

        [HideInInspector]
        public bool bRootMotionActive = true;

        [HideInInspector]
        public bool bRootTransformMode = true;

        private Rigidbody rInjuredStateRbody;
        protected float ForwardDistance;

        public bool bJumpReady = false;

        [SerializeField]
        private LegIK[] LegIKs;

        [SerializeField]
        private SmartAudio Footsteps;
        [SerializeField]
        private AudioFader VoiceFader;
        [SerializeField]
        private AudioClip[] AudioClips;
        [SerializeField]
        private AudioClip[] AttackClips;
        public AudioClip PreAttackClip;

        protected void Start()
        {
            lastForward = transform.forward;

        }

        private void OnEnable()
        {
            StartCoroutine(AnimatorUpdate());
            StartCoroutine(SlowUpdate());
        }

        /// <summary>
        /// Fills only unassigned references, from this object and its children. RootBone is tried
        /// twice: first a name search through HitboxCopier, then a direct child called Root.
        /// </summary>
        private void OnValidate()
        {
            if (!rMovementComp)
            {
                rMovementComp = GetComponent<CAIMovement>();
            }
            if (!RootBone)
            {
                RootBone = HitboxCopier.SearchForGO(transform, "Root");
            }
            if (!DamageManager)
            {
                DamageManager = GetComponentInChildren<DeformableSkinnedMesh>();
            }
            if (!VoiceFader)
            {
                VoiceFader = GetComponentInChildren<AudioFader>();
            }
            if (!rAnimator)
            {
                rAnimator = GetComponent<Animator>();
            }
            if (!NavAgent)
            {
                NavAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
            }
            if (!RootBone)
            {
                RootBone = transform.Find("Root");
            }
        }

        IEnumerator SlowUpdate()
        {
            while (true)
            {
                // Checked once a second, so a look can outlast its time by up to a second.
                if (LookAtTimer > 0f && LookAtTimer <= Time.time)
                {
                    AimPosition = Vector3.zero;
                    AimTarget = null;
                    LookAtTimer = -1f;
                }
                yield return new WaitForSeconds(1f);
            }
        }
        [SerializeField]
        private UnityEngine.AI.NavMeshAgent NavAgent;
        IEnumerator AnimatorUpdate()
        {
            while (true)
            {
                if (!bRootTransformMode)
                {
                    yield return new WaitForSeconds(0.2f);
                    continue;
                }

                // Applied before aim and turn are measured, so both use the new forward.
                transform.Rotate(transform.up, rAnimator.angularVelocity.y);

                lastForward = transform.forward;

                if (rAnimator)
                {
                    // A Transform target wins over AimPosition. It is measured from a point two
                    // units ahead of the body, while the point aim is measured from the body
                    // itself.
                    if (AimTarget != null)
                    {
                        AimAngle = -GetAimAngleVec(transform.position + transform.forward * 2f - AimTarget.position, -transform.forward);
                        Debug.DrawLine(transform.position, AimTarget.position, Color.green);
                    }
                    else if (AimPosition != Vector3.zero)
                    {
                        Debug.DrawRay(transform.position, Vector3.up * 6, Color.blue);

                        AimAngle = -GetAimAngleVec(transform.position - AimPosition, -transform.forward);
                    }
                    else
                    {

                        AimAngle.x = 0;
                        AimAngle.y = 0;
                    }

                    SmoothAimAngle = Vector2.Lerp(SmoothAimAngle, AimAngle, AimSmoothing * updateRate);
                    rAnimator.SetFloat("Angle", SmoothAimAngle.y);
                    rAnimator.SetFloat("AngleX", SmoothAimAngle.x);


                    if (!rMovementComp.bIsOnOffMeshJump)
                    {
                        // Local space makes z the forward speed. Length is capped at the remaining
                        // path distance, so a desired length of 3.5 with 1 unit left becomes 1.
                        DesiredVel = Vector3.ClampMagnitude(transform.InverseTransformDirection(NavAgent.desiredVelocity), NavAgent.remainingDistance);
                    }
                    else
                    {
                        DesiredVel = Vector3.zero;
                    }
                    SmoothedVel = Vector3.Lerp(SmoothedVel, DesiredVel, VelSmooth * updateRate);

                    var speed = SmoothedVel.z;
                    // Yaw to the agent's heading in quarter turns: 90° gives 1 and 180° gives 2.
                    TurnAngle = Vector3.SignedAngle(this.transform.forward, NavAgent.desiredVelocity, Vector3.up) / 90f;
                    // When neither turning nor moving, the aim yaw drives the turn. AimAngle.y is
                    // yaw/180, so doubling puts it on this scale: 45° gives 0.25 × 2 = 0.5.
                    if (Mathf.Abs(TurnAngle) < 0.1f && Mathf.Abs(speed) < 0.1f)
                    {
                        TurnAngle = AimAngle.y * 2;
                    }
                    // Closes a fixed fraction of the gap each pass; with factor 0.3, a step from 0
                    // to 1 reads 0.3, 0.51, 0.657.
                    SmoothTurnAngle += (TurnAngle - SmoothTurnAngle) * TurnSmoothing * updateRate;

                    if (!rMovementComp.bIsOnOffMeshJump)
                    {
                        rAnimator.SetFloat("Speed", Mathf.Clamp(speed, -1, NavAgent.speed));
                    }
                    else
                    {
                        // The pass stays here for the whole off-mesh jump. Speed falls by ×0.3 per
                        // physics step (3.5 becomes 1.05, 0.315, 0.0945, 0.028) and is then held
                        // at 0. The parameters below are written only after the jump ends.
                        var currSpeed = NavAgent.speed;
                        while (rMovementComp.bIsOnOffMeshJump)
                        {
                            while (currSpeed > 0.05f && rMovementComp.bIsOnOffMeshJump)
                            {
                                currSpeed *= 0.3f;
                                rAnimator.SetFloat("Speed", currSpeed);
                                yield return new WaitForFixedUpdate();
                            }
                            rAnimator.SetFloat("Speed", 0);
                            yield return new WaitForFixedUpdate();
                        }
                    }
                    rAnimator.SetFloat("DesiredSpeed", DesiredVel.z);
                    rAnimator.SetFloat("Distance", NavAgent.remainingDistance);
                    // Both turn values share the offset and scale; this one uses the eased angle
                    // and the next the raw one.
                    rAnimator.SetFloat("TurnAngleSmooth", (SmoothTurnAngle + TurnAngleOffset) * TurnSensitivity);
                    rAnimator.SetFloat("TurnAngle", (TurnAngle + TurnAngleOffset) * TurnSensitivity);
                    Debug.DrawLine(transform.position, NavAgent.destination, Color.red);
                }
                yield return new WaitForSeconds(updateRate);
            }
        }
        /// <summary>
        /// idx must be a valid index into AudioClips.
        /// </summary>
        public void PlaySound(int idx)
        {
            VoiceFader.PlayClip(AudioClips[idx], true);
        }

        public void PlaySound(AudioClip clip, bool _interrupt = true)
        {
            VoiceFader.PlayClip(clip, true);

        }
        public void PlaySound(AudioClip[] array)
        {
            if (array.Length == 0)
            {
                return;
            }

            // The int overload of Range excludes the upper bound, so every element is equally
            // likely.
            var idx = UnityEngine.Random.Range(0, array.Length);
            VoiceFader.PlayClip(array[idx], true);
        }

        public void PlayAttackSound()
        {
            PlaySound(this.AttackClips);
        }

        /// <summary>
        /// Leaves AimPosition as it is; while the target is set it takes precedence, and both share
        /// one expiry.
        /// </summary>
        public void LookAt(Transform target, float time)
        {
            AimTarget = target;
            LookAtTimer = Time.time + time;
        }
        /// <summary>
        /// Used only while AimTarget is null; a target still set from an earlier call overrides it.
        /// </summary>
        public void LookAt(Vector3 target, float time)
        {
            AimPosition = target;
            LookAtTimer = Time.time + time;
        }


        /// <summary>
        /// Sets the same state as LookAt(Vector3, float).
        /// </summary>
        public void FreezeAndLookAt(Vector3 target, float time)
        {
            AimPosition = target;
            LookAtTimer = Time.time + time;
        }

        public void Cancel()
        {
            rAnimator.SetTrigger("Cancel");
        }





        private void OnAnimatorMove()
        {
            if (!NavAgent || !rAnimator)
            {
                return;
            }
            if (!bRootMotionActive)
            {
                return;
            }


            // Set before the rotation checks, so the agent gets the velocity even when rotation is
            // skipped.
            NavAgent.velocity = rAnimator.velocity;
            // Yaw is applied only when it agrees with TurnAngle. A right turn above 0.1 is dropped
            // unless TurnAngle is at least 0.1, a left turn likewise, and no turn happens during
            // any jump stage.
            if (rAnimator.angularVelocity.y > 0.1f && TurnAngle < 0.1f)
            {

                return;
            }
            if (rAnimator.angularVelocity.y < -0.1f && TurnAngle > -0.1f)
            {
                return;
            }
            if (JumpStage != 0)
            {
                return;
            }
            transform.Rotate(transform.up, rAnimator.angularVelocity.y * TurnSpeed);

        }

        /// <summary>
        /// The enum value becomes AnimationIdx; NONE plays nothing.
        /// </summary>
        public void StartNeedAnimation(NEEDS need)
        {
            if (need != NEEDS.NONE)
            {
                StartCustomAnimation((int)need);
            }
        }

        public void StartCustomAnimation(int idx)
        {
            // The index is set before the trigger so that transitions see the new value.
            rAnimator.SetInteger("AnimationIdx", idx);
            rAnimator.SetTrigger("CustomAnimation");
        }



        /// <summary>
        /// An idx within LegIKs locks that leg's IK and spawns a step at the foot. With Footsteps
        /// assigned, another step spawns at the body, so in-range steps spawn two.
        /// </summary>
        public void OnFootstep(int idx)
        {

            if (idx < LegIKs.Length)
            {
                LegIKs[idx].OnAnimLockEvent(true);

                Footsteps.Spawn(LegIKs[idx].transform.position, null);
            }
            if (Footsteps)
            {
                Footsteps.Spawn(transform.position, null);
            }

        }

        public void OnFootStepUp(int idx)
        {
        }

        protected void OnPrepareJump()
        {
            SetJumpStage(1);
        }

        protected void OnStartJump()
        {

            SetJumpStage(2);
        }


        protected void OnLandJump()
        {
            SetJumpStage(0);
        }



        /// <summary>
        /// Casts 10 units forward from the ragdoll root; a hit stores the distance, and a miss
        /// keeps the old ForwardDistance.
        /// </summary>
        private void ScanForObstructions()
        {
            var ray = new Ray(this.DamageManager.GetRagdollRoot().transform.position, transform.forward);
            RaycastHit hit;

            int layerMask = 40759;

            if (Physics.Raycast(ray, out hit, 10, layerMask))
            {
                Debug.DrawLine(ray.origin, hit.point, Color.black, 1);
                ForwardDistance = Vector3.Distance(ray.origin, hit.point);
            }


        }

        /// <summary>
        /// Signed yaw in degrees about world up, without the /180 scaling of GetAimAngleVec.
        /// </summary>
        private float GetAimAngle(Vector3 A, Vector3 B)
        {

            return Vector3.SignedAngle(A, B, Vector3.up);
        }
        private Vector2 GetAimAngleVec(Vector3 A, Vector3 B)
        {

            // Both angles are divided by 180, so each axis falls in [-1, 1]. x is the pitch around
            // the character's right axis and y is the yaw around up, each measured in its own plane.
            return new Vector2(Vector3.SignedAngle(Vector3.ProjectOnPlane(A, transform.right), Vector3.ProjectOnPlane(B, transform.right), transform.right) / 180, Vector3.SignedAngle(Vector3.ProjectOnPlane(A, Vector3.up), Vector3.ProjectOnPlane(B, Vector3.up), Vector3.up) / 180);
        }

        /*
         * Cant call this directly from an animator, hence used to populate JumpStage variable.
         */
        public void SetJumpStage(int val)
        {
            // OnAnimatorMove reads this field copy.
            JumpStage = val;
            rAnimator.SetInteger("JumpStage", val);
        }

        /// <summary>
        /// Nothing in this class resets it to false.
        /// </summary>
        public void ConfirmJumpReady() => bJumpReady = true;

        /*
         *  Start attacking animation
         */
        public void Melee(Transform target)
        {
            AimTarget = target;
            // A running look is extended by 5 s; with none active (-1 or past) it runs 5 s from now.
            LookAtTimer = Mathf.Max(LookAtTimer, Time.time) + 5f;
            rAnimator.SetTrigger("Melee");
        }

        public void StartJumpAttack()
        {
            rAnimator.SetTrigger("JumpAttack");
        }

        /*
         *  Start grabbing animation
         */
        public void Grab()
        {
            // Extends the current look without changing its target; Grab stays true until UnGrab.
            LookAtTimer = Mathf.Max(LookAtTimer, Time.time) + 5f;
            rAnimator.SetBool("Grab", true);
        }

        public void UnGrab()
        {
            rAnimator.SetBool("Grab", false);
        }

        //Generic trigger to support whatever random things we want the animator to be able to trigger.
        public void TriggerAnimation(string trigger)
        {
            rAnimator.SetTrigger(trigger);
        }


        private void Ragdollize()
        {
            // Removes the injured-state body, if there is one, before the damage manager ragdolls.
            if (rInjuredStateRbody != null)
            {
                Destroy(rInjuredStateRbody);
            }

            DamageManager.Ragdollize();
        }

        public void Stun()
        {
            rAnimator.SetTrigger("Stun");
        }

        internal void SetGrabbed(bool _val)
        {
            // This bool persists until it is set again with false, unlike the Stun and Melee
            // triggers.
            rAnimator.SetBool("Grabbed", _val);

        }
    }

}
