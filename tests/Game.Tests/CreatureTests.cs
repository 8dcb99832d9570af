/*
 * Scenario tests of the creature AI. Each test either builds a bare world or loads the main scene,
 * then creates creatures from a prefab assembled in code and steps the simulation frame by frame.
 * The bare world is a GameManager with sight, node and projectile masks plus a 600 x 600 floor.
 * The tests then check movement, needs, perception, damage, grabbing, culling, spawning and
 * animation. CreaturePrefab authors the creature inactive and runs a per-test setup callback
 * before the object is made a prefab and validated, so values such as patrol range, faction or
 * needs are in place by then. Closest is the shared walk check: it steps until a time limit or a
 * stop condition and keeps the nearest horizontal approach to a point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentAI;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : SceneTest
{
    // A game manager (which adds the AIManager) with sight and node masks as the game's scene sets
    // them, and a floor.
    static GameManager World()
    {
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.createCanvas = false;
        // The mask value 1 selects layer 0, Unity's Default layer, on which new objects such as
        // this floor and the test walls start, so sight rays meet level geometry as well as nodes.
        gm.SightMask = 1 | AIUtil.AINodesLayerMask;
        gm.AINodesMask = AIUtil.AINodesLayerMask;
        // The ~ operator flips every bit, so projectiles collide with every layer except the
        // AI-node layer.
        gm.ProjectileLayerMask = ~AIUtil.AINodesLayerMask;
        // The box is centred at y -0.5 with height 1, so the floor's top face lies at y 0, where
        // creatures and nodes are placed.
        Make("Floor", new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(600, 1, 600);
        StandIn.Step();
        return gm;
    }

    /// <summary>
    /// Parenting keeps local values, and localPosition is then set in the parent's space; Leg and
    /// CreaturePrefab nest these calls to build rigs, so a child's position adds to its parent's.
    /// </summary>
    static Transform Child(Transform parent, string name, Vector3 localPosition, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go.transform;
    }

    // A creature as its prefab holds it: agent, animator, the AI parts, a kinematic body, a ragdoll
    // rig of hitboxes (torso root, head twice as hurtable), eye line, hand, grab point and voice;
    // faction 1, walking at 1, culled when far. `setup` authors it further before validation.
    static GameObject CreaturePrefab(Action<CAICharacter> setup = null)
    {
        GameObject go = new GameObject("Creature");
        // While the object is inactive, Unity calls no Awake or OnEnable on the components added
        // below; they only wake once the object is activated.
        go.SetActive(false);
        // The NavMeshAgent read on the next lines is never added in this file, so it arrives
        // together with CAICharacter.
        CAICharacter c = go.AddComponent<CAICharacter>();
        // Kinematic, so gravity and collisions do not move the body.
        go.AddComponent<Rigidbody>().isKinematic = true;
        // Walking speed 1; A8 and A10 expect 3.5 once the creature is sent running.
        go.GetComponent<NavMeshAgent>().speed = 1f;
        DamageManager dm = go.AddComponent<DamageManager>();
        go.AddComponent<AnimationSyncher>();
        // The torso box is 0.6 x 0.8 x 0.6 centred 1 up, covering y 0.6 to 1.4; A6 finds this Root
        // as the parent of the dead creature, carrying the ragdoll's Rigidbody.
        Transform root = Child(go.transform, "Root", new Vector3(0, 1, 0), typeof(BoxCollider), typeof(DamageableJoint));
        root.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.6f);
        DamageableJoint torso = root.GetComponent<DamageableJoint>();
        // The torso is the ragdoll's root, with no joint of its own and mass 20; the head's mass
        // is left unauthored.
        torso.bJoint = false;
        torso.fmass = 20f;
        // The head sits at local (0, 0.6, 0.1) under a root at height 1, so at world (0, 1.6, 0.1)
        // with radius 0.2; A6's second shot at height 1.6 strikes it.
        DamageableJoint head = Child(root, "Head", new Vector3(0, 0.6f, 0.1f), typeof(SphereCollider), typeof(DamageableJoint)).GetComponent<DamageableJoint>();
        head.GetComponent<SphereCollider>().radius = 0.2f;
        head.parentJoint = torso;
        // Doubled head damage: in A6, a 30-point head shot takes 60 and brings health from 5 to
        // -55.
        StandIn.Set(head, "fDamageMultiplier", 2f);
        Child(go.transform, "EyeLine", new Vector3(0, 1.6f, 0.15f));
        StandIn.Set(c, "rHead", head.transform);
        StandIn.Set(c, "rCenterOfMass", Child(go.transform, "CenterOfMass", new Vector3(0, 1, 0)));
        // A5 checks that a grabbed player's centre of mass is held within 1 of this hand.
        StandIn.Set(c, "rUseHand", Child(go.transform, "Hand", new Vector3(0.3f, 1.2f, 0.5f)));
        StandIn.Set(c, "rGrabPoint", Child(go.transform, "GrabPoint", new Vector3(0, 1, 0.5f)));
        Child(go.transform, "Voice", Vector3.zero, typeof(AudioFader));
        // A7 relies on this: the creature is deactivated and listed as culled when far from the
        // player, and comes back when the player is near.
        c.bAllowCulling = true;
        StandIn.Set(dm, "parentAI", c);
        StandIn.Set(dm, "animator", go.GetComponent<Animator>());
        // Setup runs after all the defaults above, so it can override any of them, and before
        // MakePrefab and Validate.
        setup?.Invoke(c);
        StandIn.MakePrefab(go);
        StandIn.Validate(go);
        return go;
    }

    // An event-driven leg (hip, knee, foot) at side x.
    static LegIK Leg(Transform creature, float x)
    {
        Transform hip = Child(creature, "Hip", new Vector3(x, 0.9f, 0));
        // Hip at 0.9, knee 0.45 below it and foot another 0.45 below, so the foot rests at y 0;
        // A11 counts footstep sounds at y 0.9, the height of the hip that carries the LegIK.
        Transform foot = Child(Child(hip, "Knee", new Vector3(0, -0.45f, 0)), "Foot", new Vector3(0, -0.45f, 0));
        LegIK leg = hip.gameObject.AddComponent<LegIK>();
        // The leg is locked and released by animation events, not on its own; A11 fires OnFootstep
        // events and expects both legs locked.
        leg.bAutoUnlock = false;
        leg.bAnimEventDriven = true;
        StandIn.Set(leg, "Root", hip);
        leg.Tip = foot;
        leg.Target = Child(creature, "FootTarget", new Vector3(x, 0, 0));
        // The constraint is fetched without being added, so it comes with LegIK; its data is
        // filled by hand with the same hip, foot and target.
        leg.GetComponent<UnityEngine.Animations.Rigging.TwoBoneIKConstraint>().data = new UnityEngine.Animations.Rigging.TwoBoneIKConstraintData { root = hip, tip = foot, target = leg.Target };
        return leg;
    }

    /// <summary>
    /// A new prefab is built on each call, so every creature carries its own setup; the returned
    /// CAICharacter belongs to the clone, not the prefab.
    /// </summary>
    static CAICharacter Creature(Vector3 position, Action<CAICharacter> setup = null) =>
        UnityEngine.Object.Instantiate(CreaturePrefab(setup), position, Quaternion.identity).GetComponent<CAICharacter>();

    // Authors one need: its value, its rise per second and its threshold.
    static void Need(CAICharacter c, NEEDS need, float value, float rise, float threshold = 0f)
    {
        // Whole arrays of six slots, indexed by the NEEDS value, are written, so every other need
        // is zero with no rise; a second call replaces all three arrays. Need(x, HUNGER, 50, 1)
        // gives hunger 50 rising 1 per second with threshold 0.
        float[][] arrays = { new float[6], new float[6], new float[6] };
        arrays[0][(int)need] = value;
        arrays[1][(int)need] = rise;
        arrays[2][(int)need] = threshold;
        StandIn.Set(c.GetComponent<AINeeds>(), "NeedValues", arrays[0]);
        StandIn.Set(c.GetComponent<AINeeds>(), "ValAccretion", arrays[1]);
        StandIn.Set(c.GetComponent<AINeeds>(), "NeedThresholds", arrays[2]);
    }

    /// <summary>
    /// Horizontal distance: both y values are dropped, so the creature's pivot height does not
    /// count; (0, 1, 0) to (3, 0, 4) gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));

    // Steps frame by frame for up to `seconds`, returning the closest the creature came to `point`.
    static float Closest(CAICharacter c, Vector3 point, float seconds, Func<bool> until = null)
    {
        float closest = float.MaxValue;
        // The stop condition is checked before each step, so if it is already true nothing is
        // stepped and float.MaxValue is returned; Time.deltaTime advances the clock by each step's
        // length.
        for (float t = 0; t < seconds && (until == null || !until()); t += Time.deltaTime)
        {
            StandIn.Step();
            closest = Mathf.Min(closest, Flat(c.transform.position, point));
        }
        return closest;
    }

    [Fact]
    public void A1_HungryCreatureWalksToFoodEatsItAndTheNodeIsGone()
    {
        World();
        // Hunger starts at 50 and rises 1 per second, so the creature seeks food at once.
        CAICharacter c = Creature(Vector3.zero, x => Need(x, NEEDS.HUNGER, 50, 1));
        AINode food = AINode.SpawnNew(new Vector3(1, 0, 8), NEEDS.HUNGER, 0.5f);
        food.SatisfyValue = 40;

        // The loop ends when the node is destroyed: Unity's bool conversion of a destroyed Object
        // gives false, so !food becomes true.
        float closest = Closest(c, food.transform.position, 30, () => !food);

        Assert.False(food);
        Assert.InRange(closest, 0, 0.5f);
        // Eating satisfies 40, and hunger must end between 0 and 10.
        Assert.InRange(c.GetComponent<AINeeds>().GetNeedValue(NEEDS.HUNGER), 0, 10);

        // A near node 2 to the right and a far one 10 to the left with SatisfyValue 15: GetBest
        // must choose the near one.
        AINode near = AINode.SpawnNew(c.transform.position + Vector3.right * 2, NEEDS.HUNGER), far = AINode.SpawnNew(c.transform.position + Vector3.left * 10, NEEDS.HUNGER);
        far.SatisfyValue = 15;
        Assert.Same(near, c.GetComponent<AIPerception>().GetBest(new List<AINode> { near, far }));
    }

    [Fact]
    public void A2_CreatureWithoutTargetPatrolsToPointsInsideItsRange()
    {
        World();
        CAICharacter c = Creature(Vector3.zero, x => StandIn.Set(x, "fPatroulRange", 3f));
        NavMeshAgent agent = c.GetComponent<NavMeshAgent>();
        // The destination before any step is the baseline; every change after it counts as a new
        // patrol point.
        Vector3 goal = agent.destination;
        int points = 0;
        for (float t = 0; t < 20; t += Time.deltaTime)
        {
            StandIn.Step();
            if (agent.destination != goal)
            {
                goal = agent.destination;
                points++;
                // Each new point lies within the patrol range of 3 from where the creature stands
                // when it picks it, with 0.05 slack.
                Assert.InRange(Flat(goal, c.transform.position), 0, 3.05f);
            }
        }
        // At least 3 points in 20 seconds, and the creature ends within range of its last goal.
        Assert.InRange(points, 3, 20);
        Assert.InRange(Flat(c.transform.position, goal), 0, 3.05f);
    }

    [Fact]
    public void A4_ForceDistractSoundSendsTheCreatureToItsSourceDefensive()
    {
        World();
        CAICharacter c = Creature(Vector3.zero);
        StandIn.Run(2);
        GameObject tank = new GameObject("GasTank");
        // The tank stays inactive while its sound's type and range are set, so the sound is made
        // on activation with those values.
        tank.SetActive(false);
        tank.transform.position = new Vector3(-6, 0, 4);
        AISoundOnAwake sound = tank.AddComponent<AISoundOnAwake>();
        sound.m_soundtype = SOUNDTYPE.FORCEDISTRACT;
        sound.m_range = 20;
        tank.SetActive(true);

        // The mode is checked with no frame stepped after activation, so the switch to DEFENSIVE
        // happens at once.
        Assert.Equal(CAICharacter.AIMode.DEFENSIVE, c.Mode);
        Assert.InRange(Closest(c, tank.transform.position, 10), 0, 0.5f);
        // Twelve seconds after reaching the source, the creature is in AGGRESSVE mode.
        StandIn.Run(12);
        Assert.Equal(CAICharacter.AIMode.AGGRESSVE, c.Mode);
    }

    // A distraction during a meal does not stop the creature: it still comes back and eats.
    [Fact]
    public void A4_DistractionWhileEatingLeavesTheCreatureActing()
    {
        World();
        CAICharacter c = Creature(Vector3.zero, x => Need(x, NEEDS.HUNGER, 50, 1));
        AINode food = AINode.SpawnNew(new Vector3(0, 0, 6), NEEDS.HUNGER, 0.5f);
        // A 3-second meal leaves time to interrupt it.
        food.ConsumeTime = 3;
        // Walking 6 to the food raises hunger above 50, so falling below 45 shows that eating has
        // begun.
        Closest(c, food.transform.position, 20, () => c.GetComponent<AINeeds>().GetNeedValue(NEEDS.HUNGER) < 45); // eating
        StandIn.Run(1);
        // The sound comes from 4 to the side of the food, well inside its range of 20.
        AIManager.getInstance().CreateAISound(new Vector3(4, 0, 6), 20, SOUNDTYPE.FORCEDISTRACT);
        // The test passes only if the creature finishes the meal and the node is destroyed.
        Closest(c, food.transform.position, 30, () => !food);
        Assert.False(food);
    }

    // A bullet of `damage` fired from `from` at `at`, as a gun fires its projectile prefab.
    static void Shoot(Vector3 from, Vector3 at, int damage)
    {
        GameObject bullet = new GameObject("Bullet");
        Projectile projectile = bullet.AddComponent<Projectile>();
        // Speed 100 with no gravity: from 5 away the bullet arrives in about 0.05 s, well inside
        // the 0.5 s run.
        StandIn.Set(projectile, "Speed", 100f);
        StandIn.Set(projectile, "Gravity", 0f);
        StandIn.Set(projectile, "damage", damage);
        // Aimed at the target by LookRotation and instantiated from a prefab, as a gun fires it.
        UnityEngine.Object.Instantiate(StandIn.MakePrefab(bullet), from, Quaternion.LookRotation(at - from));
        StandIn.Run(0.5f);
    }

    [Fact]
    public void A6_ShotsInjureThenKillTheCreatureIntoARagdollWhoseNodeBecomesFood()
    {
        World();
        GameObject wound = StandIn.MakePrefab(new GameObject("Wound"));
        // Patrol range 0 keeps the creature where the shots aim; the wound prefab is the damage
        // effect whose clone is found on the head after the second shot.
        CAICharacter c = Creature(Vector3.zero, x => { StandIn.Set(x, "fPatroulRange", 0f); x.GetComponent<DamageManager>().pr_DamageEffects = new[] { wound }; });
        StandIn.Run(1);
        // The faction list is kept so its contents can be checked after the death.
        List<Character> faction = AIManager.getInstance().Factions[1];
        Assert.Equal(new Character[] { c }, faction);

        // From 5 in front at torso height; 95 damage leaves 5 health, so health starts at 100.
        Shoot(new Vector3(0, 1, 5), new Vector3(0, 1, 0), 95);
        Assert.Equal(5, c.GetHealth());
        Assert.True(c.GetComponent<Animator>().GetBool("Stun"));
        // Stunned, not dead: IsAlive is false while the creature stays in its faction.
        Assert.False(c.IsAlive());
        Assert.Contains(c, faction);

        // Aimed at the head's centre at height 1.6; the damage is doubled to 60, so health goes
        // from 5 to -55.
        Shoot(new Vector3(0, 1.6f, 5), new Vector3(0, 1.6f, 0.1f), 30);
        Assert.Equal(-55, c.GetHealth());
        // Death empties the faction list this test holds.
        Assert.Empty(faction);
        Assert.False(c.GetComponent<Animator>().enabled);
        Assert.False(c.GetComponent<NavMeshAgent>().enabled);
        // After death the creature sits under the torso object Root, whose Rigidbody the head's
        // CharacterJoint connects to.
        Transform ragdoll = c.transform.parent;
        Assert.Equal("Root", ragdoll.name);
        Assert.NotNull(ragdoll.GetComponent<Rigidbody>());
        Assert.Same(ragdoll.GetComponent<Rigidbody>(), ragdoll.Find("Head").GetComponent<CharacterJoint>().connectedBody);
        Assert.NotNull(ragdoll.Find("Head/Wound(Clone)"));
        // Its AI node becomes a hunger node with no character, so others can feed on the body.
        Assert.Equal(NEEDS.HUNGER, c.GetNode().needType);
        Assert.Null(c.GetNode().character);
    }

    // Killed while turning 2 degrees left since the last physics step; the head's mass is unset.
    [Fact]
    public void A6_RagdollTakesTheBodysTurnAndLimbsKeepTheDefaultMass()
    {
        World();
        CAICharacter c = Creature(Vector3.zero, x => StandIn.Set(x, "fPatroulRange", 0f));
        StandIn.Run(0.5f);
        // The creature is turned 2 degrees to negative y just before death, so the ragdoll's root
        // must spin that way, at between -10 and -0.001 about y.
        c.transform.rotation = Quaternion.Euler(0, -2, 0);
        c.TakeDamage(150);
        StandIn.Run(0.05f);
        Assert.InRange(c.transform.parent.GetComponent<Rigidbody>().angularVelocity.y, -10, -0.001f);
        Assert.Equal(1, c.transform.parent.Find("Head").GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void A5_AggressiveCreatureGrabsThePlayerAndLetsGoAfterGrabTime()
    {
        FirstPersonCharacter player = LoadMain();
        // The creature stands 8 ahead of the player at (30, 0, 38) and is turned 180 degrees to
        // face it; grab time is 2 seconds.
        player.transform.position = new Vector3(30, 1, 30);
        CAICharacter c = Creature(new Vector3(30, 0, 38), x => { StandIn.Set(x, "fGrabTime", 2f); x.GetComponent<AnimationSyncher>().LockToNavmesh = false; });
        c.transform.rotation = Quaternion.Euler(0, 180, 0);

        // Steps for at most 15 seconds, stopping once the player is held.
        for (float t = 0; t < 15 && !player.GetGrabSyncState(); t += Time.deltaTime)
            StandIn.Step();
        Assert.True(player.GetGrabSyncState());
        // The grab costs the player 10 health, from the 300 that D6 finds on a fresh player.
        Assert.Equal(290, player.GetHealth());
        Assert.True(c.GetComponent<Animator>().GetBool("Grab"));

        // At 1.5 s into the grab the player is still held within 1 of the hand; 1 more second, 2.5
        // s in all, passes the 2 s grab time, and the grab is released.
        StandIn.Run(1.5f);
        Assert.True(player.GetGrabSyncState());
        Assert.InRange(Vector3.Distance(player.GetCenterOfMass().position, c.GetUseHand().position), 0, 1);
        StandIn.Run(1);
        Assert.False(player.GetGrabSyncState());
        Assert.False(c.GetComponent<Animator>().GetBool("Grab"));
        Assert.False(c.GetComponent<AnimationSyncher>().GetActive());
    }

    [Fact]
    public void A7_CulledBeyond200AndBackWithinItsNeedsStillRise()
    {
        FirstPersonCharacter player = LoadMain();
        // Explore starts at 0 and rises 1 per second; with a threshold of 1000 it never reaches
        // the threshold during the test.
        CAICharacter c = Creature(new Vector3(0, 0, 230), x => Need(x, NEEDS.EXPLORE, 0, 1, 1000));
        AINeeds needs = c.GetComponent<AINeeds>();
        StandIn.Run(6);
        // After 6 seconds the creature far from the player is inactive and listed as culled.
        Assert.False(c.gameObject.activeSelf);
        Assert.Contains(c, AIManager.getInstance().culledCharacters);
        float culled = needs.GetNeedValue(NEEDS.EXPLORE);

        // A ledge under z 210 gives the player ground there, 20 from the creature.
        Make("Ledge", new Vector3(0, -0.5f, 210), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        player.transform.position = new Vector3(0, 1, 210);
        StandIn.Run(5);
        Assert.True(c.gameObject.activeSelf);
        Assert.Empty(AIManager.getInstance().culledCharacters);
        float back = needs.GetNeedValue(NEEDS.EXPLORE);
        // Over the 5 seconds of the return the need gains at most 6, so culling neither resets it
        // nor runs it far ahead.
        Assert.InRange(back - culled, 0, 6);
        StandIn.Run(3);
        // Once back, it rises at 1 per second again: 3 seconds give between 2.5 and 3.5.
        Assert.InRange(needs.GetNeedValue(NEEDS.EXPLORE) - back, 2.5f, 3.5f);
    }

    [Fact]
    public void A8_MoveToTriggerSendsTheCreatureRunningToItsNode()
    {
        World();
        // IGNORE mode and no patrol keep both creatures standing still until the trigger acts.
        Action<CAICharacter> calm = x => { StandIn.Set(x, "fPatroulRange", 0f); x.Mode = CAICharacter.AIMode.IGNORE; };
        // A faction-2 creature 2 behind; the trigger is set for faction 1, the default faction of
        // c.
        Creature(new Vector3(0, 0, -2), x => { calm(x); StandIn.Set(x, "iFaction", 2); });
        CAICharacter c = Creature(Vector3.zero, calm);
        AINode post = AINode.SpawnNew(new Vector3(6, 0, -6), NEEDS.EXPLORE, 0.5f);
        AIMoveToTrigger trigger = Make("Trigger", new Vector3(0, 0, 2), typeof(AIMoveToTrigger)).GetComponent<AIMoveToTrigger>();
        trigger.Target = post;
        // One use, radius 5 around (0, 0, 2), which reaches both creatures.
        trigger.TriggerLimit = 1;
        trigger.Radius = 5;
        trigger.Faction = 1;

        Assert.InRange(Closest(c, post.transform.position, 10, () => !post), 0, 0.5f);
        Assert.False(post);
        // The creature runs to the post: agent speed 3.5, against the prefab's walking speed of 1.
        Assert.Equal(3.5f, c.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void A9_CreatureCrossesACustomLinkWhichFiresOnUseAndSwitchesOff()
    {
        World();
        CAICharacter c = Creature(Vector3.zero, x => { Need(x, NEEDS.HUNGER, 50, 1); StandIn.Set(x, "fPatroulRange", 0f); });
        AINode food = AINode.SpawnNew(new Vector3(0, 0, 10), NEEDS.HUNGER, 0.5f);
        GameObject gap = new GameObject("Gap");
        CustomNavMeshLink custom = gap.AddComponent<CustomNavMeshLink>();
        OffMeshLink link = gap.GetComponent<OffMeshLink>();
        // The link spans z 3 to 6 on the straight path to the food at z 10, so the walk must cross
        // it.
        link.startTransform = Child(gap.transform, "Start", new Vector3(0, 0, 3));
        link.endTransform = Child(gap.transform, "End", new Vector3(0, 0, 6));
        custom.linkType = OffMeshLinkMoveMethod.LINEAR;
        // Used once: afterwards the link is switched off, which shows as activated being false.
        custom.once = true;
        int used = 0;
        UnityEngine.Events.UnityEvent onUse = new UnityEngine.Events.UnityEvent();
        onUse.AddPersistentListener(() => used++);
        StandIn.Set(custom, "OnUse", onUse);
        // The link is validated and stepped before the creature is toggled, so it is in place for
        // the walk.
        StandIn.Validate(gap);
        StandIn.Step();
        c.gameObject.SetActive(false); // culled and back before the walk
        c.gameObject.SetActive(true);

        bool jumped = false;
        // jumped records whether, on any frame, the movement reports an off-mesh jump while the
        // agent is on the link.
        Closest(c, food.transform.position, 20, () => { jumped |= c.cMovement.bIsOnOffMeshJump && c.GetComponent<NavMeshAgent>().isOnOffMeshLink; return !food; });
        Assert.True(jumped);
        Assert.Equal(1, used);
        Assert.False(link.activated);
        Assert.False(food);
        Assert.False(c.GetComponent<NavMeshAgent>().isOnOffMeshLink);
    }

    [Fact]
    public void A10_SpawnPointSpawnsItsCountWithinTheJitterSentToThePatrolTarget()
    {
        World();
        AINode post = AINode.SpawnNew(new Vector3(0, 0, 20), NEEDS.EXPLORE, 0.5f);
        // One prefab is shared by the spawn points of all seeds.
        GameObject creature = CreaturePrefab();
        HashSet<int> counts = new HashSet<int>();
        // Twenty seeds of Unity's random state: each run spawns 5 give or take a jitter of 2, and
        // across the seeds the counts must reach both 3 and 7.
        for (int seed = 1; seed <= 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            SpawnPoint spawn = Make("SpawnPoint", Vector3.zero, typeof(SpawnPoint)).GetComponent<SpawnPoint>();
            StandIn.Set(spawn, "iSpawns", 5);
            StandIn.Set(spawn, "iSpawnsJitter", 2);
            // 0.2 s between spawns, so even 7 spawns are finished well inside the 3 s run.
            StandIn.Set(spawn, "fSpawnrate_waitTime", 0.2f);
            StandIn.Set(spawn, "rPatroulTarget", post);
            StandIn.Set(spawn, "bRunOnSpawn", true);
            spawn.SpawnableObjects = new[] { creature };

            StandIn.Run(3);
            CAICharacter[] spawned = UnityEngine.Object.FindObjectsOfType<CAICharacter>();
            counts.Add(spawned.Length);
            foreach (CAICharacter c in spawned)
            {
                // Every creature is sent to the post and runs there, at agent speed 3.5.
                Assert.InRange(Flat(c.GetComponent<NavMeshAgent>().destination, post.transform.position), 0, 0.01f);
                Assert.Equal(3.5f, c.GetComponent<NavMeshAgent>().speed);
                // Unity carries out Destroy at the end of the frame, so the step after destroying
                // the creatures and the spawn point clears them before the next seed counts.
                UnityEngine.Object.Destroy(c.gameObject);
            }
            UnityEngine.Object.Destroy(spawn.gameObject);
            StandIn.Step();
        }
        Assert.Equal(3, counts.Min());
        Assert.Equal(7, counts.Max());

        GameObject rock = StandIn.MakePrefab(new GameObject("Rock"));
        SpawnPoint rocks = Make("Rocks", new Vector3(-30, 0, 0), typeof(SpawnPoint)).GetComponent<SpawnPoint>();
        StandIn.Set(rocks, "iSpawns", 3);
        rocks.SpawnableObjects = new[] { rock };
        StandIn.Step();
        // The spawn point is switched off and on while its timer runs; after 1 s exactly one rock
        // exists.
        rocks.SetActivated(false);
        rocks.SetActivated(true); // the running timer goes on; no second one
        StandIn.Run(1);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Rock(Clone)");

        DecoSpawner deco = Make("Deco", Vector3.zero, typeof(DecoSpawner)).GetComponent<DecoSpawner>();
        StandIn.Set(deco, "SpawnableObjects", new List<GameObject> { rock });
        // Four copies within radius 3 of (30, 0, 30), placed in a single step.
        StandIn.Set(deco, "amount", 4f);
        StandIn.Set(deco, "center", new Vector3(30, 0, 30));
        StandIn.Set(deco, "radius", 3f);
        StandIn.Step();
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Rock(Clone)" && Vector3.Distance(t.position, new Vector3(30, 0, 30)) <= 3));
    }

    [Fact]
    public void A5_GrabbedCreatureIsReleasedAfterGrabTime()
    {
        World();
        CAICharacter c = Creature(Vector3.zero, x => { StandIn.Set(x, "fGrabTime", 2f); StandIn.Set(x, "fPatroulRange", 0f); });
        // The prey stands 3 ahead in faction 2, without a grab attack of its own, and is turned to
        // face c.
        CAICharacter prey = Creature(new Vector3(0, 0, 3), x => { StandIn.Set(x, "iFaction", 2); x.bHasGrabAttack = false; StandIn.Set(x, "fPatroulRange", 0f); });
        prey.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Turned on with no points set, as the grab rig does, the link ends at the next physics step.
        c.GetComponent<AnimationSyncher>().SetActive(true);
        StandIn.Step(2);
        Assert.False(c.GetComponent<AnimationSyncher>().GetActive());

        for (float t = 0; t < 10 && !prey.GetGrabSyncState(); t += Time.deltaTime)
            StandIn.Step();
        Assert.True(prey.GetGrabSyncState());
        // While held, the prey's agent radius is 0; after release it is back to 0.5.
        Assert.Equal(0, prey.GetComponent<NavMeshAgent>().radius);
        // 2.5 s passes the 2 s grab time.
        StandIn.Run(2.5f);
        Assert.False(prey.GetGrabSyncState());
        Assert.False(prey.GetComponent<Animator>().GetBool("Grabbed"));
        Assert.Equal(0.5f, prey.GetComponent<NavMeshAgent>().radius);
    }

    // The chase is dropped for the sound, and the prey jumping away (a checkpoint return) does not
    // pull the creature back.
    [Fact]
    public void A4_DistractionEndsAChaseForGood()
    {
        FirstPersonCharacter player = LoadMain();
        // No grab attack, so the chase cannot end in a grab; the creature is turned 180 degrees to
        // face the player.
        CAICharacter c = Creature(new Vector3(0, 0, 15), x => x.bHasGrabAttack = false);
        c.transform.rotation = Quaternion.Euler(0, 180, 0);
        StandIn.Run(2);
        Assert.Same(player, c.GetTargetCharacter());

        GameObject gun = new GameObject("Shot");
        gun.SetActive(false);
        // A distract sound 1 to the creature's side with its default range, made on activation.
        gun.transform.position = c.transform.position + Vector3.right;
        gun.AddComponent<AISoundOnAwake>().m_soundtype = SOUNDTYPE.FORCEDISTRACT;
        gun.SetActive(true);
        StandIn.Run(1);
        // The player moves 20 to the side after the sound; the creature must not take it up again.
        player.transform.position += new Vector3(20, 0, 0);
        StandIn.Run(1);
        Assert.Null(c.GetTargetCharacter());
        // The creature's destination stays at least 5 from the player's new place.
        Assert.InRange(Flat(c.GetComponent<NavMeshAgent>().destination, player.transform.position), 5, 100);
    }

    [Fact]
    public void A3_PerceptionRemembersNodesInRangeViewAndSightAndTracksEnemyAndAlly()
    {
        World();
        Action<CAICharacter> stay = x => StandIn.Set(x, "fPatroulRange", 0f);
        CAICharacter c = Creature(Vector3.zero, stay);
        // The creature faces +z: seen is about 8 ahead, behind is 8 to its rear, and far is 25
        // ahead, beyond its range.
        AINode seen = AINode.SpawnNew(new Vector3(2, 0, 8), NEEDS.HUNGER, 0.5f);
        AINode behind = AINode.SpawnNew(new Vector3(0, 0, -8), NEEDS.HUNGER, 0.5f);
        AINode far = AINode.SpawnNew(new Vector3(0, 0, 25), NEEDS.HUNGER, 0.5f);
        AINode hidden = AINode.SpawnNew(new Vector3(-5, 0, 8), NEEDS.HUNGER, 0.5f);
        // The wall spans x -7 to -3 and y -0.5 to 2.5 at about z 6, across the line from the
        // creature's head to the hidden node but clear of the line to the enemy at x -3.
        Make("Wall", new Vector3(-5, 1, 6), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(4, 3, 0.5f);
        CAICharacter ally = Creature(new Vector3(3, 0, 12), stay);
        CAICharacter enemy = Creature(new Vector3(-3, 0, 12), x => { stay(x); StandIn.Set(x, "iFaction", 2); });
        StandIn.Run(1.5f);

        AIPerception eyes = c.GetComponent<AIPerception>();
        Assert.NotNull(eyes.GetNodeInMemory(seen));
        Assert.Null(eyes.GetNodeInMemory(behind));
        Assert.Null(eyes.GetNodeInMemory(far));
        Assert.Null(eyes.GetNodeInMemory(hidden));
        Assert.Same(ally, eyes.ClosestAlly.node.character);
        Assert.Same(enemy, eyes.ClosestEnemy.node.character);
        // The seen enemy becomes the target; the cast picks the AINode overload, and passing null
        // clears the target.
        Assert.Same(enemy, c.GetTargetCharacter());
        c.SetTarget((AINode)null);
        Assert.Null(c.GetTargetCharacter());
    }

    [Fact]
    public void A11_WalkFeedsTheAnimatorFootstepsLockEachLegAndTheVoiceCrossfades()
    {
        World();
        GameObject step = new GameObject("Step", typeof(AudioSource), typeof(SmartAudio));
        // A clip of 44100 samples at 44100 Hz, one second long.
        step.GetComponent<AudioSource>().clip = AudioClip.Create("Step", 44100, 1, 44100, false);
        SmartAudio footsteps = StandIn.MakePrefab(step).GetComponent<SmartAudio>();
        CAICharacter c = Creature(Vector3.zero, x =>
        {
            Need(x, NEEDS.HUNGER, 50, 1);
            StandIn.Set(x, "fPatroulRange", 0f);
            // Two legs, at x -0.4 and 0.4.
            StandIn.Set(x.GetComponent<CAIAnimation>(), "LegIKs", new[] { Leg(x.transform, -0.4f), Leg(x.transform, 0.4f) });
            StandIn.Set(x.GetComponent<CAIAnimation>(), "Footsteps", footsteps);
        });
        // Food ahead and to the right makes the creature walk and turn.
        AINode.SpawnNew(new Vector3(4, 0, 12), NEEDS.HUNGER, 0.5f);
        Animator animator = c.GetComponent<Animator>();
        // Two OnFootstep events on Speed, with arguments 0 and 1; after 2 s both legs must be
        // locked and at least two footstep sounds exist.
        animator.AddEvent("Speed", 0.2f, "OnFootstep", 0);
        animator.AddEvent("Speed", 0.4f, "OnFootstep", 1);
        StandIn.Run(2);

        Assert.InRange(animator.GetFloat("Speed"), 0.3f, 1);
        Assert.InRange(animator.GetFloat("TurnAngle"), 0.15f, 0.25f);
        Assert.InRange(animator.GetFloat("AngleX"), 0.15f, 0.17f); // only the start value of 0.5 fading: the level food adds no pitch
        Assert.All(c.GetComponentsInChildren<LegIK>(), leg => Assert.True(leg.bLocked));
        Assert.InRange(UnityEngine.Object.FindObjectsOfType<SmartAudio>().Count(s => Mathf.Abs(s.transform.position.y - 0.9f) < 0.01f), 2, 20);

        AudioClip growl = AudioClip.Create("Growl", 88200, 1, 44100, false), roar = AudioClip.Create("Roar", 88200, 1, 44100, false);
        AudioSource[] voice = c.GetComponentInChildren<AudioFader>().GetComponents<AudioSource>();
        // The growl is started through the animation, then the roar goes straight to the fader;
        // after 0.5 s the first source has faded almost out and the second almost fully in.
        c.cAnimation.PlaySound(growl);
        c.GetComponentInChildren<AudioFader>().PlayClip(roar, false);
        StandIn.Run(0.5f);
        Assert.True(voice[0].clip == growl && voice[0].isPlaying && voice[0].volume < 0.05f);
        Assert.True(voice[1].clip == roar && voice[1].isPlaying && voice[1].volume > 0.95f);
    }
}
