/*
 * Drives a rigidbody-based first-person player. Each frame, Update reads input into v_MoveInput
 * and fires actions such as use, weapon switching, crouch, jump, fire and reload. Each physics
 * step, FixedUpdate applies forces in MoveController and feeds the animator. Grounding is decided
 * twice per step: by the step sphere-cast inside MoveController and by the contact normals in
 * OnCollisionStay. Both feed the shared grounded flag, v_GroundNormal and LastGroundedTime. Guns
 * pass through the inventory via the DelayedSwitchGun coroutine and the QueuedGun slot, and damage
 * leads to FallOver, ProneStandUp or Die, which switch collider, aim limits and camera rotate mode
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

// A first person codtroller that simulates movement rather than directly transforming the camera back and forth.
// Uses RigidBody for physics operations. Can be pushed around, can push around other rigidbodies, can live in maps with rigidbody interactions, etc..
public class FirstPersonCharacter : Character
{
    /// <summary>
    /// Kept at or below MaxHealth by Start and TakeDamage. Once it is zero or lower, GetInput
    /// ignores all input and TakeDamage ignores further hits.
    /// </summary>
    public int Health = 300;
    [SerializeField] public int MaxHealth = 300; // The player's maximum health.
    [SerializeField] private int iFaction; // The player's faction, used in collision detection to determine whether or not a given collision is against an enemy.
    [SerializeField] private bool bWalking; // True when the player is currently walking.
    float fLastJumpTime; // The last time the player jumped.
    /// <summary>
    /// Kept in 0..1 by MoveController. It grows while forward speed is above 4 and resets to 0
    /// otherwise, so at full ramp the ground force is multiplied by (1 + SprintRampIncrease).
    /// </summary>
    float SprintRamp;

    [SerializeField] private bool grounded; // Whether the player is currently on the ground.
    bool bCrouched;
    /// <summary>
    /// True only when the toggle button caused the crouch, so GetInput does not stand the player up
    /// just because the hold button is not pressed.
    /// </summary>
    bool bCrouchToggled;
    /// <summary>
    /// Recomputed every physics step by MoveController and sent to the animator as "Climbing".
    /// </summary>
    bool bClimbing;
    /// <summary>
    /// Set by FallOver and cleared only when the stand-up phase in MoveController finishes.
    /// </summary>
    [SerializeField] bool bProne;

    /// <summary>
    /// Enabled while prone, in place of the capsule collider that FallOver disables.
    /// </summary>
    [SerializeField] GameObject ProneCollider;

    /// <summary>
    /// Stand-up phase begun by ProneStandUp. StandUpCounter counts physics-step seconds toward
    /// StandupTime while the camera parent eases back to level.
    /// </summary>
    bool bStandingUpMode;
    float StandUpCounter;

    /// <summary>
    /// bLadderMode follows ladder contacts through SetLadderMode. bClimbMode is cleared and
    /// re-derived in every OnCollisionStay call.
    /// </summary>
    bool bLadderMode;
    bool bClimbMode;
    bool bSlippery;
    bool bOnTerrain;
    /// <summary>
    /// Scales the vertical part of the relative velocity in OnCollisionEnter and the final damage
    /// of a hard step landing. Impacts at or below FallDamageThreshold add nothing.
    /// </summary>
    [SerializeField] float Falldamage;
    [SerializeField] float FallDamageThreshold;

    [Header("Movement")]
    [SerializeField] float fSpeed = 1f; // The walking speed of the player.
    [SerializeField] float fAirSpeedMultiplier = 1f; // The air movement speed of the player.
    [SerializeField] float fMaxSpeed = 10f; // The maximum speed that the player can move. This includes falling speed and the additive running speed.
    [SerializeField] float fWalkModifier = .5f; // A movement modifier when walking is true (default 0.5 for half movement speed).
    /// <summary>
    /// Speed is multiplied by this before AccelCurve is sampled. With the default linear curve and
    /// a size of 1, a speed of 3 gives 3 units of input acceleration per second.
    /// </summary>
    [SerializeField] float f_AccelCurveSize = 1f;
    [SerializeField] AnimationCurve AccelCurve = AnimationCurve.Linear(0, 0, 10, 10);
    /// <summary>
    /// Sampled at the unscaled rigidbody speed when the climb branch of MoveController runs.
    /// </summary>
    [SerializeField] AnimationCurve ClimbAccelCurve = AnimationCurve.Linear(0, 0, 10, 10);
    /// <summary>
    /// SetGrounded and Jump write these into rbody.drag. fDrag is also the per-second rate at which
    /// v_InputVelocity fades toward zero on the ground.
    /// </summary>
    [SerializeField] float fDrag = 1f;
    [SerializeField] float fAirDrag = .1f;
    Vector3 v_InputVelocity = Vector3.zero; // The additive velocity from input, applied over time and then faded back to zero.

    [SerializeField] public float fJumpForce = 1f; // The vertical force applied to the player when they jump.
    float fJumpCooldown = 0.01f; // Time between jump force applications.
    /// <summary>
    /// SprintRampIncrease is the extra fraction of fSpeed at full ramp. SprintRampSpeed is the
    /// ramp's base growth per second on flat ground.
    /// </summary>
    [SerializeField] float SprintRampIncrease = 0.1f;
    [SerializeField] float SprintRampSpeed = 0.4f;

    /// <summary>
    /// When true, pressing Run calls Dash with the current raw movement axes.
    /// </summary>
    [SerializeField] bool enableDash = true;

    /// <summary>
    /// Upper bound in seconds on the stand-up phase, in case the camera parent never reaches
    /// exactly level.
    /// </summary>
    float StandupTime = 6f;
    [SerializeField] public int iMaxAirJumps = 1; // The maximum number of jumps the player can make without resetting by touching the ground.
    /// <summary>
    /// Refilled to iMaxAirJumps by SetGrounded(true). Only jumps made while not grounded use it up.
    /// </summary>
    int iAirJumps = 1; // The current jumps remaining.

    [Header("Camera")]
    [SerializeField] public Camera ref_camera; // Main camera that is the first person view for the player.

    /// <summary>
    /// CameraParent is the pitch pivot in BODY mode. Start falls back to the camera's own transform
    /// when it is not assigned.
    /// </summary>
    [SerializeField] private CameraShake cameraShake;
    [SerializeField] private Transform CameraParent;

    [Header("Animation")]
    [SerializeField] bool bDirectinalAnimator = false;
    /// <summary>
    /// Chooses which transform ApplyAimInput rotates, and SetCameraRotateMode chooses the aim
    /// limits that go with it.
    /// </summary>
    CAMERA_ROTATE_MODE currentRotatemode = CAMERA_ROTATE_MODE.BODY;


    /// <summary>
    /// Camera local rotation captured in Start. The camera is eased back to it when leaving CAM
    /// mode.
    /// </summary>
    Quaternion CamNeutralRotation;


    Vector3 v_GroundNormal = Vector3.up; // The normal of the surface the player is currently grounded on.
    /// <summary>
    /// OnCollisionStay replaces it only with a contact normal steeper than the stored one, skipping
    /// colliders tagged Unclimbable.
    /// </summary>
    Vector3 v_MaxGroundNormal = Vector3.up; // The steepest climbable contact normal.

    Vector3 v_MoveInput = Vector3.zero; // The Vector3 fed to move to apply movement.

    /// <summary>
    /// Degrees from vertical above which a contact counts as a wall rather than floor. Walls stay
    /// climbable for MaxClimbTime seconds after the last floor contact.
    /// </summary>
    [SerializeField] float MinClimbAngle = 80;
    [SerializeField] float MaxClimbTime = 3;
    [SerializeField] float ClimbSpeed = 3;

    /// <summary>
    /// When enabled, MoveController snaps the body onto ledges up to StepHeight high and uses the
    /// same cast as its ground check.
    /// </summary>
    [SerializeField] private bool bStepCorrect = true;
    [SerializeField] private float StepHeight = 1f;

    [SerializeField] Transform WeaponDistanceMeasureOrigin;
    /// <summary>
    /// Smoothed distance sent to the animator as "Distance", pulling the weapon back when something
    /// is in front of it.
    /// </summary>
    [SerializeField] float WeaponDistance;

    /// <summary>
    /// The target's hit point stored in the target's local space, so the range test in GetUseObject
    /// follows a target that moves.
    /// </summary>
    Vector3 lastUseObjectHitLocal = Vector3.zero;

    [Header("Inventory")]
    [SerializeField] private Inventory inventory;
    [SerializeField] private Gun ref_Gun;
    GameObject[] pr_Guns;

    [Header("Audio")]
    [SerializeField] private MatAudioPicker Footsteps;
    [SerializeField] private AudioPicker FallSounds;
    [SerializeField] private SmartAudio PickupSound;

    /// <summary>
    /// frictionCounter grows by the relative speed of collisions made while falling, and shrinks
    /// each step by frictionDamageDampen per second of its own value.
    /// </summary>
    [SerializeField] private float frictionDamageDampen = 1f;
    [SerializeField] private float frictionDamageThreshold = 10f;

    GameManager gm;
    CanvasManager canvas;

    [Header("References")]
    [SerializeField] private RecoilSpring ref_RecoilSpring;

    /// <summary>
    /// Added as a component at runtime in Start and bound to the camera and this rigidbody.
    /// </summary>
    private PhysicsPull r_PhysicsPull;
    [SerializeField] protected Transform rCenterOfMass;
    [SerializeField] private Transform rHead;
    [SerializeField] protected Transform rGrabPoint;
    /// <summary>
    /// Indexed by the integer value of GRABTYPE when SetGrabbedmode returns where a grabber holds
    /// this player.
    /// </summary>
    [SerializeField] protected Transform[] rGrabPoints;
    public Rigidbody rbody;

    /// <summary>
    /// Chosen by GetUseObject. It stays set until it goes out of range or is blocked, is used, or
    /// input is disabled.
    /// </summary>
    IUsable targetedUseObject;
    /// <summary>
    /// When bShieldEnabled is true, releasing Use with nothing usable targeted toggles this
    /// shield's GameObject.
    /// </summary>
    [SerializeField] private TimeShield ref_timeShield;
    [SerializeField] bool bShieldEnabled = false;

    [SerializeField] private AudioSource ref_DamageSound;
    [SerializeField] private Animator animator;
    /// <summary>
    /// These colliders become triggers while control is disabled. Start fills slot 0 from this
    /// GameObject if it is empty.
    /// </summary>
    [SerializeField] private Collider[] MainCollider = new Collider[1];
    /// <summary>
    /// Time of the last contact that counted as floor or ladder. While airborne and not climbing,
    /// MoveController advances it by each step's duration, so the gap to Time.time, and with it the
    /// remaining climb time, stays frozen in the air.
    /// </summary>
    float LastGroundedTime;
    [SerializeField] public bool bMoveDisabled;

    /// <summary>
    /// Read as bounds rather than a size: x is the lowest yaw and width the highest yaw, y the
    /// lowest pitch and height the highest pitch, all in degrees.
    /// </summary>
    [SerializeField] Rect AimLimits;
    [SerializeField] Rect ProneAimLimits;
    Rect CurrentAimLimits;
    /// <summary>
    /// The CarSeat the player last used. It is skipped as a use target and exited when the player
    /// gets grabbed.
    /// </summary>
    CarSeat controlledObject;

    [SerializeField] LedgeScanner ledgeScanner;
    /// <summary>
    /// True while the LedgeClamber coroutine runs, so no second clamber is started on top of it.
    /// </summary>
    bool LedgeClamberMode;

    private bool ControlEnabled = true;
    /// <summary>
    /// Per-group input switches read in GetInput: 0 use, 1 zoom, 2 weapon select, 3 crouch, 4 prone
    /// stand-up, 5 fire, 6 drop and throw, 7 reload.
    /// </summary>
    [SerializeField] public bool[] ControlDisables;
    private Coroutine InputCoroutine;
    /// <summary>
    /// SetGrabbedmode refuses new grabs until Time.time passes this value.
    /// </summary>
    float GrabImmunityEndTime;

    /// <summary>
    /// Speed along the ground, smoothed for the animator's "Speed" and "AimStability" parameters.
    /// </summary>
    float animLerpedSpeed = 0;


    Vector3 LastGroundedPos;
    /// <summary>
    /// Accumulated collision speed that decays each physics step. Crossing frictionDamageThreshold
    /// only prints a message.
    /// </summary>
    float frictionCounter;

    public bool mbInvisible;

    /// <summary>
    /// Setting the property also deactivates the AI node's GameObject when invisible and
    /// reactivates it otherwise. Writing mbInvisible directly skips that, so Start reapplies it.
    /// </summary>
    public bool bInvisible { get => mbInvisible;
        set { mbInvisible = value;
            if (rAINode)
            {
                rAINode.gameObject.SetActive(!value);
            }    } }

    public bool IsProne()
    {
        return bProne;
    }

    /// <summary>
    /// The gun waiting for a pending DelayedSwitchGun to finish. A newer selection replaces it and
    /// sends the older one to the holster.
    /// </summary>
    Gun QueuedGun;

    /// <summary>
    /// Sets up references in an order the rest of the class relies on: rbody before
    /// PhysicsPull.Init, CamNeutralRotation before any camera rotation, and registration with
    /// GameManager before the canvas is read.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (rCenterOfMass)
        {
            // worldPositionStays is false, so the AI node keeps its local offset and now follows
            // the center of mass.
            rAINode.transform.SetParent(rCenterOfMass,false);
            rAINode.gameObject.tag = "Player";
        }

        if (Health > MaxHealth)
            Health = MaxHealth;

        rbody = GetComponent<Rigidbody>();

        gm = GameManager.getInstance();
        // Registers this object as the GameManager's player before the canvas reference is taken
        // and the health display is filled.
        GameManager.SetPlayer(this);
        canvas = gm.rCanvasManager;
        if (canvas) canvas.UpdateHealth(Health, MaxHealth);

        CurrentAimLimits = AimLimits;

        ref_RecoilSpring.parent = this;

        // Captured before any CAM-mode rotation, so SetCameraRotateMode can restore it later.
        CamNeutralRotation = ref_camera.transform.localRotation;

        // Arrays shorter than 8 are replaced with a fresh array of 9 entries, all false by
        // default, so indices 0 through 7 read in GetInput always exist.
        if (ControlDisables == null || ControlDisables.Length < 8)
        {
            ControlDisables = new bool[9];
            for (int i = 0; i <= 5; i++)
            {
                ControlDisables[i] = false;
            }
        }

        if (inventory == null)
            inventory = GetComponent<Inventory>();

        if (CameraParent == null)
            CameraParent = ref_camera.transform;

        if (cameraShake == null)
            cameraShake = ref_camera.GetComponent<CameraShake>();

        if (animator)
            if (ref_Gun == null)
                animator.SetInteger("WeaponType", 0);

        if (MainCollider[0] == null)
        {
            MainCollider[0] = GetComponent<Collider>();
        }

        // The PhysicsPull component does not exist until here, so Use input depends on Start
        // having run.
        r_PhysicsPull = gameObject.AddComponent<PhysicsPull>();
        r_PhysicsPull.Init(ref_camera.transform, rbody);

        if (rAINode) rAINode.gameObject.SetActive(!mbInvisible);

        // Runs last, after the camera and recoil spring are set up, since the preferences may call
        // SetFOV, SetAA or SetSensitivity on this player.
        gm.ApplyPrefs();

        // Started once and never stopped in this class. Setting enabled to false in Die does not
        // stop a running coroutine.
        StartCoroutine(SlowUpdate());
    }

    // Update is called once per frame
    void Update()
    {
        GetInput();
    }

    void FixedUpdate()
    {
        if (!bMoveDisabled)
            MoveController();

        if (animator)
        {
            // Exponential smoothing at 5 per second. At a 0.02 s step, 10% of the gap closes per
            // step, so at speed 6 from 0 the value becomes 0.6 after one step.
            animLerpedSpeed += ((Vector3.ProjectOnPlane(rbody.velocity, v_GroundNormal).magnitude - animLerpedSpeed) * 5 * Time.fixedDeltaTime);
            animator.SetFloat("Speed", animLerpedSpeed);
            animator.SetBool("Grounded", grounded);
            if (ref_Gun)
            {
                animator.SetFloat("AimStability", animLerpedSpeed * ref_Gun.AnimStability);
            }

            if (bDirectinalAnimator)
            {
                animator.SetFloat("VelX", transform.InverseTransformDirection(rbody.velocity).x);
                animator.SetFloat("VelY", transform.InverseTransformDirection(rbody.velocity).z);
            }

            animator.SetBool("Climbing", bClimbing);
        }


        // Called here and from SlowUpdate. Time.deltaTime inside FixedUpdate returns the fixed
        // step, so the smoothing rate holds in both.
        AdjustWeaponDistance();

        // Each step keeps (1 - frictionDamageDampen * dt) of the counter. With dampen 1 and dt
        // 0.02, 2% is removed per step.
        frictionCounter -= frictionCounter * frictionDamageDampen * Time.fixedDeltaTime;

    }


    /// <summary>
    /// Refreshes the ammo display and weapon distance four times a second, alongside the per-step
    /// weapon distance update in FixedUpdate.
    /// </summary>
    IEnumerator SlowUpdate()
    {
        while (true)
        {

            yield return new WaitForSeconds(0.25f);
            UpdateAmmoDisplay();
            AdjustWeaponDistance();
        }
    }

    /// <summary>
    /// All input is gated on being alive and on ControlEnabled. When gated, v_MoveInput keeps
    /// whatever value it was last given.
    /// </summary>
    void GetInput()
    {
        // Movement Input
        if (Health > 0 && ControlEnabled)
        {
            // Body-local input: x strafes and z moves forward. y is used only on ladders.
            v_MoveInput.x = Input.GetAxisRaw("MoveHorizontal");
            v_MoveInput.y = 0;
            v_MoveInput.z = Input.GetAxisRaw("MoveVertical");

            if (bLadderMode)
            {
                // On a ladder, the vertical axis drives y (up and down), and z is cleared below so
                // forward input does not also push into the ladder.
                v_MoveInput.x = Input.GetAxisRaw("MoveHorizontal");
                v_MoveInput.y = Input.GetAxisRaw("MoveVertical");

                if (ref_camera.transform.forward.y < -20f && rbody.velocity.y > -10)
                {
                    v_MoveInput.y *= -1f;
                }

                // Fix diagonal climbs
                v_MoveInput.z = 0;

            }

            // Only vectors of length 1 or more are normalized, so partial analog input keeps its
            // size while a full diagonal (1,0,1) becomes about (0.71,0,0.71).
            if (v_MoveInput.magnitude >= 1)
                v_MoveInput.Normalize();

            // Camera Input
            ApplyAimInput(new Vector2(Input.GetAxis("Mouse X") * fMouseSensitivity, -Input.GetAxis("Mouse Y") * fMouseSensitivity));

            // Use object selection
            GetUseObject();

            // A Use press starts a physics grab only when nothing is targeted or the target lies
            // within 10 degrees of view. A Use release goes to the target only when
            // r_PhysicsPull.Release() returns false.
            if (!ControlDisables[0])
            {
                if (Input.GetButtonDown("Use"))
                {
                    // Grab only starts when nothing is targeted or the target lies within 10
                    // degrees of the view direction.
                    if (targetedUseObject == null || Vector3.Angle((targetedUseObject.GetTransform().position - ref_camera.transform.position), ref_camera.transform.forward) < 10)
                    {
                        r_PhysicsPull.Grab();
                    }
                }

                if (Input.GetButtonUp("Use") && !r_PhysicsPull.Release())
                {
                    // The held gun is excluded so it cannot be used as a target. A target whose
                    // IsUsable is false falls through to clearing the seat and toggling the
                    // shield.
                    if (targetedUseObject != null && targetedUseObject != ref_Gun && targetedUseObject.IsUsable())
                    {
                        // The seat taken is not targeted until a release of Use that uses nothing, so
                        // a press that gets out of it does not seat the player again.
                        controlledObject = targetedUseObject as CarSeat;
                        targetedUseObject.Use(this);
                        targetedUseObject = null;
                    }
                    else
                    {
                        controlledObject = null;
                        if (bShieldEnabled && ref_timeShield != null)
                        {
                            ref_timeShield.gameObject.SetActive(!ref_timeShield.isActiveAndEnabled);
                        }
                    }
                }
            }



            // Movement Control

            if (enableDash)
            {
                if (Input.GetButtonDown("Run"))
                {
                    // The direction is the unnormalized sum of the raw axes in body space, so a
                    // diagonal press gives a longer vector and, with no hit, a dash of about 21
                    // units instead of 15.
                    Dash(transform.forward * Input.GetAxisRaw("MoveVertical") + transform.right * Input.GetAxisRaw("MoveHorizontal"), 15);
                }
            }

            // Weapon controls
            if (!ControlDisables[1])
            {
                if (Input.GetButtonDown("Zoom"))
                {
                    // Secondary fire goes first. Only when FireSecondary returns false does Zoom
                    // toggle aiming on the recoil spring. Without a gun, nothing happens.
                    if (ref_Gun)
                        if (ref_Gun.FireSecondary()) { }
                        else
                            ref_RecoilSpring.ToggleAiming();
                }
            }

            if (!ControlDisables[2])
            {
                if (!bMoveDisabled)
                {
                    // The wheel delta is scaled by 10 and truncated to int, so a delta of 0.1
                    // scrolls one step and any magnitude below 0.1 scrolls none.
                    if (Input.GetAxisRaw("Mouse ScrollWheel") != 0)
                        ScrollGun((int)(Input.GetAxisRaw("Mouse ScrollWheel") * 10));

                    if (Input.GetKeyDown(KeyCode.Q))
                        SelectGun("Grapple Gun");

                    if (Input.anyKeyDown)
                    {
                        // Key 1 selects slot 0, key 2 slot 1, and so on. Key 0 maps to -1, which
                        // SelectGun(int) rejects.
                        for (int i = 0; i < 10; i++)
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha0 + i))
                                SelectGun(i - 1);
                        }
                    }
                }
            }




            if (!ControlDisables[3])
            {
                if (Input.GetButtonDown("Crouch (toggle)"))
                {
                    // The toggle flips the current crouch state. bCrouchToggled records it so the
                    // auto-stand check below leaves a toggled crouch alone.
                    SetCrouched(!bCrouched);
                    bCrouchToggled = bCrouched;
                }

                if (Input.GetButtonDown("Crouch (hold)"))
                {
                    SetCrouched(true);
                }
                if (Input.GetButtonUp("Crouch (hold)"))
                {
                    SetCrouched(false);
                }

                // Runs every frame: without a toggled crouch or the hold button, the player stands
                // up as soon as the ceiling ray is clear.
                if (!bCrouchToggled && !Input.GetButton("Crouch (hold)") && !CheckCrouchBlocked())
                {
                    SetCrouched(false);
                }
            }

            // Jump is not covered by ControlDisables. A ledge within reach is preferred over a
            // jump, and no jump happens during the stand-up phase.
            if (!bProne && Input.GetButtonDown("Jump") && !bMoveDisabled)
            {
                if (!LedgeClamberMode && ledgeScanner && ledgeScanner.FindLedge(transform.position.y, 1.1f, CheckFeetGrounded()))
                {
                    StartCoroutine(LedgeClamber(ledgeScanner.highestHit.point));
                }
                else if (!bStandingUpMode)
                    Jump();
            }
            if (!ControlDisables[4])
            {
                // While prone, the Jump button stands the player up instead of jumping, unless the
                // player is grabbed.
                if (bProne && !bGrabbed && Input.GetButtonDown("Jump"))
                {
                    ProneStandUp();
                }
            }

            if (!ControlDisables[5])
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    if (ref_Gun)
                    {
                        // Pressing Fire during a reload with rounds still in the magazine cancels
                        // the reload instead of firing.
                        if (ref_RecoilSpring.bReloading && ref_Gun.bulletsInMagazine > 0)
                        {
                            CancelReload();
                        }
                        else
                        {
                            // With an empty magazine and the gun's EmptyFiredOnce set, a reload is
                            // requested, and FireButtonDown is still passed to the gun.
                            if (ref_Gun.EmptyFiredOnce && ref_Gun.bulletsInMagazine <= 0)
                                StartReload();
                            ref_Gun.FireButtonDown();
                        }
                    }

                    GameManager.getInstance().UpdateAmmoCount(this);
                }
                if (Input.GetButtonUp("Fire1"))
                {
                    if (ref_Gun)
                        ref_Gun.FireButtonUp();

                    GameManager.getInstance().UpdateAmmoCount(this);
                }
            }

            if (!ControlDisables[6])
            {
                if (Input.GetButtonDown("Drop"))
                {
                    DropGun(ref_Gun);
                }
            }

            // Throw shares switch index 6 with Drop, so disabling one disables both.
            if (!ControlDisables[6])
            {
                if (Input.GetButtonDown("Throw"))
                {
                    StartThrow();
                }
            }

            if (!ControlDisables[7])
            {
                if (Input.GetButtonDown("Reload"))
                {
                    StartReload();
                }
            }
        }

    }

    /// <summary>
    /// Turns v_MoveInput into forces: ledge checks, climbing, ground force with drag and sprint,
    /// air control, the stand-up phase, and finally the step and ground sphere-cast, which also
    /// sets grounded for the next step.
    /// </summary>
    void MoveController()
    {
        // Rotated into the body frame and scaled by AccelCurve at the current speed. With the
        // linear curve at speed 3, full forward input and dt 0.02, 0.06 is added to
        // v_InputVelocity.
        Vector3 newVel = transform.localRotation * v_MoveInput * AccelCurve.Evaluate(rbody.velocity.magnitude * f_AccelCurveSize) * Time.fixedDeltaTime;

        // Holding forward into a ledge starts a clamber, the same as pressing Jump.
        if (v_MoveInput.z > 0 && !LedgeClamberMode && ledgeScanner && ledgeScanner.FindLedge(transform.position.y, 1.1f, CheckFeetGrounded()))
            StartCoroutine(LedgeClamber(ledgeScanner.highestHit.point));

        if (grounded)
        {
            v_InputVelocity += newVel;

        }
        // Climbing applies on floor contact steeper than MinClimbAngle within MaxClimbTime of the
        // last real floor contact, or on any ladder contact. Stored input velocity is halved each
        // step, and forward input is turned into upward acceleration along the body's up axis.
        if ((grounded && Vector3.Angle(v_GroundNormal, Vector3.up) > MinClimbAngle && Time.time <= LastGroundedTime + MaxClimbTime) || bClimbMode)
        {
            v_InputVelocity /= 2f;
            v_InputVelocity += transform.localRotation * new Vector3(0, v_MoveInput.z) * ClimbAccelCurve.Evaluate(rbody.velocity.magnitude) * ClimbSpeed * Time.fixedDeltaTime;

            bClimbing = true;
        }
        else
        {
            bClimbing = false;
        }

        bool StepHandled = false;

        if (grounded)
        {
            // Lerping by dt * fDrag removes that fraction each step: 2% at fDrag 1 and dt 0.02.
            v_InputVelocity = Vector3.Lerp(v_InputVelocity, Vector3.zero, Time.fixedDeltaTime * fDrag); // apply friction

            float MoveModifier = 1f;

            // MoveModifier is applied twice below, once to the speed clamp and once to the force.
            // At fWalkModifier 0.5, the clamp limit halves and the clamped vector is also halved.
            if (bWalking || bCrouched || ref_RecoilSpring.bAiming)
            {
                MoveModifier *= fWalkModifier;
            }

            if (bProne)
            {
                MoveModifier *= 1f;
            }


            // The y of the normalized velocity along the ground: positive uphill, negative
            // downhill.
            float SlopeVel = Vector3.ProjectOnPlane(rbody.velocity, v_GroundNormal).normalized.y;
            if (transform.InverseTransformDirection(rbody.velocity).z > 4)
            {
                if (SlopeVel > 0)
                {
                    SlopeVel *= 2;
                }
                // Uphill SlopeVel is doubled, so the ramp shrinks once it exceeds 0.25 and grows
                // faster downhill. On flat ground at SprintRampSpeed 0.4 and dt 0.02, it gains
                // 0.004 per step and is full after 250 steps.
                SprintRamp += (SprintRampSpeed * Time.fixedDeltaTime) * (.5f - SlopeVel); // Ramp up sprint
            }
            else
            {
                SprintRamp = 0;
            }

            SprintRamp = Mathf.Clamp01(SprintRamp);

            Debug.DrawRay(transform.position, SprintRamp * transform.forward * 15f, Color.yellow);


            // run slowdown because who doesnt hate to slide in sludge
            if (bSlippery)
            {
                // Each step halves the stored input velocity and adds a downhill acceleration of
                // 120 * dt along the ground plane, making slippery slopes drag the player down.
                v_InputVelocity *= 0.5f;
                rbody.AddForce(Vector3.ProjectOnPlane(Vector3.down, v_GroundNormal).normalized * 120f * Time.fixedDeltaTime, ForceMode.Acceleration);
            }


            // On a moving parent, input vectors are taken into the parent's space so movement
            // stays relative to the platform; the stored vectors stay as they are.
            Vector3 MoveInput = v_MoveInput, InputVelocity = v_InputVelocity;
            if (transform.parent)
            {
                MoveInput = transform.parent.TransformDirection(v_MoveInput);
                InputVelocity = transform.parent.TransformDirection(v_InputVelocity);
            }

            // Force = clamp(body-rotated input + input velocity, fMaxSpeed * mod) * fSpeed * (1 +
            // ramp * SprintRampIncrease) * mod, bent along the ground by RedirectMoveVector. For
            // example, a length of 1.5 with fSpeed 1 and full ramp at increase 0.1 gives 1.65,
            // scaled by dt.
            rbody.AddForce(RedirectMoveVector(Vector3.ClampMagnitude(transform.localRotation * MoveInput + InputVelocity, fMaxSpeed * MoveModifier) * (fSpeed + (fSpeed * SprintRamp * SprintRampIncrease)) * ((MoveModifier))) * Time.fixedDeltaTime);
        }

        if (!grounded)
        {
            if (!bClimbing)
                LastGroundedTime += Time.fixedDeltaTime;

            // Air control ignores v_InputVelocity and uses the normalized direction of the input,
            // so zero input adds nothing.
            Vector3 MoveVector = transform.TransformDirection(v_MoveInput).normalized * fAirSpeedMultiplier;

            Vector3 verticalVel = rbody.velocity;
            verticalVel.y = 0;

            // Caps horizontal speed: the added vector is cut so that horizontal speed plus input
            // never exceeds fMaxSpeed. At 9.5 forward with 1 of input and a cap of 10, only 0.5 is
            // added.
            MoveVector = Vector3.ClampMagnitude(verticalVel + MoveVector, fMaxSpeed) - verticalVel;

            // Dividing by dt with the default force mode changes velocity by MoveVector / mass in
            // one step, so a mass of 1 gets the full change.
            rbody.AddForce(MoveVector / Time.fixedDeltaTime);
        }

        if (bStandingUpMode)
        {
            StandUpCounter += Time.fixedDeltaTime;
            // Eases the camera parent back to level at 5 per second, while the body's forward is
            // flattened so it stands upright with its yaw kept.
            CameraParent.localRotation = Quaternion.Lerp(CameraParent.localRotation, Quaternion.identity, 5 * Time.fixedDeltaTime);

            Vector3 ForwardVector = transform.forward;
            ForwardVector.y = 0;
            transform.LookAt(transform.position + ForwardVector, Vector3.up);

            // Stand-up ends after StandupTime seconds or when the camera parent is exactly level,
            // restoring BODY rotation and clearing prone.
            if (StandUpCounter >= StandupTime || CameraParent.localRotation == Quaternion.identity)
            {
                CameraParent.rotation.Set(0, 0, 0, 0);
                bStandingUpMode = false;
                currentRotatemode = CAMERA_ROTATE_MODE.BODY;
                bProne = false;
            }
        }

        // Step Check
        if (bStepCorrect && !bCrouched && !bProne && !bStandingUpMode && rbody.velocity.y < 4 && !Input.GetButton("Jump"))
        {
            // Skipped while crouched, prone, standing up, rising faster than 4 or holding Jump. A
            // 0.3-radius sphere is cast down from StepHeight + 0.3 above the pivot over the same
            // length, on environment layers only, and counts only surfaces within 40 degrees of
            // flat.
            float FinalStepHeight = StepHeight + 0.3f;
            RaycastHit SphereCastHit;
            if (Physics.SphereCast(new Ray(transform.position + Vector3.up * FinalStepHeight, Vector3.down), 0.3f, out SphereCastHit, FinalStepHeight, gm.EnvironmentOnlyLayerMask) && Vector3.Angle(Vector3.up, SphereCastHit.normal) < 40)
            {
                float FallDamage = 0;
                // The velocity scaled by 7.5 and projected into the surface. On a rigidbody, the
                // result is multiplied by that body's speed, so landing on a resting rigidbody
                // gives zero.
                float impactvel = Vector3.Project(rbody.velocity * 7.5f, -SphereCastHit.normal).magnitude;
                Rigidbody hitbody = SphereCastHit.collider.attachedRigidbody;
                if (hitbody)
                    impactvel *= hitbody.velocity.magnitude;
                if (impactvel > FallDamageThreshold)
                    FallDamage += impactvel;
                if (FallDamage > 1)
                {
                    // Damage grows with impact to the power 1.5. An impact of 20 gives 20^1.5 ≈
                    // 89.4, times 0.1, times Falldamage.
                    TakeDamage((int)(Mathf.Pow(FallDamage, 1.5f) * 0.1f * Falldamage));
                    FallOver();
                    rbody.velocity = Vector3.zero;
                }

                v_GroundNormal = SphereCastHit.normal;

                float TargetHeight = SphereCastHit.point.y;

                float Leeway = TargetHeight - transform.position.y;
                if (Leeway > 0) // if need to go up
                    Leeway = Mathf.Pow(Leeway, 0.1f);

                // Gravity stays off while the cast holds the body on the surface. The last lines
                // turn it back on in any step the cast does not handle.
                rbody.useGravity = false;
                // Moves 20 * dt of the height gap per step: at dt 0.02, 40%, so a ledge 0.25 above
                // lifts the body by 0.1.
                transform.position += Vector3.up * (TargetHeight - transform.position.y) * 20 * Time.fixedDeltaTime;

                // Called on every step the cast finds ground, which also keeps air jumps refilled
                // and drag at fDrag.
                SetGrounded(true);

                StepHandled = true;
                if (SphereCastHit.collider.CompareTag("Slippery"))
                {
                    bSlippery = true;
                }
                else
                {
                    bSlippery = false;
                }

                if (SphereCastHit.collider.CompareTag("Terrain"))
                    bOnTerrain = true;
                else
                    bOnTerrain = false;
            }
            else
            {
                // No ground within reach makes the player airborne at once, clearing
                // v_InputVelocity and v_GroundNormal. Contacts in OnCollisionStay can set grounded
                // again later in the same step.
                SetGrounded(false);
            }
        }

        if (!StepHandled)
            rbody.useGravity = true;
    }

    /// <summary>
    /// The force is (offset to target - velocity) * Speed / dt. For mass 1 and Speed 1, one step
    /// sets the velocity equal to the offset vector.
    /// </summary>
    void LerpToTarget(Vector3 Target, float Speed)
    {
        Vector3 Direction = Target - transform.position;
        rbody.AddForce(((Direction - rbody.velocity) * Speed) / Time.fixedDeltaTime);
    }

    /// <summary>
    /// Footstep sound for the current surface: mud when slippery, the terrain material at the
    /// player's position on terrain, otherwise default. It plays only when grounded and moving
    /// faster than 0.1.
    /// </summary>
    void Footstep()
    {
        MatAudioPicker.MATERIAL material = MatAudioPicker.MATERIAL.DEFAULT;

        if (bSlippery)
            material = MatAudioPicker.MATERIAL.MUD;
        else if (bOnTerrain)
            material = gm.GetTerrainMaterial(transform.position);

        if (grounded)
        {
            if (Footsteps)
            {
                if (rbody.velocity.magnitude > 0.1f)
                    Footsteps.Play(material);
            }
        }
    }
    /// <summary>
    /// Allowed when grounded or with air jumps left, and only after the cooldown.
    /// </summary>
    void Jump()
    {
        if (grounded || iAirJumps > 0)
        {
            // A jump needs fJumpCooldown seconds since the last one; on slippery ground one
            // second more.
            if (fLastJumpTime + fJumpCooldown <= Time.time)
            {
                if (bSlippery && Time.time < fLastJumpTime + fJumpCooldown + 1f)
                    return;
                fLastJumpTime = Time.time;
                Vector3 JumpAngle = Vector3.up;
                // Jump towards grounded angle for more interactive airborn movement
                if (!grounded)
                {
                    // The up vector is weighted 20 to 1 against the contact normal, so a wall
                    // contact with normal (1,0,0) tilts an air jump about 3 degrees away from the
                    // wall. With a zeroed normal, the jump goes straight up.
                    JumpAngle = (v_GroundNormal + Vector3.up * 20).normalized;
                }
                v_InputVelocity *= 0;

                float JumpForceScale = 1;
                if (bSlippery)
                {
                    // On slippery ground the scale is 0, so no force is applied. The jump still
                    // resets the timer, switches to air drag and ungrounds the player.
                    JumpForceScale = 0;
                    JumpAngle = v_GroundNormal.normalized;
                }
                rbody.AddForce(JumpAngle * fJumpForce * JumpForceScale);
                // Only jumps in the air use up an air jump; landing refills them (SetGrounded).
                if (!grounded)
                    iAirJumps--;
                rbody.drag = fAirDrag;
                SetGrounded(false);
            }
        }
    }

    /// <summary>
    /// Ray from one unit above the pivot straight down for 1 + tolerance on all layers, so it finds
    /// anything up to tolerance below the feet.
    /// </summary>
    bool CheckFeetGrounded(float tolearance = 0.5f)
    {
        RaycastHit rayhit;
        if (Physics.Raycast(new Ray(transform.position + Vector3.up, -Vector3.up), out rayhit, 1f + tolearance))
        {
            return true;
        }
        return false;
    }


    void ApplyAimInput(Vector2 v_AimInput)
    {
        // Predicted yaw and pitch of the camera after this input, measured around the body's up
        // and right axes, for the limit test below.
        float YawAngle = Vector3.SignedAngle(transform.forward, Quaternion.Euler(v_AimInput.x, 0, 0) * ref_camera.transform.forward, transform.up);
        float PitchAngle = Vector3.SignedAngle(transform.forward, Quaternion.Euler(0, v_AimInput.y, 0) * ref_camera.transform.forward, transform.right);

        // An axis is zeroed only when it is already at or past a bound and the input pushes
        // further out, so input back toward the range always passes.
        if ((YawAngle < CurrentAimLimits.x && v_AimInput.x < 0) || (YawAngle >= CurrentAimLimits.width && v_AimInput.x > 0))
        {
            v_AimInput.x = 0;
        }
        if ((PitchAngle < CurrentAimLimits.y && v_AimInput.y < 0) || (PitchAngle >= CurrentAimLimits.height && v_AimInput.y > 0))
        {
            v_AimInput.y = 0;
        }

        // BODY turns the body for yaw and tilts the camera parent. ARMS, used when prone, turns
        // only the camera parent. CAM turns only the camera. NECK and LOCKED ignore aim input.
        switch (currentRotatemode)
        {
            case CAMERA_ROTATE_MODE.BODY:
                transform.Rotate(Vector3.up, v_AimInput.x);
                CameraParent.GetComponent<Transform>().Rotate(Vector3.right, v_AimInput.y);
                break;
            case CAMERA_ROTATE_MODE.ARMS:
                CameraParent.Rotate(Vector3.up, v_AimInput.x);
                CameraParent.GetComponent<Transform>().Rotate(Vector3.right, v_AimInput.y);
                break;
            case CAMERA_ROTATE_MODE.NECK:
                break;
            case CAMERA_ROTATE_MODE.CAM:
                ref_camera.transform.Rotate(Vector3.up, v_AimInput.x);
                ref_camera.transform.Rotate(Vector3.right, v_AimInput.y);
                break;
            case CAMERA_ROTATE_MODE.LOCKED:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ray from one unit above the pivot, 0.1 ahead in the move direction, down StepHeight + 0.1.
    /// On a hit, the vector is projected onto the ground plane and rescaled to its old length, so
    /// the force follows ramps instead of pushing into them.
    /// </summary>
    Vector3 RedirectMoveVector(Vector3 _Vector)
    {
        RaycastHit RayHit;
        if (Physics.Raycast(transform.position + Vector3.up + _Vector.normalized * 0.1f, Vector3.down, out RayHit, StepHeight + 0.1f))
        {
            return (Vector3.ProjectOnPlane(_Vector.normalized, RayHit.normal)) * _Vector.magnitude;
        }
        return _Vector;
    }

    /// <summary>
    /// Sphere of radius 0.1 cast from 0.1 behind the measure origin, over 0.5 plus the gun length.
    /// On a hit, the distance moves toward (hit distance - gun length) at rate 10; otherwise it
    /// moves toward the gun length at rate 5.
    /// </summary>
    void AdjustWeaponDistance()
    {
        float GunLength = 0;
        float SphereCastRadius = 0.1f;
        if (ref_Gun)
            GunLength = ref_Gun.length;
        RaycastHit SightHit;
        if (Physics.SphereCast(new Ray(WeaponDistanceMeasureOrigin.position - WeaponDistanceMeasureOrigin.forward * SphereCastRadius, WeaponDistanceMeasureOrigin.forward), SphereCastRadius, out SightHit, 0.5f + GunLength, gm.ProjectileLayerMask))
        {
            WeaponDistance += (SightHit.distance - GunLength - WeaponDistance) * 10f * Time.deltaTime;
        }
        else
        {
            WeaponDistance += ((GunLength - WeaponDistance) * 5f) * Time.deltaTime;
        }

        animator.SetFloat("Distance", WeaponDistance);
    }

    public void SetCrouched(bool _val)
    {
        // Standing up is refused while CheckCrouchBlocked finds a ceiling. Crouching down is
        // always allowed.
        if (!_val && CheckCrouchBlocked())
        {
            return;
        }

        bCrouched = _val;
        // Only the capsule height changes. Its center sits one unit above the pivot in both
        // states, so the crouched capsule shrinks toward that middle rather than toward the feet.
        CapsuleCollider collider = GetComponent<CapsuleCollider>();
        if (bCrouched)
        {
            collider.height = 0.5f;
            collider.center = Vector3.up * 1;
        }
        else
        {
            collider.height = 1.6f;
            collider.center = Vector3.up;
        }
    }

    public bool CheckCrouchBlocked()
    {
        RaycastHit HitInfo;
        // Environment-only ray from one unit above the pivot, 1.5 upward: anything within 2.5
        // units above the pivot blocks standing.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.up), out HitInfo, 1.5f, gm.EnvironmentOnlyLayerMask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Passes the request to the base class and always reports false.
    /// </summary>
    public override bool SetGrabmode(bool _active, Character _Target = null)
    {
        base.SetGrabmode(_active, _Target);
        return false;
    }
    /// <summary>
    /// Returns the grab point matching the grab type, or null when the state is already as
    /// requested or a grab is refused.
    /// </summary>
    public override Transform SetGrabbedmode(bool _active, GRABTYPE _grabType)
    {
        if (_active == bGrabbed)
        {
            return null;
        }

        // Grab requests fail during grab immunity, while standing up, while airborne, or while
        // holding a Shield; a release is always taken (a carried player is airborne).
        if (_active && (GrabImmunityEndTime > Time.time || bStandingUpMode || !grounded || ref_Gun is Shield))
        {
            return null;
        }

        if (controlledObject)
        {
            controlledObject.Exit();
        }

        bGrabbed = _active;

        animator.SetBool("Grabbed", _active);

        if (_active)
        {
            if (controlledObject)
            {
                controlledObject.Exit();
            }
            // Being picked up knocks the player over. Other grab types leave posture unchanged.
            if (_grabType == GRABTYPE.PICKUP)
            {
                FallOver();
            }
        }
        else
        {
            // On release, a tilted body is set upright by CorrectRotation, and new grabs are
            // refused for 3 seconds.
            if (transform.up != Vector3.up)
            {
                StartCoroutine(CorrectRotation());
            }
            SetGrabImmunity(3);
        }

        base.SetGrabbedmode(_active, _grabType);
        return rGrabPoints[(int)_grabType];
    }
    IEnumerator CorrectRotation()
    {
        float startTime = Time.time;
        while (startTime > Time.time + 1.2f)
        {
            CameraParent.localRotation = Quaternion.Lerp(CameraParent.localRotation, Quaternion.identity, 5 * Time.fixedDeltaTime);
            yield return new WaitForEndOfFrame();
        }

        // Flattens forward and re-aims with LookAt, so the body stands upright with its yaw kept.
        Vector3 ForwardVector = transform.forward;
        ForwardVector.y = 0;
        transform.LookAt(transform.position + ForwardVector, Vector3.up);
    }

    /// <summary>
    /// Keeps the current target while it stays within 2 units and unblocked, then sphere-casts for
    /// a better one. A radius-1 sphere runs 2 units from half a unit behind the camera. Among
    /// unblocked usable hits within 30 degrees of view, the most head-on is chosen.
    /// </summary>
    public override void GetUseObject()
    {
        if (bMoveDisabled)
        {
            return;
        }
        float UseRange = 2;
        // check if distance and view are still good
        if (targetedUseObject != null && targetedUseObject.IsUsable())
        {
            // use world position to account for movement of the target
            Vector3 targetWorldHit = targetedUseObject.GetTransform().TransformPoint(lastUseObjectHitLocal);

            if (targetedUseObject.GetTransform() != null)
            {
                // The line-of-sight test uses the center of the target collider's bounds rather
                // than the stored hit point.
                if (Vector3.Distance(targetWorldHit, transform.position) > UseRange || CheckBlocked(targetedUseObject.GetTransform().GetComponent<Collider>().bounds.center))
                {
                    targetedUseObject = null;
                }
            }
        }

        // find a use target
        Ray targetRay = new Ray(ref_camera.transform.position - transform.forward * 0.5f, ref_camera.transform.forward);
        RaycastHit[] hits = Physics.SphereCastAll(targetRay, 1, UseRange, GameManager.getInstance().UsableLayerMask);

        // Starting at 90 while hits beyond 30 degrees are skipped means the first unblocked hit
        // always becomes the target. If nothing new is hit, the previous target stays.
        float closestAngle = 90f;
        float angle = 0f;
        bool showHint = false;
        foreach (RaycastHit hitInfo in hits)
        {
            IUsable hitUsable = hitInfo.collider.transform.GetComponent<IUsable>();
            if (hitUsable != null && hitUsable != controlledObject && (hitUsable != ref_Gun))
            {
                // Angle between the view direction and the hit
                angle = Vector3.Angle(targetRay.direction, hitInfo.point - targetRay.origin);

                if (angle > 30f)
                {
                    continue;
                }

                // A non-usable hit within 30 degrees ends the search for this frame before the
                // hint crosshair is updated.
                if (!hitUsable.IsUsable())
                {
                    return;
                }
                // raycast and choose the most head-on usable
                if (!CheckBlocked(hitInfo.point))
                {
                    showHint = true;
                    if (angle < closestAngle)
                    {
                        closestAngle = angle;
                        targetedUseObject = hitUsable;
                        // The hit point is pulled 0.1 back toward the camera before being stored
                        // in the target's local space.
                        lastUseObjectHitLocal = targetedUseObject.GetTransform().InverseTransformPoint(hitInfo.point - targetRay.direction * 0.1f);
                    }
                }
            }
        }

        GameManager.ShowHintCrosshair(showHint);
    }

    /// <summary>
    /// Casts from the point toward the camera over the full distance on the melee mask. Any first
    /// hit not tagged Player counts as blocking.
    /// </summary>
    private bool CheckBlocked(Vector3 point)
    {
        RaycastHit raycastHit;

        if (Physics.Raycast(point, ref_camera.transform.position - point, out raycastHit, Vector3.Distance(ref_camera.transform.position, point), GameManager.getInstance().MeleeLayerMask))
        {
            if (raycastHit.collider.transform.tag != "Player")
            {
                Debug.DrawRay(point, Vector3.up, Color.red, 1f);
                return true;
            }

        }

        return false;
    }


    public override Transform GetUseHand()
    {
        return inventory.rGunPosition;
    }

    /// <summary>
    /// Impact damage is averaged over contacts. Every contact uses the same relative velocity, so
    /// the average equals one contact's value when it passes the threshold. For example, (0,-12,0)
    /// with Falldamage 2 gives 24, above a threshold of 10 that is 24 damage.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        float FallDamage = 0;

        if(rbody.velocity.y < 0)
        frictionCounter += collision.relativeVelocity.magnitude;
        if(frictionCounter > frictionDamageThreshold)
        {
            print("FrictionDamage  ");
        }

        foreach (ContactPoint hit in collision.contacts)
        {
            #region calculate impact damage
            Vector3 VelocityDir = collision.relativeVelocity;
            VelocityDir.y *= Falldamage;
            float impactvel = VelocityDir.magnitude;
            Rigidbody hitbody = hit.otherCollider.attachedRigidbody;
            if (hitbody)
                impactvel *= ((hitbody.mass * hitbody.velocity.magnitude) / 500f);

            if (impactvel > FallDamageThreshold)
                FallDamage += impactvel;

            #endregion
        }
        FallDamage /= collision.contactCount;

        if (FallDamage > 1)
        {

            TakeDamage((int)FallDamage);
        }
    }

    /// <summary>
    /// Central switch for ground versus air state: it sets drag, refills air jumps on landing, and
    /// on leaving ground clears the stored input velocity and ground normal and records
    /// LastGroundedPos.
    /// </summary>
    void SetGrounded(bool val)
    {
        if (val)
        {
            grounded = true;
            rbody.drag = fDrag;
            // Landing refills the air jumps to iMaxAirJumps.
            iAirJumps = iMaxAirJumps;
        }
        else
        {
            grounded = false;
            v_InputVelocity = Vector3.zero;
            rbody.drag = fAirDrag;
            v_GroundNormal = Vector3.zero;
            LastGroundedPos = transform.position;
        }
    }


    /// <summary>
    /// Every contact step rebuilds the ground normal as the sum of the contact normals, skipping
    /// layer 16. Velocity pointing into that combined surface is then removed.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        bClimbMode = false;
        v_GroundNormal = Vector3.zero;
        foreach (ContactPoint hit in collision.contacts)
        {
            if (hit.otherCollider.gameObject.layer != 16)
            {
                v_GroundNormal += hit.normal;
                if (Vector3.Angle(hit.normal, Vector3.up) > Vector3.Angle(v_MaxGroundNormal, Vector3.up))
                {
                    if (!hit.otherCollider.CompareTag("Unclimbable"))
                        v_MaxGroundNormal = hit.normal;
                }

                // Any ladder contact counts as fresh ground, turns on climb mode and enables
                // ladder input in GetInput.
                if (hit.otherCollider.CompareTag("Ladder"))
                {
                    LastGroundedTime = Time.time;
                    bClimbMode = true;
                    SetLadderMode(true);
                }
            }
        }
        rbody.velocity = Vector3.ProjectOnPlane(rbody.velocity, v_GroundNormal);

        if (Vector3.Angle(v_GroundNormal, Vector3.up) < MinClimbAngle)
        {
            LastGroundedTime = Time.time;
        }

        // Floor angles, or a steep wall within the climb window, set grounded directly. Unlike
        // SetGrounded(true), this does not refill air jumps.
        if (Vector3.Angle(v_GroundNormal, Vector3.up) < MinClimbAngle || Time.time <= LastGroundedTime + MaxClimbTime)
        {
            grounded = true;

            rbody.drag = fDrag;
        }

        // Reflects only the collider of this callback, so with several colliders the last one
        // reported this step decides.
        bSlippery = collision.collider.CompareTag("Slippery");
    }


    void OnCollisionExit(Collision other)
    {
        if (other.collider.CompareTag("Ladder"))
        {
            SetLadderMode(false);
            bClimbMode = false;
        }
        // While still in ladder mode, leaving a slippery collider does not clear the slippery
        // flag.
        if (bLadderMode)
        {
            return;
        }
        if (other.collider.CompareTag("Slippery"))
        {
            bSlippery = false;
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ParentingTrigger"))
        {
            // Standing in a parenting trigger makes the player its child, so MoveController works
            // in the parent's space and the player rides along.
            transform.SetParent(other.transform);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("ParentingTrigger"))
        {
            transform.SetParent(null);
        }
    }

    /// <summary>
    /// Negative damage heals, capped at MaxHealth, without camera shake or sound. Calls made while
    /// dead, or with both damage and force zero, return early.
    /// </summary>
    public override void TakeDamage(int _damage, int _force = 0)
    {
        if (Health <= 0)
        {
            return;
        }

        print("TakeDamage: " + _damage);

        if (_damage == 0 && _force == 0)
        {
            return;
        }

        Health -= _damage;
        if (Health > MaxHealth)
            Health = MaxHealth;

        // Falls over on more than 60 damage while on floor-angle ground, or on a force above 10.
        // For example, -50 at 280 health gives 330, capped to 300.
        if ((_damage > 60 && Vector3.Angle(v_GroundNormal, Vector3.up) < MinClimbAngle)
            || _force > 10)
        {
            FallOver();
        }

        print("Health: " + Health);

        if (canvas)
            canvas.UpdateHealth(Health, MaxHealth);

        if (Health <= 0)
            Die();

        if (_damage < 0)
            return;

        cameraShake.StartShake();

        if (ref_DamageSound)
        {
            ref_DamageSound.Play();
        }
    }

    public override void TakeDamage(ProjectileHit _hit)
    {
        Debug.DrawRay(_hit.vPoint, -_hit.vDirection * 100, Color.red, 50f);
        TakeDamage(_hit.iDamage, 0);
    }

    /// <summary>
    /// After game over, the player ragdolls: updates stop, rotation is unfrozen with a small
    /// backward push, the player falls over and drops the gun, and input is disabled before the
    /// death animation trigger.
    /// </summary>
    public override void Die()
    {
        // game over man game over!

        GameManager.getInstance().GameOver();
        base.Die();
        animator.SetFloat("Speed", 0);

        enabled = false;

        rbody.freezeRotation = false;
        rbody.AddForce(-transform.forward);

        FallOver();
        DropGun(ref_Gun);
        DisablePlayerInput(true);
        animator.SetTrigger("Die");
    }

    public void Dash(Vector3 _direction, float _distance)
    {
        RaycastHit hit;
        // Stops one direction vector short of the first thing hit within the dash distance. With
        // no hit, it targets the full distance along the unnormalized direction.
        if (Physics.Raycast(new Ray(transform.position, _direction), out hit, _distance))
        {
            StartCoroutine(LerpTo(hit.point - _direction, 20));
        }
        else
        {
            StartCoroutine(LerpTo(transform.position + _direction * _distance, 20));

        }
    }

    /// <summary>
    /// Two phases, both at speed 5. For up to 0.25 s, the body rises at (gap + 0.4) * 5 until
    /// within 0.1 of the ledge height, so 1 m below starts at 7 units per second. Then, until 0.9 s
    /// from the start, it moves toward the target plus half a unit forward while still more than
    /// 0.02 below it.
    /// </summary>
    IEnumerator LedgeClamber(Vector3 target)
    {
        LedgeClamberMode = true;
        float startTime = Time.time;
        float Speed = 5;
        Vector3 LastVel = rbody.velocity;

        Debug.DrawRay(target, Vector3.up, Color.blue, 5f);

        while (Mathf.Abs(target.y - transform.position.y) > 0.1f && Time.time - startTime < 0.25f)
        {
            LastVel = Vector3.up * (target.y - transform.position.y + 0.4f) * Speed;
            rbody.velocity = LastVel;
            yield return new WaitForFixedUpdate();
        }

        while (Vector3.Distance(transform.position, target) > 0.1f && (target.y - transform.position.y > 0.02f) && Time.time - startTime < 0.9f)
        {
            LastVel = (target - transform.position + transform.forward * 0.5f) * Speed;
            rbody.velocity = LastVel;
            yield return new WaitForFixedUpdate();
        }

        LedgeClamberMode = false;

        yield break;
    }

    /// <summary>
    /// Ignored during stand-up or on a ladder. Otherwise it swaps to the prone collider, uses prone
    /// aim limits and turns only the camera parent for aim.
    /// </summary>
    public void FallOver()
    {
        if (bStandingUpMode || bLadderMode)
        {
            return;
        }

        if (FallSounds)
        {
            FallSounds.Play();
        }

        animator.SetBool("Fallen", true);
        animator.SetTrigger("Knockover");
        CurrentAimLimits = ProneAimLimits;
        bProne = true;
        GetComponent<CapsuleCollider>().enabled = false;
        currentRotatemode = CAMERA_ROTATE_MODE.ARMS;
        ProneCollider.SetActive(true);
    }

    /// <summary>
    /// Refused while grabbed. It restores the capsule and normal aim limits and locks aim until
    /// MoveController finishes the stand-up phase.
    /// </summary>
    public void ProneStandUp()
    {
        if (bGrabbed)
        {
            return;
        }

        animator.SetBool("Fallen", false);
        bStandingUpMode = true;
        GetComponent<CapsuleCollider>().enabled = true;
        ProneCollider.SetActive(false);
        CurrentAimLimits = AimLimits;
        currentRotatemode = CAMERA_ROTATE_MODE.LOCKED;
        StandUpCounter = 0;

    }
    /// <summary>
    /// Moves the transform directly each frame, closing deltaTime * speed of the gap: at 60 fps and
    /// speed 20, a third per frame, so 15 units become 10. It stops once within 1.5 units.
    /// </summary>
    IEnumerator LerpTo(Vector3 vTarget, float fSpeed)
    {
        while (Vector3.Distance(transform.position, vTarget) > 1.5f)
        {
            transform.position = Vector3.Lerp(transform.position, vTarget, Time.deltaTime * fSpeed);
            yield return null;
        }
        yield return new WaitForSeconds(1);
    }

    private void SelectGun(string name)
    {
        // A name with no matching gun passes null on to SelectGun, which then queues no gun and
        // holsters the one held.
        SelectGun(inventory.GetGunWithName(name));
    }

    private void SelectGun(int _idx)
    {
        // Out-of-range slots, including -1 from key 0, are ignored before the inventory selection
        // changes.
        if (_idx >= 0 && _idx < inventory.GetGunCount())
        {
            inventory.Select(_idx);
            SelectGun(inventory.GetGun(_idx));
        }
    }

    void SelectGun(Gun _newGung)
    {
        // Selecting the gun already held or already queued does nothing. Any other choice, null
        // included, plays the switch effects and goes through a 0.25 s DelayedSwitchGun.
        if (_newGung != ref_Gun && _newGung != QueuedGun)
        {
            if (PickupSound != null)
            {
                PickupSound.Spawn(transform.position);
            }

            animator.SetTrigger("SwitchGun");

            animator.SetInteger("WeaponType", 0);
            ref_RecoilSpring.SetReloading(false);
            StartCoroutine(DelayedSwitchGun(_newGung, 0.25f));
        }
    }

    private void ScrollGun(int _dir)
    {

        SelectGun(inventory.Scroll(_dir));
    }

    /// <summary>
    /// A holsterable gun already owned only gives up its ammo, unless ForceSwitchGun is set.
    /// Otherwise, rounds above the magazine size go to the inventory. The object enters the
    /// inventory, loses physics and colliders, and a gun is equipped after _PickupDelay.
    /// </summary>
    public void PickUp(PickUpable obj, bool ForceSwitchGun = false, float _PickupDelay = 0.5f)
    {
        Debug.Log("Pickup " + obj + " currGun: " + ref_Gun);
        if (PickupSound != null)
        {
            PickupSound.Spawn(inventory.rGunPosition.position, transform);
        }
        if (!ForceSwitchGun && obj is Gun && ((Gun)obj).Holsterable)
        {
            if (inventory.ExtractAmmoIfOwnedAlready((Gun)obj, ref_Gun, this))
            {
                UpdateAmmoDisplay();
                return;
            }
        }

        if (obj is Gun)
        {
            Gun newGun = (Gun)obj;

            if (newGun.bulletsInMagazine > newGun.MagazineSize)
            {
                inventory.AddAmmo(newGun.bulletsInMagazine - newGun.MagazineSize, newGun.AmmoType);
                newGun.bulletsInMagazine = newGun.MagazineSize;
            }
        }

        // A non-gun object is passed as null. The pickup stops here whenever the inventory refuses
        // it.
        if (!inventory.PutInInventory(obj as Gun))
        {
            return;
        }

        obj.isPickedUp = true;

        SetAiming(false);

        Rigidbody objRigidbody = obj.GetComponent<Rigidbody>();
        if (objRigidbody)
        {
            objRigidbody.isKinematic = true;
        }
        foreach (Collider collider in obj.GetComponentsInChildren<Collider>())
        {
            collider.enabled = false;
        }

        if (obj is Gun)
        {
            StartCoroutine(DelayedSwitchGun((Gun)obj, _PickupDelay));
        }
        else
        {
            animator.SetInteger("WeaponType", 0);
        }
    }

    /// <summary>
    /// Only the first request of a burst waits. Later requests during the wait holster the gun
    /// queued before them, replace the queue and end at once. For example, selecting A then B
    /// within the wait holsters A and equips B.
    /// </summary>
    IEnumerator DelayedSwitchGun(Gun _newGun, float _Delay)
    {
        bool Queued = false;
        if (QueuedGun != null)
        {
            Queued = true;
            HolsterGun(QueuedGun);
        }
        QueuedGun = _newGun;

        if (!Queued)
        {
            animator.SetInteger("WeaponType", 0);
            yield return new WaitForSeconds(_Delay);
            HolsterGun(null);

            // The gun queued last is put in the hands (a switch during the wait replaced it); when
            // the last request was for no gun, this call's gun goes to the holster instead.
            if (QueuedGun != null)
            {
                ref_Gun = QueuedGun;
                QueuedGun = null;

                // Aiming is reset before the recoil spring is handed to the new gun, and the
                // weapon distance starts at the gun's full length.
                SetAiming(false);

                ref_Gun.SetrRecoilSpring(ref_RecoilSpring);

                animator.SetInteger("WeaponType", ref_Gun.WeaponType);
                GameManager.getInstance().UpdateAmmoCount(this);
                WeaponDistance = ref_Gun.length;
                ref_Gun.transform.SetParent(inventory.rGunPosition);
                ref_Gun.transform.localPosition = Vector3.zero;
                ref_Gun.transform.localRotation = Quaternion.identity;

                ref_Gun.OnSelect();

                Debug.Log("put in Hands: " + ref_Gun);
            }
            else
            {
                HolsterGun(_newGun);
            }
        }
    }


    /// <summary>
    /// Aiming also sets the walking flag, so MoveController applies fWalkModifier while aiming.
    /// </summary>
    public void SetAiming(bool val)
    {
        ref_RecoilSpring.SetAiming(val);
        bWalking = val;
    }

    /// <summary>
    /// With no gun given, the held gun is used. A gun that is not holsterable, or that the holster
    /// refuses, is dropped instead.
    /// </summary>
    public void HolsterGun(Gun _gun = null)
    {
        if (!_gun)
        {
            _gun = ref_Gun;
        }
        if (_gun)
        {
            if (_gun.Holsterable && inventory.PutInHolster(_gun))
            {
                Debug.Log("put in Holster: " + _gun);
                // The held gun, once in the holster, is no longer in the hands.
                if (_gun == ref_Gun)
                    ref_Gun = null;
                GameManager.getInstance().UpdateAmmoCount(this);
            }
            else
            {
                DropGun(_gun);
                _gun = null;
            }
        }
    }

    /// <summary>
    /// Aiming is turned off even when obj is null. Otherwise the object is unparented, its physics
    /// and colliders are restored, and a gun is released, removed from the inventory and cleared
    /// from the hands.
    /// </summary>
    public Rigidbody DropGun(PickUpable obj)
    {
        SetAiming(false);

        if (obj == null)
            return null;

        obj.isPickedUp = false;

        obj.transform.SetParent(null);
        Rigidbody objRigidbody = obj.GetComponent<Rigidbody>();
        if (objRigidbody)
        {
            objRigidbody.isKinematic = false;
        }
        foreach (Collider collider in obj.GetComponentsInChildren<Collider>())
        {
            collider.enabled = true;
        }

        Gun gun = obj.GetComponent<Gun>();
        if (gun)
        {
            gun.FireButtonUp();
            gun.OnDrop();
            inventory.RemoveFromInventory(gun);
            if (gun == ref_Gun)
            {
                ref_Gun = null;
            }
            animator.SetInteger("WeaponType", 0);
        }

        GameManager.getInstance().UpdateAmmoCount(this);

        return objRigidbody;
    }

    /// <summary>
    /// Only starts the animation. OnThrow performs the drop and launch.
    /// </summary>
    public void StartThrow()
    {
        if (ref_Gun)
        {
            animator.SetTrigger("Throw");
        }
    }

    public void OnThrow()
    {
        Rigidbody RB = DropGun(ref_Gun);
        if (RB)
        {
            RB.isKinematic = false;
            // Force of 20000 applied at the gun position, along the camera forward tilted up by
            // 0.16 of the camera parent's up. The player's velocity is then added, and the gun is
            // moved half a unit forward.
            RB.AddForceAtPosition(((ref_camera.transform.forward)
                + (CameraParent.up * 0.16f))
                * 20000, inventory.rGunPosition.position);
            RB.AddForce(rbody.velocity, ForceMode.VelocityChange);
            RB.transform.position += transform.forward * 0.5f;
        }
    }

    public void Cycle()
    {
        if (ref_Gun)
        {
            ref_Gun.Cycle();
        }
    }

    public void StartReload()
    {
        // Reloads only with a gun whose magazine is not full and with matching ammo left in the
        // inventory.
        if (ref_Gun && ref_Gun.bulletsInMagazine < ref_Gun.MagazineSize && inventory.GetAmmoCount(ref_Gun.AmmoType) > 0)
        {
            ref_Gun.SetReloading(true);
        }
    }

    public void CancelReload()
    {
        if (ref_Gun)
        {
            ref_Gun.SetReloading(false);
        }
    }

    public void StartMelee()
    {
        animator.SetTrigger("Melee");
    }

    public void ReloadAddAmmo()
    {
        if (ref_Gun)
        {
            int useAmmo = ref_Gun.ReloadAmount;
            // collect only what fits in the magazine
            if (useAmmo + ref_Gun.bulletsInMagazine > ref_Gun.MagazineSize)
            {
                useAmmo = ref_Gun.MagazineSize - ref_Gun.bulletsInMagazine;
            }

            int ammoAmount = inventory.UseAmmo(useAmmo, ref_Gun.AmmoType);

            ref_Gun.ReloadAmmo(ammoAmount);

            UpdateAmmoDisplay();
        }
    }

    /// <summary>
    /// Eases the local rotation toward the target each frame until within 0.1 degrees, then snaps
    /// it exactly.
    /// </summary>
    private IEnumerator ResetRotation(Transform _transform, float _LerpSpeed, Quaternion targetRot)
    {
        while (Quaternion.Angle(_transform.localRotation, targetRot) > 0.1f)
        {
            _transform.localRotation = Quaternion.Lerp(_transform.localRotation, targetRot, _LerpSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }
        _transform.localRotation = targetRot;
    }

    /// <summary>
    /// Returns -1 when no gun is held, for the ammo display to tell apart from an empty magazine.
    /// </summary>
    public int GetMagCount()
    {
        if (ref_Gun)
        {
            return ref_Gun.bulletsInMagazine;
        }
        return -1;
    }

    public int GetInventoryAmmo()
    {
        if (ref_Gun)
        {
            return inventory.GetAmmoCount(ref_Gun.AmmoType);
        }
        return -1;
    }

    /// <summary>
    /// Static, so it is shared by all instances. SetMouseSensitivity and SetSensitivity both write
    /// it.
    /// </summary>
    static float fMouseSensitivity = 1f;
    public static void SetMouseSensitivity(float _val)
    {
        fMouseSensitivity = _val;
    }

    enum CAMERA_ROTATE_MODE
    {
        BODY,
        ARMS,
        NECK,
        CAM,
        LOCKED,
    }

    public override void DiscoverNode(AINode _node)
    {
        Debug.Log("Node discovered: " + _node.gameObject.name);
    }

    public void UpdateAmmoDisplay()
    {
        GameManager.getInstance().UpdateAmmoCount(this);
    }

    /// <summary>
    /// Also clears the use target and hides the hint crosshair, since GetInput stops refreshing
    /// them while input is off.
    /// </summary>
    public void DisablePlayerInput(bool val)
    {
        ControlEnabled = !val;
        targetedUseObject = null;
        GameManager.ShowHintCrosshair(false);
    }

    public void SetSensitivity(float val)
    {
        fMouseSensitivity = val;
    }
    public void SetFOV(float val)
    {
        ref_RecoilSpring.SetFOV(val);
    }

    public void SetAA(int val)
    {
        // The integer is cast straight to the post-processing antialiasing mode enum.
        ref_camera.GetComponent<PostProcessLayer>().antialiasingMode = (PostProcessLayer.Antialiasing)val;
    }

    public void SetLadderMode(bool val)
    {
        bLadderMode = val;
    }


    public void SetGrabImmunity(float _time)
    {
        GrabImmunityEndTime = Time.time + _time;
    }

    public override Character GetParentCharacter()
    {
        return this;
    }

    public override Rigidbody GetRigidbody()
    {
        return rbody;
    }

    /// <summary>
    /// Overwrites the velocity outright, bypassing the force-based movement.
    /// </summary>
    public override void Move(Vector3 Velocity)
    {
        rbody.velocity = Velocity;

        Debug.DrawRay(transform.position + Vector3.up * 2f, Velocity, new Color(0.5f, 0.2f, 0));
    }

    public override Transform GetTransform()
    {
        try
        {
            return transform;
        }
        catch (System.Exception e)
        {
            Debug.Log("GetTransform Failed " + e);
            return null;
        }
    }

    public override bool IsFullHealth()
    {
        return Health >= MaxHealth;
    }

    public override Transform GetCenterOfMass()
    {
        return rCenterOfMass;
    }

    public override Transform GetHead()
    {
        return rHead;
    }

    public override float GetHealth()
    {
        return Health;
    }

    public override bool CheckSightline(Transform _target)
    {
        return false;
    }

    public override int GetFaction()
    {
        return iFaction;
    }

    public override bool IsAlive()
    {
        return Health > 0;
    }

    /// <summary>
    /// Prone or crouched players cannot have a grab interrupted.
    /// </summary>
    public override bool AllowGrabInterrupt()
    {
        return !bProne && !bCrouched;
    }

    /// <summary>
    /// Disabling control crouches, holsters the gun, frees the camera (CAM mode), makes the main
    /// colliders triggers and the body kinematic. Enabling reverses these, though standing up still
    /// depends on the ceiling check.
    /// </summary>
    public override void SetControlDisabled(bool _val)
    {
        bMoveDisabled = _val;
        targetedUseObject = null;
        GameManager.ShowHintCrosshair(false);
        SetCrouched(_val);
        if (_val)
        {
            SetCameraRotateMode(CAMERA_ROTATE_MODE.CAM);
            HolsterGun();
        }
        else
        {
            SetCameraRotateMode(CAMERA_ROTATE_MODE.BODY);
        }

        for (int i = 0; i < MainCollider.Length; i++)
        {
            MainCollider[i].isTrigger = _val;
        }
        rbody.isKinematic = _val;
    }

    /// <summary>
    /// Leaving CAM eases the camera back to its neutral rotation. BODY and CAM use the normal aim
    /// limits and ARMS the prone limits; the other modes keep the current limits.
    /// </summary>
    private void SetCameraRotateMode(CAMERA_ROTATE_MODE newMode)
    {
        if (newMode == currentRotatemode)
        {
            return;
        }

        if (currentRotatemode == CAMERA_ROTATE_MODE.CAM)
        {
            // reset camera
            StartCoroutine(ResetRotation(ref_camera.transform, 2, CamNeutralRotation));
        }

        switch (newMode)
        {
            case CAMERA_ROTATE_MODE.BODY:
                CurrentAimLimits = AimLimits;
                break;
            case CAMERA_ROTATE_MODE.ARMS:
                CurrentAimLimits = ProneAimLimits;
                break;
            case CAMERA_ROTATE_MODE.CAM:
                CurrentAimLimits = AimLimits;
                break;
            default:
                break;
        }

        currentRotatemode = newMode;
    }

    public override PickUpable GetEquippedObject()
    {
        return ref_Gun;
    }

    /// <summary>
    /// Nested JSON: player state (health, inventory string and held gun string) sits as a string
    /// inside the transform and rigidbody save data. Deserialize restores health and inventory from
    /// it.
    /// </summary>
    public override string Serialize()
    {
        SaveObjData saveData = SerializeTransformAndRigidbody(PrefabIdx);

        State state = new State();
        state.Health = Health;
        state.inventory = inventory.Serialize();
        if (ref_Gun)
        {
            state.SelectedGun = ref_Gun.Serialize();
        }
        saveData.CustomData = JsonUtility.ToJson(state);

        return JsonUtility.ToJson(saveData);
    }
    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);
        State state = JsonUtility.FromJson<State>(saveData.CustomData);
        Health = state.Health;
        inventory.Deserialize(state.inventory, this);
    }
    public override bool AllowSave()
    {
        return base.AllowSave();
    }
    /// <summary>
    /// Plain public fields so that JsonUtility writes and reads them.
    /// </summary>
    class State
    {
        public int Health;
        public string inventory;
        public string SelectedGun;
    }
}
