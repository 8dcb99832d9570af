/*
 * Drives the game's test rigs, IK components and editor tools in a scene and checks what they do.
 * Each fact builds its objects with Make or Child and writes private fields through StandIn.Set.
 * It then feeds axes, keys or scroll through Input and Press, advances with StandIn.Step or
 * StandIn.Run, and asserts on transforms, physics, animator parameters, terrain data or console
 * output. Log swaps Console.Out for one action and puts it back even when the action throws. Leg
 * assembles a hip, knee and foot chain that two IK facts share, and Floor gives the physics facts
 * a ground at y = 0.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations.Rigging;
using Xunit;
using Object = UnityEngine.Object;

public class ToolTests : SceneTest
{
    /// <summary>
    /// Parents with worldPositionStays false, so the localPosition set below is measured from the
    /// parent: Child(go.transform, "Cam", Vector3.up) sits one unit above go wherever go stands.
    /// Any listed components are added by the GameObject constructor.
    /// </summary>
    static Transform Child(Transform parent, string name, Vector3 localPosition, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go.transform;
    }

    /// <summary>
    /// The 1-unit-thick box is centred at y = -0.5, so its top face is y = 0; the heights asserted
    /// by the hover, motor, ball and leg facts are measured from that face.
    /// </summary>
    static void Floor() => Make("Floor", new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);

    /// <summary>
    /// Passes when the two vectors are less than 0.001 apart; the message prints both, so a failure
    /// shows the actual value.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    // What the run printed (print / Debug.Log go to the console).
    static string Log(Action run)
    {
        // Kept so the real console writer comes back however the run ends.
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // The finally matters: if run throws, later facts would otherwise keep writing into this
        // StringWriter.
        try { run(); } finally { Console.SetOut(old); }
        return log.ToString();
    }

    // ---------- test rigs ----------

    [Fact]
    public void T1_AngularVelocityTestSpinsBrakesAfterASecondAndKeysAddTorque()
    {
        Rigidbody rb = Make("Spinner", Vector3.zero, typeof(BoxCollider), typeof(Rigidbody), typeof(AngularVelocityTest)).GetComponent<Rigidbody>();
        // Gravity off keeps the unsupported body in place, so only its spin about y changes.
        rb.useGravity = false;
        StandIn.Step(3);
        Assert.True(rb.angularVelocity.y > 0);
        // 1.1 s carries the run just past the one-second mark in the fact's name, after which the
        // brake must have stopped the y spin to five decimal places.
        StandIn.Run(1.1f);
        Assert.Equal(0, rb.angularVelocity.y, 5); // the brake leaves no spin
        // Space adds positive y spin; the value read two steps later is the baseline that
        // LeftControl has to undo.
        Press(KeyCode.Space);
        StandIn.Step(2);
        float spin = rb.angularVelocity.y;
        Assert.True(spin > 0.1f);
        // Two steps of LeftControl must take back what two steps of Space added, leaving the y
        // spin within 0.001 of zero.
        Press(KeyCode.LeftControl);
        StandIn.Step(2);
        Assert.InRange(rb.angularVelocity.y, -1e-3f, 1e-3f); // what drag took in between
    }

    [Fact]
    public void T1_HoverTestHoldsTheBodyAtItsHeight()
    {
        Floor();
        // Starts 0.6 above the floor top; after 5 s it must be held between 0.97 and 1.001, so the
        // hover lifts it about 0.4 without overshooting.
        GameObject body = Make("Hover", new Vector3(0, 0.6f, 0), typeof(Rigidbody), typeof(HoverTest));
        StandIn.Run(5f);
        Assert.InRange(body.transform.position.y, 0.97f, 1.001f);
    }

    [Fact]
    public void T1_GrabTestTurnsTheSyncherOnAndOff()
    {
        // Created without Make and never switched by the test itself, so only the syncher can
        // change its activeSelf.
        GameObject shownWhenFree = new GameObject("Shown");
        GameObject go = Make("Grabber", Vector3.zero, typeof(AnimationSyncher), typeof(GrabTest));
        AnimationSyncher syncher = go.GetComponent<AnimationSyncher>();
        // OnGrab must hide this object while the syncher is active, and OnUnGrab must show it
        // again.
        StandIn.Set(syncher, "ref_DeactivateWhenActive", shownWhenFree);
        go.GetComponent<GrabTest>().AnimSyncher = syncher;
        // SendMessage invokes OnGrab on whichever components of go define it, reaching GrabTest
        // without a direct call.
        go.SendMessage("OnGrab");
        Assert.True(syncher.GetActive());
        Assert.False(shownWhenFree.activeSelf);
        go.SendMessage("OnUnGrab");
        Assert.False(syncher.GetActive());
        Assert.True(shownWhenFree.activeSelf);
    }

    [Fact]
    public void T1_AudioFadeTesterPlaysTheClipOfTheNumberKey()
    {
        GameObject go = Make("Fader", Vector3.zero, typeof(AudioFader), typeof(AudioFadeTester));
        // Two one-second mono clips: 44100 samples at 44100 Hz each.
        AudioClip[] clips = { AudioClip.Create("a", 44100, 1, 44100, false), AudioClip.Create("b", 44100, 1, 44100, false) };
        StandIn.Set(go.GetComponent<AudioFadeTester>(), "clips", clips);
        StandIn.Step();
        AudioSource a = go.GetComponents<AudioSource>()[0];
        // Key n selects clips[n - 1]: Alpha9 points past the two clips and must leave the source
        // silent, while Alpha2 must load clips[1] and play it.
        Press(KeyCode.Alpha9);
        Assert.False(a.isPlaying);
        Press(KeyCode.Alpha2);
        Assert.Same(clips[1], a.clip);
        Assert.True(a.isPlaying);
    }

    [Fact]
    public void T1_AnimTesterTakesTheRootMotion()
    {
        Make("Anim", Vector3.zero, typeof(Animator), typeof(animTester));
        // The console is captured across one step; the tester must print a line containing "move"
        // during it.
        Assert.Contains("move", Log(() => StandIn.Step()));
    }

    [Fact]
    public void T1_CharacterMotorHoversWalksAndTurns()
    {
        Floor();
        // Starts 1 unit above the floor top; a second of walking must keep it between 0.8 and 1.2.
        GameObject go = Make("Motor", new Vector3(0, 1, 0), typeof(CharacterController), typeof(CharacterMotor));
        // The private cam field gets a Camera child one unit above the body before the first step.
        StandIn.Set(go.GetComponent<CharacterMotor>(), "cam", Child(go.transform, "Cam", Vector3.up, typeof(Camera)).gameObject);
        // The axis is held for one second and then released, so the turn and jump below start from
        // rest; at least 0.5 of forward travel along z is required.
        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(1);
        Input.SetAxis("MoveVertical", 0);
        Assert.True(go.transform.position.z > 0.5f);
        Assert.InRange(go.transform.position.y, 0.8f, 1.2f);
        // Mouse X of 30 over two steps must yaw the body by at least 30 degrees; the message shows
        // the Euler angles on failure.
        Input.SetAxis("Mouse X", 30);
        StandIn.Step(2);
        Assert.True(go.transform.eulerAngles.y >= 30, go.transform.eulerAngles.ToString());
        // The jump is measured from this height, so the rise does not depend on where walking left
        // the body.
        float y = go.transform.position.y;
        Press("Jump");
        StandIn.Run(0.5f);
        Assert.InRange(go.transform.position.y - y, 1.8f, 2); // one JumpForce, not two
    }

    [Fact]
    public void T1_PlayerBallRollsWithTheMoveAxes()
    {
        Floor();
        GameObject ball = Make("Ball", new Vector3(0, 0.5f, 0), typeof(SphereCollider), typeof(Rigidbody), typeof(Player));
        // With speed 10 and MoveHorizontal at 1, the ball must reach an x velocity within 1 of
        // speed after a second.
        ball.GetComponent<Player>().speed = 10;
        Input.SetAxis("MoveHorizontal", 1);
        StandIn.Run(1);
        Assert.InRange(ball.GetComponent<Rigidbody>().velocity.x, 9f, 11f);
        // A 0.5-radius sphere resting on the floor top at 0 has its centre at 0.5; the 0.05 band
        // means rolling must not lift it off.
        Assert.InRange(ball.transform.position.y, 0.45f, 0.55f);
    }

    [Fact]
    public void T1_FloatingCameraFliesWhereItLooksAndScrollScalesTime()
    {
        GameObject rig = Make("FreeCam", Vector3.zero, typeof(FloatingCameraControls));
        // Euler(-90, 0, 0) turns the Pitch child's forward straight up, so MoveVertical drives the
        // rig along +y: one second at full axis ends at (0, 50, 0), 50 units per second.
        Child(rig.transform, "Pitch", Vector3.zero).localRotation = Quaternion.Euler(-90, 0, 0);
        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(1);
        Input.SetAxis("MoveVertical", 0);
        Near(new Vector3(0, 50, 0), rig.transform.position);
        // Mouse X 90 for a single step must yaw the rig to 90 degrees, within two decimals.
        Input.SetAxis("Mouse X", 90);
        StandIn.Step();
        Assert.Equal(90, rig.transform.eulerAngles.y, 2);
        // Scroll 2 must take Time.timeScale from the default 1 to 1.2, 0.1 per scroll unit.
        Input.SetScroll(2);
        StandIn.Step();
        Assert.Equal(1.2f, Time.timeScale, 3);
    }

    [Fact]
    public void T1_TimeScalerChangesTimeScaleByScroll()
    {
        Make("Scaler", Vector3.zero, typeof(TimeScaler));
        // Scroll -3 at 0.1 per unit: 1 - 0.3 = 0.7.
        Input.SetScroll(-3);
        StandIn.Step();
        Assert.Equal(0.7f, Time.timeScale, 3);
    }

    [Fact]
    public void T1_BenchmarkPinsThePlayerAndPrintsTheAverageFps()
    {
        // LoadMain brings in the main scene and hands back its player, whose rbody the benchmark
        // must take over.
        FirstPersonCharacter player = LoadMain();
        GameObject path = Make("BenchmarkPath", new Vector3(3, 5, 7), typeof(Animation));
        // Gives the path animation a one-second clip.
        path.GetComponent<Animation>().clip = new AnimationClip { length = 1 };
        path.AddComponent<Benchmark>().BenchmarkActive = true;
        // Two steps in, the player must sit exactly on the path object with its collisions
        // switched off.
        StandIn.Step(2);
        Near(path.transform.position, player.transform.position);
        Assert.False(player.rbody.detectCollisions);
        // 1.5 s outlasts the one-second clip, so the benchmark ends in this run: it must print an
        // average the regex accepts (55 to 59 or 60 to 65) and clear BenchmarkActive.
        string log = Log(() => StandIn.Run(1.5f));
        Assert.Matches(@"Avg: (5[5-9]|6[0-5])", log);
        Assert.False(path.GetComponent<Benchmark>().BenchmarkActive);
    }

    [Fact]
    public void T1_RaptorControllerFeedsInputToTheAnimatorAndRootMotionToTheAgent()
    {
        // The agent moves before the animator hands on root motion, as in Unity's frame.
        GameObject go = Make("Raptor", Vector3.zero, typeof(NavMeshAgent), typeof(Animator), typeof(RaptorController));
        Animator anim = go.GetComponent<Animator>();
        Input.SetAxis("MoveVertical", 1);
        Input.SetAxis("MoveHorizontal", -1);
        StandIn.Run(1);
        // After a second at full forward and full left, Vel must lie in 0.6 to 0.67 and TurnAngle
        // in the mirrored -0.67 to -0.6, so the two inputs are fed with equal weight.
        Assert.InRange(anim.GetFloat("Vel"), 0.6f, 0.67f);
        Assert.InRange(anim.GetFloat("TurnAngle"), -0.67f, -0.6f);
        // Root motion is set by hand here; the next step must pass the velocity to the
        // NavMeshAgent unchanged.
        anim.velocity = new Vector3(0, 0, 3);
        anim.angularVelocity = new Vector3(0, Mathf.PI, 0); // 180 degrees a second
        StandIn.Step();
        Assert.Equal(new Vector3(0, 0, 3), go.GetComponent<NavMeshAgent>().velocity);
        // π rad/s is 180 degrees a second; one step adding 3 degrees of yaw is 180 × 1/60, one
        // frame of 1/60 s.
        Assert.Equal(3, go.transform.eulerAngles.y, 2);
        // With Return pressed, a step must add no further root rotation: the yaw stays at 3.
        Input.PressKey(KeyCode.Return);
        StandIn.Step();
        Assert.Equal(3, go.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void T1_RootMotionTesterWalksToRandomPointsOrFollowsInput()
    {
        GameObject go = Make("Walker", Vector3.zero, typeof(Animator), typeof(NavMeshAgent), typeof(RootMotionTester));
        Animator anim = go.GetComponent<Animator>();
        NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
        // Left alone for a second, the tester must pick a destination more than 1 from the origin
        // and the body must travel more than 1.
        StandIn.Run(1);
        Assert.True(agent.destination.magnitude > 1 && go.transform.position.magnitude > 1);
        // TurnAngle is the signed angle from forward to the agent's desired velocity divided by
        // 45: a target 90 degrees to the right gives 2, one 45 degrees to the left gives -1.
        Assert.Equal(Vector3.SignedAngle(go.transform.forward, agent.desiredVelocity, Vector3.up) / 45, anim.GetFloat("TurnAngle"), 3);
        go.GetComponent<RootMotionTester>().PlayerControl = true;
        Input.SetAxis("MoveVertical", 1);
        Quaternion before = go.transform.rotation;
        anim.angularVelocity = new Vector3(0, Mathf.PI, 0);
        StandIn.Step();
        // Under PlayerControl, full MoveVertical must set Speed to exactly 2.
        Assert.Equal(2, anim.GetFloat("Speed"));
        // The same π rad/s that turns the raptor 3 degrees in a step turns this walker only 1.5,
        // half the root rotation.
        Assert.Equal(1.5f, Quaternion.Angle(before, go.transform.rotation), 2);
    }

    [Fact]
    public void T1_AnimAgentReportsANavMeshPointNearTheTarget()
    {
        AnimAgent agent = Make("Agent", Vector3.zero, typeof(AnimAgent)).GetComponent<AnimAgent>();
        // (3, 0, 4) lies 5 from the origin; SetDestination must report success, yet one step later
        // the transform must still be at the origin.
        Assert.True(agent.SetDestination(new Vector3(3, 0, 4)));
        StandIn.Step();
        Assert.Equal(Vector3.zero, agent.transform.position);
    }

    // ---------- IK ----------

    [Fact]
    public void T2_IKParentBuildsTheChainAndSegmentsFaceAwayFromIt()
    {
        IKParent root = Make("IKRoot", Vector3.zero, typeof(IKParent)).GetComponent<IKParent>();
        Transform a = Make("A", new Vector3(1, 0, 0)).transform, b = Make("B", new Vector3(1, 0, 1)).transform;
        // IKChain lists the segments from the root outward: A at (1, 0, 0), then B at (1, 0, 1).
        StandIn.Set(root, "IKChain", new[] { a, b });
        StandIn.Step(2);
        IKSegment sa = a.GetComponent<IKSegment>(), sb = b.GetComponent<IKSegment>();
        Assert.Same(sa, root.child);
        Assert.Same(sb, sa.child);
        // The last segment's child is itself, marking the end of the chain, and its target is the
        // root transform.
        Assert.Same(sb, sb.child);
        Assert.Same(root.transform, sb.target);
        // Each segment faces away from the root: A gets forward (1, 0, 0), and B gets (1, 0, 1)
        // normalised, not the (0, 0, 1) step from A.
        Near(Vector3.right, a.forward);
        Near(new Vector3(1, 0, 1).normalized, b.forward);
        // With the root moved to (2, 0, 0), A's direction away from it flips to (-1, 0, 0).
        root.transform.position = new Vector3(2, 0, 0);
        StandIn.Step();
        Near(Vector3.left, a.forward);
    }

    // A leg as its rig holds it: hip, knee and foot (the tip) a little above the floor, IK target ahead.
    static LegIK Leg(Vector3 at)
    {
        GameObject go = Make("Leg", at, typeof(LegIK));
        // Bone offsets: the hip 1 up, the knee 0.5 lower and 0.2 forward, the foot another 0.45
        // lower and 0.2 back, so the foot tip ends at (0, 0.05, 0) from the leg, 0.05 above a
        // floor at 0.
        Transform hip = Child(go.transform, "Hip", new Vector3(0, 1, 0));
        Transform knee = Child(hip, "Knee", new Vector3(0, -0.5f, 0.2f));
        Transform foot = Child(knee, "Foot", new Vector3(0, -0.45f, -0.2f));
        LegIK leg = go.GetComponent<LegIK>();
        StandIn.Set(leg, "Root", hip);
        leg.Tip = foot;
        // The target starts 0.3 up and 0.5 ahead of the leg, off the ground, so locking has to
        // move it.
        leg.Target = Child(go.transform, "Target", new Vector3(0, 0.3f, 0.5f));
        // The constraint gets the same bones and target as LegIK, so both work on one chain.
        go.GetComponent<TwoBoneIKConstraint>().data = new TwoBoneIKConstraintData { root = hip, mid = knee, tip = foot, target = leg.Target };
        return leg;
    }

    [Fact]
    public void T2_LegIKPlantsTheFootOnTheGroundUntilStretched()
    {
        Floor();
        LegIK leg = Leg(new Vector3(2, 0, 0));
        TwoBoneIKConstraint ik = leg.GetComponent<TwoBoneIKConstraint>();
        StandIn.Step();
        // Space must lock the leg at once, with the foot tip resting over (2, 0.05, 0).
        Press(KeyCode.Space);
        Assert.True(leg.bLocked);
        // Moving the body 0.3 forward must leave the target planted on the floor under where the
        // foot was, (2, 0, 0), with the constraint weight above 0.9.
        leg.transform.position += new Vector3(0, 0, 0.3f);
        StandIn.Run(1);
        Assert.True(leg.bLocked);
        Near(new Vector3(2, 0, 0), leg.Target.position);
        float weight = ik.weight;
        Assert.True(weight > 0.9f);
        // Pulling the tip a full unit lower stretches the leg; within 0.2 s the lock must let go
        // and the weight fall by more than 0.1.
        leg.Tip.position = leg.Tip.position + Vector3.down;
        StandIn.Run(0.2f);
        Assert.False(leg.bLocked);
        Assert.True(ik.weight < weight - 0.1f);
    }

    [Fact]
    public void T2_IKControllerLocksTheLegWithAFootstepOnItsAnimationEvent()
    {
        Floor();
        LegIK leg = Leg(new Vector3(1, 0, 0));
        GameObject stepSound = Make("Step", Vector3.zero, typeof(AudioSource), typeof(SmartAudio));
        stepSound.GetComponent<AudioSource>().clip = AudioClip.Create("step", 44100, 1, 44100, false);
        StandIn.MakePrefab(stepSound);
        GameObject body = Make("Body", Vector3.zero, typeof(Animator), typeof(IKController));
        // Index 0 of legIKs is the leg built above; Footsteps gets the sound prefab.
        StandIn.Set(body.GetComponent<IKController>(), "legIKs", new[] { leg });
        StandIn.Set(body.GetComponent<IKController>(), "Footsteps", stepSound);
        // An event on Walk at time 0 calls LockLeg with argument 0, the index into legIKs.
        body.GetComponent<Animator>().AddEvent("Walk", 0, "LockLeg", 0);
        StandIn.Step();
        body.GetComponent<Animator>().SetTrigger("Walk");
        StandIn.Step();
        Assert.True(leg.bLocked);
        Assert.Equal(0, leg.Target.position.y, 3);
        // Exactly one SmartAudio is found, and it stands at the leg's position.
        Near(leg.transform.position, Assert.Single(Object.FindObjectsOfType<SmartAudio>()).transform.position);
    }

    [Fact]
    public void T2_RigControllerBlendsRigsHoldsIKTargetsAndRelocksFreedFeet()
    {
        Floor();
        RigController rc = Make("Rigged", Vector3.zero, typeof(RigController)).GetComponent<RigController>();
        Rig foot = Child(rc.transform, "FootRig", Vector3.zero, typeof(Rig)).GetComponent<Rig>();
        Rig head = Child(rc.transform, "HeadRig", Vector3.zero, typeof(Rig)).GetComponent<Rig>();
        // The foot target starts on the ground beside the body, while the foot bone is 0.6 above
        // it and 0.3 ahead, so relocking has a visible gap to close.
        Transform footTarget = Child(rc.transform, "FootTarget", new Vector3(-0.2f, 0, 0));
        Transform headTarget = Child(rc.transform, "HeadTarget", new Vector3(0, 1.7f, 0.3f));
        Transform footBone = Child(rc.transform, "Foot", new Vector3(-0.2f, 0.6f, 0.3f));
        StandIn.Set(rc, "Rigs", new[] { foot, head });
        StandIn.Set(rc, "IKTargets", new[] { footTarget, headTarget });
        StandIn.Set(rc, "Feet", new[] { footBone });
        // Two seconds of blending must leave the head rig's weight between 0.8 and 0.9.
        StandIn.Run(2);
        Assert.InRange(head.weight, 0.8f, 0.9f);
        // Index 1 is IKTargets[1], the head target; three steps later it must sit on the given
        // point.
        rc.SetIKTarget(1, new Vector3(0, 1.5f, 1));
        StandIn.Step(3);
        Near(new Vector3(0, 1.5f, 1), headTarget.position);
        // Freeing foot 0 must bring its target onto the foot bone on the next step.
        rc.SetFree(0);
        StandIn.Step();
        Near(footBone.position, footTarget.position);
        // Freed again with the bone moved a unit forward, LockLeftFoot must pull the target onto
        // the bone's new position.
        rc.SetFree(0);
        footBone.position += Vector3.forward;
        rc.LockLeftFoot();
        StandIn.Step();
        Near(footBone.position, footTarget.position);
    }

    // ---------- editor tools ----------

    [Fact]
    public void T3_HitboxCopierCopiesWeighsAndClearsHitboxes()
    {
        // The source rig: Hips one unit up with a box, body and DamageableJoint; Head above it
        // with a sphere and a joint whose parent is the hips; and an Arm whose capsule lies along
        // x (direction 0).
        Transform src = Make("SourceRig", Vector3.zero).transform;
        Transform hips = Child(src, "Hips", Vector3.up, typeof(BoxCollider), typeof(Rigidbody), typeof(DamageableJoint));
        hips.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.2f);
        hips.GetComponent<Rigidbody>().mass = 10;
        hips.GetComponent<DamageableJoint>().fmass = 20;
        Transform head = Child(hips, "Head", Vector3.up, typeof(SphereCollider), typeof(DamageableJoint));
        head.GetComponent<SphereCollider>().radius = 0.1f;
        head.GetComponent<DamageableJoint>().parentJoint = hips.GetComponent<DamageableJoint>();
        head.GetComponent<DamageableJoint>().fmass = 4;
        Child(hips, "Arm", Vector3.right, typeof(CapsuleCollider)).GetComponent<CapsuleCollider>().direction = 0;
        // The target rig copies the source names and nesting, but its bones are twice as far apart
        // and carry no colliders; its root holds the DamageManager and Character that the copied
        // joints must point at.
        Transform dst = Make("TargetRig", new Vector3(5, 0, 0), typeof(DamageManager), typeof(Character)).transform;
        Transform dHead = Child(Child(dst, "Hips", Vector3.up * 2), "Head", Vector3.up * 2);
        Child(dHead.parent, "Arm", Vector3.right);
        HitboxCopier copier = Make("Copier", Vector3.zero, typeof(HitboxCopier)).GetComponent<HitboxCopier>();
        copier.Source = src;
        copier.CopyTo = dst;
        copier.Scale = Vector3.one * 2;

        copier.CopyHitbox();
        Transform dHips = dHead.parent;
        Assert.Equal(0, dHips.Find("Arm").GetComponent<CapsuleCollider>().direction);
        // Scale 2 doubles collider sizes: the 0.4 × 0.2 × 0.2 box becomes 0.8 × 0.4 × 0.4 and the
        // 0.1 radius becomes 0.2, while the rigidbody mass stays 10.
        Near(new Vector3(0.8f, 0.4f, 0.4f), dHips.GetComponent<BoxCollider>().size);
        Assert.Equal(0.2f, dHead.GetComponent<SphereCollider>().radius, 4);
        Assert.Equal(10, dHips.GetComponent<Rigidbody>().mass);
        DamageableJoint dj = dHead.GetComponent<DamageableJoint>();
        // Copied joints are relinked inside the target rig: the head's parentJoint is the target's
        // hips joint, not the source's.
        Assert.Same(dHips.GetComponent<DamageableJoint>(), dj.parentJoint);
        Assert.Same(dst.GetComponent<Character>(), dj.r_parentChar);
        Assert.Same(dst.GetComponent<DamageManager>(), dj.parentDamageMangager);

        // fmass 20 + 4 = 24, doubled by fMultiplyWeight 2, gives the 48 that MeasureWeight
        // reports.
        copier.fMultiplyWeight = 2;
        copier.MultiplyWeight();
        copier.MeasureWeight();
        Assert.Equal(48, copier.WeightOutput);
        copier.EstimateWeights();
        Assert.Equal(0.016f, dHips.GetComponent<DamageableJoint>().fmass, 4);

        // ClearAll must strip every collider, rigidbody and DamageableJoint under the target rig.
        copier.ClearAll();
        Assert.Empty(dst.GetComponentsInChildren<Collider>());
        Assert.Empty(dst.GetComponentsInChildren<Rigidbody>());
        Assert.Empty(dst.GetComponentsInChildren<DamageableJoint>());
    }

    [Fact]
    public void T3_TerrainSetupReadsPrototypesAndWritesThemToAnotherTerrain()
    {
        // Tree and grass are prefabs; rock is a plain texture used as the single splat layer, with
        // tile size 5 × 5.
        GameObject tree = StandIn.MakePrefab(new GameObject("Pine")), grass = StandIn.MakePrefab(new GameObject("Grass"));
        Texture2D rock = new Texture2D(4, 4);
        Terrain source = Make("Source", Vector3.zero, typeof(Terrain)).GetComponent<Terrain>();
        source.terrainData = new TerrainData
        {
            treePrototypes = new[] { new TreePrototype { prefab = tree } },
            detailPrototypes = new[] { new DetailPrototype { prototype = grass } },
            splatPrototypes = new[] { new SplatPrototype { texture = rock, tileSize = new Vector2(5, 5) } }
        };
        GameObject go = new GameObject("Setup");
        // The object is inactive while the component is added and wired; Unity holds back Awake
        // and OnEnable on an inactive object, so they run only at SetActive(true) with Activated
        // and terrain already set.
        go.SetActive(false);
        TerrainSetup setup = go.AddComponent<TerrainSetup>();
        StandIn.Set(setup, "Activated", true);
        StandIn.Set(setup, "terrain", source);
        // This first activation must read the source terrain's splat textures and tile sizes into
        // the setup's lists.
        go.SetActive(true);
        Assert.Same(rock, setup.textures[0]);
        Assert.Equal(new Vector2(5, 5), setup.tileSizes[0]);

        Terrain target = Make("Target", Vector3.zero, typeof(Terrain)).GetComponent<Terrain>();
        target.terrainData = new TerrainData();
        // Pointing at an empty target and clearing bRead makes the next activation write instead
        // of read.
        StandIn.Set(setup, "terrain", target);
        StandIn.Set(setup, "bRead", false);
        // Switching off and on again re-runs the activation.
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal(new[] { tree }, target.terrainData.treePrototypes.Select(p => p.prefab)); // grass is a detail
        Assert.Same(rock, target.terrainData.splatPrototypes[0].texture);
        Assert.Equal(new Vector2(5, 5), target.terrainData.splatPrototypes[0].tileSize);
    }

    [Fact]
    public void T3_TreeOptimizerExtractsTreesIntoLodCellsAndResets()
    {
        // The pine prefab's LOD 0 renders only its Near child.
        GameObject pine = new GameObject("Pine", typeof(LODGroup));
        Renderer near = Child(pine.transform, "Near", Vector3.zero, typeof(MeshRenderer)).GetComponent<Renderer>();
        LODGroup pineLod = pine.GetComponent<LODGroup>();
        LOD[] levels = pineLod.GetLODs();
        levels[0].renderers = new[] { near };
        pineLod.SetLODs(levels);
        StandIn.MakePrefab(pine);
        GameObject land = Make("Land", new Vector3(100, 0, 0), typeof(TreeOptimizer));
        Terrain terrain = land.GetComponent<Terrain>();
        // The terrain sits at x 100 and is 100 × 100 in plan, so a normalised instance position
        // (u, 0, v) lands at (100 + 100u, 0, 100v): the first tree at (105, 0, 5), the second at
        // (108, 0, 2), the third at (200, 0, 50).
        terrain.terrainData = new TerrainData
        {
            size = new Vector3(100, 50, 100),
            treePrototypes = new[] { new TreePrototype { prefab = pine } },
            treeInstances = new[]
            {
                new TreeInstance { position = new Vector3(0.05f, 0, 0.05f), widthScale = 1, heightScale = 2, rotation = Mathf.PI / 2 },
                new TreeInstance { position = new Vector3(0.08f, 0, 0.02f), widthScale = 1, heightScale = 1 },
                new TreeInstance { position = new Vector3(1, 0, 0.5f), widthScale = 1, heightScale = 1 }
            }
        };
        TreeOptimizer optimizer = land.GetComponent<TreeOptimizer>();

        optimizer.ExtractTrees();
        Assert.False(terrain.drawTreesAndFoliage);
        LODGroup[] cells = Object.FindObjectsOfType<LODGroup>();
        // The first two trees, a little over 4 apart, share one cell and the far one gets its own,
        // so two LODGroups are found.
        Assert.Equal(2, cells.Length);
        LODGroup first = Assert.Single(cells, c => c.transform.childCount == 2);
        Assert.Equal("TREES", first.transform.parent.name);
        Transform tall = first.transform.GetChild(0);
        Near(new Vector3(105, 0, 5), tall.position);
        // heightScale 2 becomes localScale.y 2, and a rotation of π/2 becomes 90 degrees of yaw.
        Assert.Equal(2, tall.localScale.y);
        Assert.Equal(90, tall.eulerAngles.y, 2); // rotation is in radians
        Renderer[] lod0 = first.GetLODs()[0].renderers;
        // The cell's LOD 0 gathers one renderer per tree, the first one under the tall tree's
        // copy.
        Assert.Equal(2, lod0.Length);
        Assert.Same(tall, lod0[0].transform.parent);

        // A second extraction must not add cells: the count stays at 2.
        optimizer.ExtractTrees();
        Assert.Equal(2, Object.FindObjectsOfType<LODGroup>().Length);
        // ResetTerrain turns tree drawing back on and removes every extracted cell and renderer.
        optimizer.ResetTerrain();
        Assert.True(terrain.drawTreesAndFoliage);
        Assert.Empty(Object.FindObjectsOfType<LODGroup>());
        Assert.Empty(Object.FindObjectsOfType<MeshRenderer>());
    }

    [Fact]
    public void T3_LineStretchesToItsTargetAndLineManagerReflectsOffTheWall()
    {
        // Builds a line whose Mesh starts at from and whose Target is at to.
        Line Line(Vector3 from, Vector3 to)
        {
            Line line = Make("Line", Vector3.zero, typeof(Line)).GetComponent<Line>();
            line.Mesh = Make("Mesh", from).transform;
            line.Target = Make("Target", to).transform;
            return line;
        }
        // ray runs from (-1, 1, 0) down to the origin, wall from (0, 1, 0) down to the origin, and
        // reflected starts at the origin.
        Line ray = Line(new Vector3(-1, 1, 0), Vector3.zero), wall = Line(Vector3.up, Vector3.zero), reflected = Line(Vector3.zero, Vector3.one);
        LineManager manager = Make("Manager", Vector3.zero, typeof(LineManager)).GetComponent<LineManager>();
        StandIn.Set(manager, "ReflectIn", ray);
        StandIn.Set(manager, "ReflectWall", wall);
        StandIn.Set(manager, "ReflectOut", reflected);
        StandIn.Step(2);
        // The ray's mesh is stretched along z to the line's length, √2 for the step (1, -1, 0), at
        // a fixed 0.1 width, and faced along that step.
        Near(new Vector3(0.1f, 0.1f, Mathf.Sqrt(2)), ray.Mesh.localScale);
        Near(new Vector3(1, -1, 0).normalized, ray.Mesh.forward);
        // The expected output is the ray direction d = (1, -1, 0) reflected about the wall line's
        // direction n = (0, -1, 0): d - 2(d·n)n = (1, -1, 0) - 2·1·(0, -1, 0) = (1, 1, 0),
        // starting where the ray ends.
        Near(Vector3.zero, reflected.Mesh.position);
        Near(new Vector3(1, 1, 0), reflected.Target.position);
        Near(new Vector3(1, 1, 0).normalized, reflected.Mesh.forward);
    }

    [Fact]
    public void T3_CharacterExampleAndInheritTestKeepTheirFieldsThroughSaveAndLoad()
    {
        LoadMain();
        // Both prefabs are built from live objects, and their SaveableObject components are
        // registered with the SaveManager.
        GameObject npc = StandIn.MakePrefab(Make("Npc", Vector3.zero, typeof(CharacterExample)));
        GameObject box = StandIn.MakePrefab(Make("Box", Vector3.zero, typeof(InheritTest)));
        SaveManager.Instance.RegisteredPrefabs.Add(npc.GetComponent<SaveableObject>());
        SaveManager.Instance.RegisteredPrefabs.Add(box.GetComponent<SaveableObject>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        CharacterExample character = Object.Instantiate(npc, new Vector3(4, 0, 4), Quaternion.identity).GetComponent<CharacterExample>();
        InheritTest fields = Object.Instantiate(box, new Vector3(6, 0, 4), Quaternion.identity).GetComponent<InheritTest>();
        character.state.Health = 42;
        fields.TestInt = 7;
        fields.TestString = "saved";
        // A second of play gives the character an age above 0.5 to compare after loading.
        StandIn.Run(1);
        float age = character.state.age;
        Assert.True(age > 0.5f);
        // F5 saves; the values changed after it must not survive F9.
        Press(KeyCode.F5);
        character.state.Health = 1;
        fields.TestInt = 0;
        Press(KeyCode.F9);

        // Loading must leave exactly one of each object, with the saved values, an age no lower
        // than at saving, and relativeAge equal to sTime minus StartTime to one decimal.
        CharacterExample loadedCharacter = Assert.Single(Object.FindObjectsOfType<CharacterExample>());
        Assert.Equal(42, loadedCharacter.state.Health);
        Assert.True(loadedCharacter.state.age >= age);
        Assert.Equal(SaveManager.sTime - loadedCharacter.state.StartTime, loadedCharacter.state.relativeAge, 1);
        InheritTest loadedFields = Assert.Single(Object.FindObjectsOfType<InheritTest>());
        Assert.Equal(7, loadedFields.TestInt);
        Assert.Equal("saved", loadedFields.TestString);
    }
}
