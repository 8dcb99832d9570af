/*
 * Tests the level's interactive objects and triggers: doors, gates, elevators, breaker boxes,
 * scripted screens, ambient areas, light culling, timers, followers and terrain material lookup.
 * Each test builds its objects by hand with Make and a few local helpers, sets private fields
 * through StandIn.Set, then runs frames or timed spans and checks transforms, physics and
 * UnityEvent counts. Tests of saved state register a prefab with SaveManager, instantiate it away
 * from the scene's own objects, and quicksave and reload with F5 and F9. After a reload they
 * search for the object again, because their old reference is not expected to be the loaded one.
 */
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Level objects and triggers.</summary>
public class LevelTests : SceneTest
{
    // A trigger box of the given component, as a level designer places one.
    static T Trigger<T>(Vector3 position, float size = 2) where T : Component
    {
        // The BoxCollider is made a trigger and scaled to size in each axis. The default size of 2
        // spans one unit either side of position.
        GameObject go = Make(typeof(T).Name, position, typeof(BoxCollider), typeof(T));
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        return go.GetComponent<T>();
    }

    // A weightless box body with a tag, moved by the test.
    static Rigidbody Body(string tag, Vector3 position)
    {
        GameObject go = Make(tag, position, typeof(Rigidbody), typeof(BoxCollider));
        go.tag = tag;
        // With gravity off the body stays where the test puts it, so only the scripts under test
        // move it.
        go.GetComponent<Rigidbody>().useGravity = false;
        return go.GetComponent<Rigidbody>();
    }

    static AudioSource Sound(GameObject go)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // A 1 s mono clip at 44100 Hz, so the source has something to play.
        source.clip = AudioClip.Create("clip", 44100, 1, 44100, false);
        return source;
    }

    static void Near(Color expected, Color actual)
    {
        // Sums the absolute red, green and blue differences and ignores alpha. A total under 0.05
        // passes, so fades must have almost settled.
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.05f, expected + " != " + actual);
    }

    [Fact]
    public void L1_DoorUseTwiceSwingsTheLeafBackWithItsLinkAndBlocker()
    {
        GameObject door = Make("Door", Vector3.zero);
        GameObject leaf = Make("Leaf", Vector3.zero);
        leaf.transform.SetParent(door.transform);
        // The leaf starts at yaw 180, matching the blocker's yaw set below, so before any use the
        // blocker sees the leaf in place and keeps its obstacle on.
        leaf.transform.eulerAngles = new Vector3(0, 180, 0);
        OffMeshLink link = door.AddComponent<OffMeshLink>();
        link.activated = false;
        Door d = door.AddComponent<Door>();
        StandIn.Set(d, "fSpeed", 90f);
        StandIn.Set(d, "animatedObj", leaf.transform);
        StandIn.Set(d, "NavLink", link);
        NavBlocker blocker = Make("Blocker", Vector3.zero, typeof(NavBlocker)).GetComponent<NavBlocker>();
        blocker.transform.eulerAngles = new Vector3(0, 180, 0);
        StandIn.Set(blocker, "ref_BlockingObject", leaf.transform);
        StandIn.Set(blocker, "RotThreshold", 5f);
        NavMeshObstacle obstacle = blocker.GetComponent<NavMeshObstacle>();
        StandIn.Step();
        Assert.True(obstacle.enabled);

        // The null cast chooses the Use(Character) overload. Used once, the door swings the leaf
        // to about yaw 90, activates the nav link, and the blocker drops its obstacle once the
        // leaf is more than its 5 degree threshold away.
        d.Use((Character)null);
        StandIn.Run(2);
        Assert.InRange(leaf.transform.eulerAngles.y, 88f, 90.01f);
        Assert.True(link.activated);
        Assert.False(obstacle.enabled);

        // A second use swings the leaf back to 180. The range allows for eulerAngles wrapping into
        // 0 to 360.
        d.Use((Character)null);
        StandIn.Run(2);
        Assert.InRange(leaf.transform.eulerAngles.y, 179.99f, 182f);
        Assert.False(link.activated);
        Assert.True(obstacle.enabled);
    }

    [Fact]
    public void L2_PhysicsDoorOpensOnlyForACutter()
    {
        Rigidbody leaf = Make("Leaf", new Vector3(0, 1, 0), typeof(Rigidbody)).GetComponent<Rigidbody>();
        GameObject door = Make("PhysicsDoor", Vector3.zero, typeof(HingeJoint));
        door.GetComponent<HingeJoint>().connectedBody = leaf;
        PhysicsDoor pd = door.AddComponent<PhysicsDoor>();
        GameObject chain = new GameObject("Chain"), sign = new GameObject("Sign");
        // The sign starts hidden and the padlock kinematic, so unlocking has visible effects to
        // check: the chain hidden, the sign shown, the padlock falling and the door leaf freed.
        sign.SetActive(false);
        Rigidbody padlock = Make("Padlock", new Vector3(0, 1, 1), typeof(Rigidbody)).GetComponent<Rigidbody>();
        padlock.isKinematic = true;
        GameObject clank = new GameObject("Clank");
        Sound(clank);
        clank.AddComponent<SmartAudio>();
        StandIn.Set(pd, "UseSound", StandIn.MakePrefab(clank).GetComponent<SmartAudio>());
        StandIn.Set(pd, "bLocked", true);
        StandIn.Set(pd, "HideOnUnlock", chain);
        StandIn.Set(pd, "ActivateOnUnlock", sign);
        StandIn.Set(pd, "LooseOnUnlock", padlock);
        StandIn.Validate(door);
        GameObject cutter = new GameObject("Tool");
        // The tool object stays inactive, so the ToolPickup only serves as the argument to Use.
        cutter.SetActive(false);
        ToolPickup tool = cutter.AddComponent<ToolPickup>();
        StandIn.Step();
        Assert.True(leaf.isKinematic);
        Assert.False(pd.IsUsable());

        // A shovel leaves the door locked. Only the cutter unlocks it and plays the use sound,
        // which is found as a SmartAudio under the door.
        tool.ToolType = TOOLTYPE.SHOVEL;
        pd.Use(tool);
        Assert.True(leaf.isKinematic);

        tool.ToolType = TOOLTYPE.CUTTER;
        pd.Use(tool);
        StandIn.Step();
        Assert.False(leaf.isKinematic);
        Assert.False(padlock.isKinematic);
        Assert.False(chain.activeSelf);
        Assert.True(sign.activeSelf);
        Assert.True(door.GetComponentInChildren<SmartAudio>().audioSource.isPlaying);
    }

    [Fact]
    public void L3_ElevatorCyclesToItsNextTargetAndKeepsItThroughSaveAndLoad()
    {
        LoadMain();
        GameObject e = new GameObject("Elevator");
        Elevator elevator = e.AddComponent<Elevator>();
        GameObject platform = new GameObject("Platform");
        platform.transform.SetParent(e.transform, false);
        StandIn.Set(elevator, "Platform", platform.transform);
        StandIn.Set(elevator, "SoundLoop", Sound(platform));
        // Two targets 3 units apart at speed 3. The elevator only needs to be enabled while moving
        // and is off when idle.
        StandIn.Set(elevator, "Targets", new Vector3[] { Vector3.zero, new Vector3(0, 3, 0) });
        StandIn.Set(elevator, "Speed", 3f);
        GameObject prefab = StandIn.MakePrefab(e);
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<Elevator>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        // The elevator is placed at x 20 so it stays clear of the main scene's own objects.
        elevator = Object.Instantiate(prefab, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<Elevator>();
        AudioSource loop = elevator.GetComponentInChildren<AudioSource>();
        StandIn.Step(2);
        Assert.False(elevator.enabled);

        // While moving, the loop plays with volume above 0. Once the platform reaches y 3, the
        // elevator and its loop source are both disabled.
        elevator.CycleTargets();
        StandIn.Run(0.3f);
        Assert.True(loop.isPlaying && loop.loop && loop.volume > 0);
        StandIn.Run(1.5f);
        Vector3 top = loop.transform.position;
        Assert.InRange(top.y, 2.9f, 3f);
        Assert.False(elevator.enabled);
        Assert.False(loop.enabled);

        // The save is taken at the top. The elevator is then sent back down, and loading must put
        // the platform child back at the top.
        Press(KeyCode.F5);
        elevator.CycleTargets();
        StandIn.Run(1.5f);
        Assert.InRange(loop.transform.position.y, 0f, 0.1f);
        Press(KeyCode.F9);
        elevator = Object.FindObjectOfType<Elevator>();
        StandIn.Run(1);
        Assert.Equal(top, elevator.transform.GetChild(0).position);
    }

    // A group of two breaker boxes under one object, each showing both progress lights.
    static BreakerBoxGroup Breakers(Material red, Material green)
    {
        GameObject g = new GameObject("Group");
        // The group stays inactive until the caller activates it, so both boxes and the shared
        // light array are wired before the group wakes.
        g.SetActive(false);
        BreakerBoxGroup group = g.AddComponent<BreakerBoxGroup>();
        group.Group = new BreakerBox[2];
        Renderer[] progress = new Renderer[2];
        for (int i = 0; i < 2; i++)
        {
            progress[i] = Make("Progress" + i, Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            progress[i].transform.SetParent(g.transform);
            BreakerBox box = group.Group[i] = Make("Box" + i, Vector3.zero, typeof(MeshRenderer), typeof(BreakerBox)).GetComponent<BreakerBox>();
            box.transform.SetParent(g.transform);
            box.ParentGroup = group;
            box.ReadyLight = box.GetComponent<MeshRenderer>();
            // Both boxes share the same progress light array, so each box can set every progress
            // light.
            box.ProgressLights = progress;
            box.RedLightMaterial = red;
            box.GreenLightMaterial = green;
        }
        return group;
    }

    [Fact]
    public void L4_BreakerBoxesFireFirstReadyOnceAndAllReadyAtTheLast()
    {
        Material red = new Material((Shader)null), green = new Material((Shader)null);
        BreakerBoxGroup group = Breakers(red, green);
        Renderer[] progress = group.Group[0].ProgressLights;
        int any = 0, first = 0, all = 0;
        group.OnUseAny.AddPersistentListener(() => any++);
        group.OnFirstReady.AddPersistentListener(() => first++);
        group.OnAllReady.AddPersistentListener(() => all++);
        group.gameObject.SetActive(true);
        // On activation every light shows the red material.
        Assert.Same(red, group.Group[0].ReadyLight.sharedMaterial);
        Assert.Same(red, progress[1].sharedMaterial);

        // Using an activated box again changes nothing: OnUseAny and OnFirstReady stay at 1. After
        // one box, the first progress light is green and the second still red.
        group.Group[0].Use((Character)null);
        group.Group[0].Use((Character)null);
        Assert.Equal((1, 1, 0), (any, first, all));
        Assert.Same(green, group.Group[0].ReadyLight.sharedMaterial);
        Assert.Same(green, progress[0].sharedMaterial);
        Assert.Same(red, progress[1].sharedMaterial);

        // The second box fires OnUseAny a second time and OnAllReady once, and OnFirstReady stays
        // at 1.
        group.Group[1].Use((Character)null);
        Assert.Equal((2, 1, 1), (any, first, all));
        Assert.Same(green, progress[1].sharedMaterial);
    }

    [Fact]
    public void L4_BreakerBoxGroupKeepsItsBoxesThroughSaveAndLoad()
    {
        LoadMain();
        Material red = new Material((Shader)null), green = new Material((Shader)null);
        GameObject prefab = StandIn.MakePrefab(Breakers(red, green).gameObject);
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<BreakerBoxGroup>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        BreakerBoxGroup group = Object.Instantiate(prefab, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<BreakerBoxGroup>();
        group.Group[0].Use((Character)null);
        // The save holds box 0 on and box 1 off. Loading must undo the later use of box 1, restore
        // the lights from that state, and leave exactly one group.
        Press(KeyCode.F5);
        group.Group[1].Use((Character)null);
        Press(KeyCode.F9);

        group = Assert.Single(Object.FindObjectsOfType<BreakerBoxGroup>());
        Assert.True(group.Group[0].Activated);
        Assert.False(group.Group[1].Activated);
        Assert.Same(green, group.Group[0].ReadyLight.sharedMaterial);
        Assert.Same(red, group.Group[1].ReadyLight.sharedMaterial);
        Assert.Same(red, group.Group[1].ProgressLights[1].sharedMaterial);
    }

    [Fact]
    public void L5_MoverButtonMovesItsTargetToTheNextWaypoint()
    {
        Rigidbody cart = Body("Untagged", Vector3.zero);
        Transform a = Make("A", Vector3.zero).transform, b = Make("B", new Vector3(3, 0, 0)).transform;
        MoverButton button = Make("Button", new Vector3(0, 0, -2), typeof(MoverButton)).GetComponent<MoverButton>();
        StandIn.Set(button, "TargetObject", cart);
        StandIn.Set(button, "TargetTransforms", new Transform[] { a, b });
        StandIn.Run(1);
        // The cart stays at the first waypoint until the button is used.
        Assert.Equal(0, cart.position.x, 1);

        // Each use moves the cart on to the next waypoint and then wraps: 0 to 3, then back to 0.
        button.Use((Character)null);
        StandIn.Run(6);
        Assert.Equal(3, cart.position.x, 1);

        button.Use((Character)null);
        StandIn.Run(6);
        Assert.Equal(0, cart.position.x, 1);
    }

    // A gate on a floor, lifted against a lintel 2 units above it.
    static VerticalGate Gate(Vector3 at, bool prefab = false)
    {
        // The floor top is at y 0 and the lintel bottom at y 4. The 2-unit-tall gate rests at y 1
        // with its top at 2, and lifted to y 3 its top meets the lintel.
        Make("Floor", at + new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        Make("Lintel", at + new Vector3(0, 4.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        GameObject gate = Make("Gate", Vector3.zero, typeof(Rigidbody), typeof(BoxCollider));
        gate.GetComponent<BoxCollider>().size = new Vector3(4, 2, 0.2f);
        VerticalGate vg = gate.AddComponent<VerticalGate>();
        vg.NavObstacle = gate.AddComponent<NavMeshObstacle>();
        if (prefab)
        {
            SaveManager.Instance.RegisteredPrefabs.Add(StandIn.MakePrefab(gate).GetComponent<VerticalGate>());
            StandIn.Validate(SaveManager.Instance.gameObject);
            // The scene gate is instantiated, so the copy is the instance under test.
            vg = Object.Instantiate(gate).GetComponent<VerticalGate>();
        }
        vg.transform.position = at + Vector3.up;
        // 0.5 s lets the gate settle on the floor before the test starts.
        StandIn.Run(0.5f);
        return vg;
    }

    [Fact]
    public void L6_VerticalGateLiftsAfterTheDelayAndFallsWhenClosed()
    {
        VerticalGate vg = Gate(Vector3.zero);
        // At 0.5 s after ToggleOpen the gate has not moved and still blocks navigation. By 1 s it
        // is up at y 3 with its obstacle off.
        vg.ToggleOpen();
        StandIn.Run(0.5f);
        Assert.Equal(1, vg.transform.position.y, 1);
        Assert.True(vg.NavObstacle.enabled);
        StandIn.Run(0.5f);
        Assert.Equal(3, vg.transform.position.y, 1);
        Assert.False(vg.NavObstacle.enabled);

        // Closing turns the obstacle back on at once, before the gate falls back to y 1.
        vg.ToggleOpen();
        Assert.True(vg.NavObstacle.enabled);
        StandIn.Run(1.5f);
        Assert.Equal(1, vg.transform.position.y, 1);
    }

    [Fact]
    public void L6_AnOpenGateIsSavedAndLoadedOpen()
    {
        LoadMain();
        VerticalGate vg = Gate(new Vector3(20, 0, 0), true);
        vg.SetOpenGate(true);
        StandIn.Run(1);
        Press(KeyCode.F5);
        // The gate is closed after the save, so the load must bring back the open state and lift
        // the gate again.
        vg.SetOpenGate(false);
        StandIn.Run(1.5f);
        Press(KeyCode.F9);

        vg = Assert.Single(Object.FindObjectsOfType<VerticalGate>());
        Assert.True(vg.bOpen);
        StandIn.Run(1.5f);
        Assert.Equal(3, vg.transform.position.y, 1);
        Assert.False(vg.NavObstacle.enabled);
    }

    [Fact]
    public void L7_PCScreenTypesItsSequencesWithWaitClearTriggerAndSlowtype()
    {
        GameObject pc = new GameObject("PC");
        PCScreen screen = pc.AddComponent<PCScreen>();
        screen.text = pc.AddComponent<TMPro.TextMeshPro>();
        // Entries starting with # are commands, and the rest are typed as lines. The success
        // sequence types "one", waits, clears, types "two" and fires the trigger event.
        screen.SucessSequence = new[] { "one", "#wait2", "#clear", "two", "#trigger" };
        screen.FailSequence = new[] { "#slowtypeno" };
        int triggered = 0;
        screen.onTrigger.AddPersistentListener(() => triggered++);
        StandIn.Step();

        screen.Use();
        // Timeline: "one" by 2 s, cleared by 2.7 s, "two" by 3.2 s, and the trigger fires between
        // 3.2 and 3.7 s.
        StandIn.Run(2);
        Assert.Equal("one\n", screen.text.text);
        StandIn.Run(0.7f);
        Assert.Equal("", screen.text.text);
        StandIn.Run(0.5f);
        Assert.Equal("two\n", screen.text.text);
        Assert.Equal(0, triggered);
        StandIn.Run(0.5f);
        Assert.Equal(1, triggered);

        // Deactivated, Use runs the fail sequence. It types "no" after the existing text one
        // character at a time: "n" at once, "no" by 0.5 s, then the newline.
        screen.SetActivated(false);
        screen.Use();
        StandIn.Step();
        Assert.Equal("two\nn", screen.text.text);
        StandIn.Run(0.5f);
        Assert.Equal("two\nno", screen.text.text);
        StandIn.Run(0.4f);
        Assert.Equal("two\nno\n", screen.text.text);
    }

    [Fact]
    public void L8_MedkitHealsOnlyAHurtPlayerAndIsConsumed()
    {
        FirstPersonCharacter player = LoadMain();
        Medkit medkit = Object.FindObjectOfType<Medkit>();
        // At full health of 300 the medkit does nothing and stays in the scene.
        medkit.Use(player);
        StandIn.Step();
        Assert.Equal(300, player.Health);
        Assert.NotNull(Object.FindObjectOfType<Medkit>());

        // 300 - 100 = 200. The medkit brings the player to 250 and is then destroyed.
        player.TakeDamage(100);
        medkit.Use(player);
        StandIn.Step();
        Assert.Equal(250, player.Health);
        Assert.Null(Object.FindObjectOfType<Medkit>());
    }

    [Fact]
    public void L9_UsableObjectFiresWhileActivatedAndAChildForwardsUse()
    {
        GameObject lever = new GameObject("Lever");
        AudioSource click = Sound(lever);
        click.playOnAwake = false;
        UsableObject usable = lever.AddComponent<UsableObject>();
        StandIn.Validate(lever);
        usableChild handle = Make("Handle", Vector3.zero, typeof(usableChild)).GetComponent<usableChild>();
        // The handle's parent field points at the lever, so Use on the handle reaches the lever's
        // UsableObject.
        StandIn.Set(handle, "parent", lever.transform);
        int used = 0;
        usable.onUse.AddPersistentListener(() => used++);
        StandIn.Step();

        handle.Use((Character)null);
        Assert.Equal(1, used);
        Assert.True(click.isPlaying);
        Assert.True(handle.IsUsable());

        click.Stop();
        // Deactivated, the lever stops firing onUse but still plays its click.
        usable.SetActivated(false);
        handle.Use((Character)null);
        Assert.Equal(1, used);
        Assert.True(click.isPlaying);
    }

    [Fact]
    public void L10_GenericTriggerFiresPerRepeatLimitForItsTagsAndIsSaved()
    {
        LoadMain();
        GenericTrigger t = Trigger<GenericTrigger>(Vector3.zero);
        t.RepeatLimit = 2;
        t.IncludeTags = new[] { "Player" };
        int entered = 0;
        t.onEnter.AddPersistentListener(() => entered++);
        GameObject prefab = StandIn.MakePrefab(t.gameObject);
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<GenericTrigger>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        // The trigger sits at x 20 away from the scene. Bodies start 5 units outside it, so moving
        // them onto at is a fresh entry.
        Vector3 at = new Vector3(20, 1, 0), outside = new Vector3(20, 1, 5);
        Object.Instantiate(prefab, at, Quaternion.identity);
        Rigidbody crate = Body("Untagged", outside), body = Body("Player", outside);

        // The untagged crate does not fire, because only tags in IncludeTags count.
        crate.transform.position = at;
        StandIn.Step(2);
        Assert.Equal(0, entered);
        body.transform.position = at;
        StandIn.Step(2);
        Assert.Equal(1, entered);
        // The player body leaves before the save so it can enter again after the load. The loaded
        // trigger keeps the 1 remaining use and its collider size of 2.
        body.transform.position = outside;
        Press(KeyCode.F5);
        Press(KeyCode.F9);
        Assert.Equal(1, Object.FindObjectOfType<GenericTrigger>().RepeatLimit);
        Assert.Equal(Vector3.one * 2, Object.FindObjectOfType<GenericTrigger>().GetComponent<BoxCollider>().size);

        // The second entry uses the last repeat, and the trigger is then destroyed.
        body.transform.position = at;
        StandIn.Step(2);
        Assert.Equal(2, entered);
        Assert.Null(Object.FindObjectOfType<GenericTrigger>());
    }

    [Fact]
    public void L11_EnablerLookAtAndWarningTriggersReactToThePlayer()
    {
        FirstPersonCharacter player = LoadMain();
        StandIn.Run(1);
        GameObject hidden = new GameObject("Hidden");
        hidden.SetActive(false);
        // Entering the enabler trigger activates the object it holds.
        Trigger<EnablerTrigger>(new Vector3(20, 1, 0), 4).EnableThisObject = hidden;
        LookAtTrigger look = Trigger<LookAtTrigger>(new Vector3(30, 1, 0), 4);
        look.LookAtTarget = Make("Target", new Vector3(30, 1.7f, -10)).transform;
        int looked = 0;
        look.OnLookAt.AddPersistentListener(() => looked++);
        WarningTrigger warn = Trigger<WarningTrigger>(new Vector3(40, 1, 0), 4);
        warn.Header = "Careful";

        player.transform.position = new Vector3(20, 1, 0);
        StandIn.Step(2);
        Assert.True(hidden.activeSelf);

        player.transform.position = new Vector3(30, 1, 0);
        StandIn.Run(0.2f);
        Assert.Equal(0, looked);
        // The look trigger does not fire with the target at z -10, but fires within 0.2 s after
        // the target moves to z +10 with the player still inside.
        look.LookAtTarget.position = new Vector3(30, 1.7f, 10);
        StandIn.Run(0.2f);
        Assert.Equal(1, looked);

        // Entering the warning trigger pauses time and shows the popup with its header. Cancel
        // closes it. Leaving and entering again does not pause a second time.
        player.transform.position = new Vector3(40, 1, 0);
        StandIn.Step(2);
        Assert.Equal(0, Time.timeScale);
        WarningMessage popup = GameManager.getInstance().rCanvasManager.ref_warningMessage;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Careful", popup.transform.Find("Header").GetComponent<UnityEngine.UI.Text>().text);
        Press("Cancel");
        player.transform.position = new Vector3(50, 1, 0);
        StandIn.Step(2);
        player.transform.position = new Vector3(40, 1, 0);
        StandIn.Step(2);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void L12_LeavingANestedAmbientAreaReturnsToTheOuterOne()
    {
        LoadMain();
        // A body of its own: the player's Player-tagged AINode sphere would enter and leave too.
        Rigidbody player = Body("Player", new Vector3(30, 0, 20));
        Color std = RenderSettings.ambientLight;
        // The manager has an AudioSource here, unlike the next test.
        new GameObject("Ambient", typeof(AudioSource), typeof(AmbientManager));
        // Area a spans x 15 to 25 and b spans x 19 to 21, both centred at x 20. Fade speed 25 lets
        // each colour settle within 0.5 s.
        AmbientArea a = Trigger<AmbientArea>(new Vector3(20, 1, 20), 10), b = Trigger<AmbientArea>(new Vector3(20, 1, 20), 2);
        a.AreaAmbientColor = Color.red;
        b.AreaAmbientColor = Color.green;
        a.AmbientFadeSpeed = b.AmbientFadeSpeed = 25;
        // The outer area's sound, as the scene holds it: play on awake and looping.
        a.gameObject.SetActive(false);
        AudioSource music = Sound(a.gameObject);
        music.loop = true;
        a.gameObject.SetActive(true);
        StandIn.Step();
        Assert.False(music.isPlaying);

        // x 17 is inside a only and gives red, and a's music starts. x 20 is inside both areas and
        // the inner b's green wins. Back at 17 gives red again, and at 30 the scene's starting
        // ambient colour returns.
        player.transform.position = new Vector3(17, 0, 20);
        StandIn.Run(0.5f);
        Near(Color.red, RenderSettings.ambientLight);
        Assert.True(music.isPlaying);
        player.transform.position = new Vector3(20, 0, 20);
        StandIn.Run(0.5f);
        Near(Color.green, RenderSettings.ambientLight);
        player.transform.position = new Vector3(17, 0, 20);
        StandIn.Run(0.5f);
        Near(Color.red, RenderSettings.ambientLight);
        player.transform.position = new Vector3(30, 0, 20);
        StandIn.Run(0.5f);
        Near(std, RenderSettings.ambientLight);
    }

    [Fact]
    public void L12_LeavingAnOverlappedAreaKeepsTheOtherAndASilentManagerKeepsTheDefaults()
    {
        LoadMain();
        Rigidbody player = Body("Player", new Vector3(40, 0, 20));
        Color std = RenderSettings.ambientLight;
        new GameObject("Ambient", typeof(AmbientManager));
        // Area a spans x 15 to 25 and c spans x 23 to 33, so x 24 is in both.
        AmbientArea a = Trigger<AmbientArea>(new Vector3(20, 1, 20), 10), c = Trigger<AmbientArea>(new Vector3(28, 1, 20), 10);
        a.AreaAmbientColor = Color.red;
        c.AreaAmbientColor = Color.blue;
        a.AmbientFadeSpeed = c.AmbientFadeSpeed = 25;
        StandIn.Step();

        // The body moves through a alone, then the overlap, then c alone. Leaving a while still in
        // c keeps c's blue, and leaving c restores the starting colour.
        foreach (float x in new[] { 18f, 24f, 30f })
        {
            player.transform.position = new Vector3(x, 0, 20);
            StandIn.Run(0.5f);
        }
        Near(Color.blue, RenderSettings.ambientLight);
        player.transform.position = new Vector3(40, 0, 20);
        StandIn.Run(0.5f);
        Near(std, RenderSettings.ambientLight);
    }

    [Fact]
    public void L13_LightCullingLightsOnlyWithThePlayerInsideAndBlinkingLightToggles()
    {
        GameObject lamp = new GameObject("Lamp");
        lamp.SetActive(false);
        Light light = lamp.AddComponent<Light>();
        light.range = 2;
        lamp.AddComponent<LightCulling>();
        StandIn.Validate(lamp);
        lamp.SetActive(true);
        // The culling sphere's radius is twice the light's range: 2 gives 4.
        Assert.Equal(4, lamp.GetComponent<SphereCollider>().radius);
        // At x 10 the body is outside the radius-4 sphere and at x 3 inside it. The light is on
        // only while the Player-tagged body is inside.
        Rigidbody player = Body("Player", new Vector3(10, 0, 0));
        StandIn.Step(2);
        Assert.False(light.enabled);
        player.transform.position = new Vector3(3, 0, 0);
        StandIn.Step(2);
        Assert.True(light.enabled);
        player.transform.position = new Vector3(10, 0, 0);
        StandIn.Step(2);
        Assert.False(light.enabled);

        GameObject blinker = new GameObject("Blinker", typeof(Light));
        AudioSource buzz = Sound(blinker);
        buzz.playOnAwake = false;
        blinker.AddComponent<BlinkingLight>();
        StandIn.Validate(blinker);
        Light bulb = blinker.GetComponent<Light>();
        float start = Time.time;
        // The first on phase lasts 0.5 to 1.05 s and ends with the buzz playing. The off phase
        // that follows lasts about 0.5 s. Each loop is capped at 100 frames.
        for (int i = 0; i < 100 && bulb.enabled; i++) StandIn.Step();
        Assert.InRange(Time.time - start, 0.5f, 1.05f);
        Assert.True(buzz.isPlaying);
        start = Time.time;
        for (int i = 0; i < 100 && !bulb.enabled; i++) StandIn.Step();
        Assert.InRange(Time.time - start, 0.45f, 0.55f);
    }

    [Fact]
    public void L14_PusherBarrierPushesThePlayerAwayAndSlipperyWallsSlideBodiesDown()
    {
        Make("Barrier", Vector3.zero, typeof(BoxCollider), typeof(PusherBarrier));
        Rigidbody player = Body("Player", new Vector3(1, 0, 0)), crate = Body("Untagged", new Vector3(-1, 0, 0));
        // The Player-tagged body on the +x side is pushed further along +x. The untagged crate on
        // the other side is not moved at all.
        StandIn.Run(0.2f);
        Assert.True(player.velocity.x > 0.5f);
        Assert.Equal(Vector3.zero, crate.velocity);

        GameObject wall = Make("Wall", new Vector3(0, 0, 10), typeof(BoxCollider));
        StandIn.Set(wall.AddComponent<SlipperyObject>(), "strength", 10f);
        // The box touches the wall's x face. Even with gravity off and a mass of 80, the slippery
        // wall drives it downward faster than 1 unit/s without moving it along z.
        Rigidbody box = Body("Untagged", new Vector3(1, 0, 10));
        box.mass = 80;
        StandIn.Run(0.5f);
        Assert.True(box.velocity.y < -1f);
        Assert.Equal(0, box.velocity.z, 3);
    }

    [Fact]
    public void L15_TimersDelayedEventActiveTimeLifetimeAndLoadScene()
    {
        SceneManager.AddScene("Other", () => new GameObject("OtherScene"));
        int fired = 0;
        DelayedEvent delayed = new GameObject("Delayed").AddComponent<DelayedEvent>();
        // The delayed event fires after 1 s: not by 0.9 s, but by 1.2 s.
        delayed.fDelay = 1;
        delayed.afteDelay.AddPersistentListener(() => fired++);
        GameObject shown = new GameObject("Shown");
        shown.SetActive(false);
        StandIn.Set(shown.AddComponent<ActiveTime>(), "fActiveTime", 1f);
        shown.SetActive(true);
        // An ActiveTime left at its default values keeps its object active past the 1.2 s mark.
        GameObject kept = new GameObject("Kept", typeof(ActiveTime));
        GameObject shell = new GameObject("Shell", typeof(Lifetime));
        shell.GetComponent<Lifetime>().fLifetime = 1;
        LoadScene loader = new GameObject("Loader").AddComponent<LoadScene>();
        loader.SceneName = "Other";
        loader.delay = 1.5f;
        StandIn.Run(0.9f);
        Assert.Equal(0, fired);
        // Unity's bool conversion on a destroyed object is false, which is how the Lifetime check
        // at 1.2 s sees the shell gone.
        Assert.True(shown.activeSelf && shell);

        StandIn.Run(0.3f);
        Assert.Equal(1, fired);
        Assert.False(shown.activeSelf);
        Assert.True(kept.activeSelf);
        Assert.False(shell);
        // By 1.7 s, past the 1.5 s delay, the Other scene is active and its object is the only
        // Transform found.
        StandIn.Run(0.5f);
        Assert.Equal("Other", SceneManager.GetActiveScene().name);
        Assert.Equal("OtherScene", Object.FindObjectOfType<Transform>().name);
    }

    [Fact]
    public void L15_FollowersLerpFollowerSmoothLookAtAndSmoothJoint()
    {
        // Two frames to each physics step.
        Time.captureDeltaTime = 0.01f;
        Transform target = Make("Target", new Vector3(10, 0, 0)).transform;
        target.rotation = Quaternion.Euler(0, 90, 0);
        LerpFollower follower = new GameObject("Follower").AddComponent<LerpFollower>();
        follower.Target = target;
        // The follower and the looker both move at speed 5, and each is expected to settle within
        // 1 s.
        follower.MoveSpeed = follower.RotateSpeed = 5;
        smoothLookAt looker = Make("Looker", new Vector3(10, 0, -10), typeof(smoothLookAt)).GetComponent<smoothLookAt>();
        looker.Target = target;
        looker.Speed = 5;
        Rigidbody parent = Body("Untagged", new Vector3(0, 5, 0));
        parent.isKinematic = true;
        Rigidbody link = Body("Untagged", new Vector3(0, 3, 0));
        // The link hangs 2 units below the kinematic parent. It is kicked downward after the first
        // frame, and within 1 s its velocity has died away and it is back at y 2.9 to 3.
        link.gameObject.AddComponent<SmoothJoint>().Parent = parent;
        StandIn.Step();
        link.velocity = new Vector3(0, -2, 0);
        StandIn.Run(1);

        Assert.InRange(follower.transform.position.x, 9.5f, 10f);
        Assert.True(Quaternion.Angle(follower.transform.rotation, target.rotation) < 5);
        Assert.True(Vector3.Angle(looker.transform.forward, Vector3.back) < 5);
        Assert.InRange(link.velocity.magnitude, 0f, 0.1f);
        Assert.InRange(link.position.y, 2.9f, 3f);
    }

    [Fact]
    public void L15_SwitchesRandomActivatorRespawnerToggleActiveIgnoreCollisionLogger()
    {
        GameObject prize = new GameObject("Prize");
        prize.SetActive(false);
        RandomActivator activator = new GameObject("Activator").AddComponent<RandomActivator>();
        StandIn.Set(activator, "toActivate", new[] { prize });
        // With chance 0 and OnAwake set, the prize is still expected to be active after the first
        // frame.
        StandIn.Set(activator, "chance", 0f);
        StandIn.Set(activator, "OnAwake", true);

        Respawner respawner = Make("Respawner", new Vector3(1, 0, 0), typeof(Respawner)).GetComponent<Respawner>();
        respawner.m_prefab = StandIn.MakePrefab(new GameObject("Barrel"));
        // The barrel is spawned 4 units along x from the respawner, at 5 against 1.
        respawner.r_spawnedPrefab = Object.Instantiate(respawner.m_prefab, new Vector3(5, 0, 0), Quaternion.identity);
        StandIn.Validate(respawner.gameObject);

        Camera cam = new GameObject("Cam").AddComponent<Camera>();
        ToggleActive toggle = new GameObject("Toggle").AddComponent<ToggleActive>();
        toggle.toggle = cam;
        toggle.Key = KeyCode.T;

        BoxCollider floor = Make("Floor", new Vector3(0, -0.5f, 20), typeof(BoxCollider)).GetComponent<BoxCollider>();
        floor.size = new Vector3(10, 1, 10);
        // Gravity is on for this body, because falling is how the collision test works.
        Rigidbody ghost = Body("Untagged", new Vector3(0, 1, 20));
        ghost.useGravity = true;
        IgnoreCollision ignore = new GameObject("Ignore").AddComponent<IgnoreCollision>();
        ignore.ColliderA = ghost.GetComponent<Collider>();
        ignore.ColliderB = floor;
        new GameObject("Logger").AddComponent<Logger>();
        StandIn.Step();
        Assert.True(prize.activeSelf);

        GameObject old = respawner.r_spawnedPrefab;
        // Respawn destroys the old barrel and spawns a new one at the same 4 unit offset from the
        // respawner's new position: 2 + 4 = 6.
        respawner.transform.position = new Vector3(2, 0, 0);
        respawner.Respawn();
        StandIn.Step();
        Assert.False(old);
        Assert.Equal(new Vector3(6, 0, 0), respawner.r_spawnedPrefab.transform.position);

        // Each press of T flips the camera's enabled state.
        Press(KeyCode.T);
        Assert.False(cam.enabled);
        Press(KeyCode.T);
        Assert.True(cam.enabled);

        // With collisions between the ghost and the floor ignored, the ghost falls through the
        // floor below y -1 within 1 s.
        StandIn.Run(1);
        Assert.True(ghost.position.y < -1);

        StringWriter log = new StringWriter();
        TextWriter console = System.Console.Out;
        // Console output is redirected to capture the log line, and the finally block restores it
        // even if addLog throws.
        System.Console.SetOut(log);
        try { Logger.addLog(prize, "spotted"); }
        finally { System.Console.SetOut(console); }
        Assert.Contains(" : Prize - spotted", log.ToString());
    }

    [Fact]
    public void L16_TerrainMaterialIsTheStrongestLayerAtThePosition()
    {
        Terrain terrain = Make("Terrain", new Vector3(-50, 0, -50), typeof(Terrain)).GetComponent<Terrain>();
        // The terrain covers x and z from -50 to 50, with a 10 by 10 alphamap.
        terrain.terrainData = new TerrainData { size = new Vector3(100, 10, 100), alphamapResolution = 10 };
        terrain.terrainData.terrainLayers = new[] { new TerrainLayer(), new TerrainLayer(), new TerrainLayer() };
        float[,,] patch = new float[1, 1, 3];
        patch[0, 0, 0] = 0.3f;
        patch[0, 0, 1] = 0.7f;
        // Only two alphamap cells are painted: cell x 7, y 2 with layer 1 strongest, and cell x 3,
        // y 3 with layer 2 strongest.
        terrain.terrainData.SetAlphamaps(7, 2, patch);
        patch[0, 0, 1] = 0;
        patch[0, 0, 2] = 0.7f;
        terrain.terrainData.SetAlphamaps(3, 3, patch);
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        // Only two materials are listed, so index 0 is DEFAULT and index 1 is MUD.
        gm.TerrainTextureMaterials = new[] { MatAudioPicker.MATERIAL.DEFAULT, MatAudioPicker.MATERIAL.MUD };
        StandIn.Validate(gm.gameObject);

        // The point at 25, -25 lands in the cell where layer 1 has 0.7, giving MUD. The point at
        // -45, 45 lies in an unpainted cell. The point at -15, -15 lands in the cell whose
        // strongest layer is 2, which is past the list, and both of these give DEFAULT.
        Assert.Equal(MatAudioPicker.MATERIAL.MUD, gm.GetTerrainMaterial(new Vector3(25, 3, -25)));
        Assert.Equal(MatAudioPicker.MATERIAL.DEFAULT, gm.GetTerrainMaterial(new Vector3(-45, 0, 45)));
        Assert.Equal(MatAudioPicker.MATERIAL.DEFAULT, gm.GetTerrainMaterial(new Vector3(-15, 0, -15)));
    }
}
