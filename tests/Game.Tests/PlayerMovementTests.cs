/*
 * Drives the player character of the "Main" scene through input and StandIn time, then asserts on
 * its transform, rigidbody velocity, capsule collider, health and prone state. Each test loads the
 * scene through SceneTest.LoadMain and waits StandIn.Run(1) before acting. It then sets axes or
 * presses buttons through Input and advances with StandIn.Step or Run before checking. Every axis
 * that is set is put back to 0 before the assertions, so later steps run without that input. Boxes
 * added with Box sit in world space near the player's spawn close to the origin.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's movement, health, grabs and platforms.</summary>
public class PlayerMovementTests : SceneTest
{
    /// <summary>Jump held for 0.1 s, as a key press lasts.</summary>
    static void HoldJump()
    {
        Input.PressButton("Jump");
        StandIn.Run(0.1f);
        Input.ReleaseButton("Jump");
        // The extra step after the release lets the released button be processed before the caller
        // reads velocity or position.
        StandIn.Step();
    }

    /// <summary>
    /// Adds a solid box collider centred at position with the given full size; callers make it a
    /// trigger, change its layer or tag it afterwards.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        GameObject box = Make(name, position, typeof(BoxCollider));
        box.GetComponent<BoxCollider>().size = size;
        return box;
    }

    [Fact]
    public void P1_WalksForwardOnTheFloorAndLooksWithinAimLimits()
    {
        FirstPersonCharacter p = LoadMain();
        // One second lets the player drop onto the floor after spawning, so height reads about 0
        // before any input.
        StandIn.Run(1);
        Assert.InRange(p.transform.position.y, -0.1f, 0.1f);
        Assert.False(p.IsProne());

        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(1);
        Input.SetAxis("MoveVertical", 0);
        StandIn.Run(0.5f);
        // Over the scene's medkit (1.5 ahead) and on along the floor's top.
        Assert.True(p.transform.position.z > 2f, "walked " + p.transform.position.z);
        Assert.InRange(p.transform.position.y, -0.1f, 0.1f);

        // A single step of Mouse X at 30 is expected to turn the body itself to a yaw of 30
        // degrees, checked to one decimal.
        Input.SetAxis("Mouse X", 30);
        StandIn.Step();
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(30f, p.transform.eulerAngles.y, 1);

        // Pitch is read from the camera's parent, not the body: a full second of Mouse Y at -5
        // must leave it 80 degrees from level rather than growing further.
        Input.SetAxis("Mouse Y", -5);
        StandIn.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Assert.Equal(80f, Quaternion.Angle(Quaternion.identity, p.ref_camera.transform.parent.localRotation), 1);
    }

    [Fact]
    public void P2_AirJumpsRunOutUntilTheLanding()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        HoldJump();
        // More than 3 upward confirms the ground jump happened; the 0.4 s after it keeps the
        // player in mid-air, so the next jump counts as an air jump.
        Assert.True(p.rbody.velocity.y > 3f);
        StandIn.Run(0.4f);

        // Each check compares with the velocity just before the jump: an accepted air jump must
        // add more than 3, and a refused one leaves gravity to lower it.
        float before = p.rbody.velocity.y;
        HoldJump(); // the one air jump (iMaxAirJumps = 1)
        Assert.True(p.rbody.velocity.y > before + 3f);
        before = p.rbody.velocity.y;
        HoldJump(); // none left
        Assert.True(p.rbody.velocity.y < before);

        // Three seconds let the player land, after which one ground jump plus 0.4 s sets up the
        // same air-jump check again.
        StandIn.Run(3);
        Assert.InRange(p.transform.position.y, -0.1f, 0.1f);
        Assert.False(p.IsProne());
        HoldJump();
        StandIn.Run(0.4f);
        before = p.rbody.velocity.y;
        HoldJump(); // landing gave the air jump back
        Assert.True(p.rbody.velocity.y > before + 3f);
    }

    [Fact]
    public void P2_JumpClambersOntoALedgeAhead()
    {
        FirstPersonCharacter p = LoadMain();
        // The ledge spans y 0 to 1.2 and z 0.5 to 1.5 just ahead of the player; a jump with no
        // forward input must end on its top (y 1.1 to 1.3) past its near face (z > 0.5).
        Box("Ledge", new Vector3(0, 0.6f, 1), new Vector3(2, 1.2f, 1));
        StandIn.Run(1);
        Press("Jump");
        StandIn.Run(1.5f);
        Assert.InRange(p.transform.position.y, 1.1f, 1.3f);
        Assert.True(p.transform.position.z > 0.5f);
    }

    [Fact]
    public void P3_CrouchShrinksTheCapsuleAndStandingUpWaitsForHeadroom()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        CapsuleCollider body = p.GetComponent<CapsuleCollider>();
        // Each toggle press switches the capsule height at once between 0.5 and 1.6, with no extra
        // settling time after Press.
        Press("Crouch (toggle)");
        Assert.Equal(0.5f, body.height);
        Press("Crouch (toggle)");
        Assert.Equal(1.6f, body.height);

        Input.PressButton("Crouch (hold)");
        StandIn.Run(0.5f);
        Assert.Equal(0.5f, body.height);
        Vector3 at = p.transform.position;
        // The ceiling's underside is at 1.8 over the crouched player; while it exists, releasing
        // the hold must keep the height at 0.5, and once it is destroyed the player stands within
        // 0.5 s.
        GameObject ceiling = Box("Ceiling", new Vector3(at.x, 1.9f, at.z), new Vector3(3, 0.2f, 3));
        Input.ReleaseButton("Crouch (hold)");
        StandIn.Run(0.5f);
        Assert.Equal(0.5f, body.height);
        Object.Destroy(ceiling);
        StandIn.Run(0.5f);
        Assert.Equal(1.6f, body.height);
    }

    [Fact]
    public void P4_HeavyHitKnocksOverAndJumpStandsUp()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        // A 60 hit leaves the player up; a further 61 knocks them over and disables the capsule
        // until Jump stands them up on the floor again.
        p.TakeDamage(60);
        Assert.False(p.IsProne());
        p.TakeDamage(61);
        StandIn.Step();
        Assert.True(p.IsProne());
        Assert.False(p.GetComponent<CapsuleCollider>().enabled);

        Press("Jump");
        StandIn.Run(1);
        Assert.False(p.IsProne());
        Assert.True(p.GetComponent<CapsuleCollider>().enabled);
        Assert.InRange(p.transform.position.y, -0.1f, 0.1f);
    }

    [Fact]
    public void P5_DashCoversUpTo15AndStopsBeforeAWall()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        // Sideways input together with a Run press starts the dash; the axis is cleared at once,
        // so only the dash moves the player.
        Input.SetAxis("MoveHorizontal", 1);
        Press("Run");
        Input.SetAxis("MoveHorizontal", 0);
        // lowest starts at 0, so over the 60 steps it records only dips below the floor; the dash
        // must end between x 12 and 15.5 and never sink past -0.3.
        float lowest = 0;
        for (int i = 0; i < 60; i++)
        {
            StandIn.Step();
            lowest = Mathf.Min(lowest, p.transform.position.y);
        }
        Assert.InRange(p.transform.position.x, 12f, 15.5f);
        Assert.True(lowest > -0.3f, "dipped to " + lowest);

        float start = p.transform.position.x;
        // The wall's near face is at start + 5.5; the second dash must cover at least 1.5 and stop
        // at least 0.4 short of that face.
        Box("Wall", new Vector3(start + 6, 1, 0), new Vector3(1, 4, 4));
        Input.SetAxis("MoveHorizontal", 1);
        Press("Run");
        Input.SetAxis("MoveHorizontal", 0);
        StandIn.Run(1);
        Assert.InRange(p.transform.position.x, start + 1.5f, start + 5.5f - 0.4f);
    }

    [Fact]
    public void P6_LadderClimbsWithMoveVertical()
    {
        FirstPersonCharacter p = LoadMain();
        // The ladder volume is a trigger spanning y 0 to 4 on layer 2, Unity's built-in Ignore
        // Raycast layer, and carries the Ladder component.
        GameObject ladder = Box("Ladder", new Vector3(0, 2, 0.5f), new Vector3(1, 4, 1.2f));
        ladder.GetComponent<BoxCollider>().isTrigger = true;
        ladder.layer = 2;
        ladder.AddComponent<Ladder>();
        // A thin solid box (z 0.4 to 0.6) in the same place carries the "Ladder" tag.
        Box("Rungs", new Vector3(0, 2, 0.5f), new Vector3(1, 4, 0.2f)).tag = "Ladder";
        StandIn.Run(1);

        Input.SetAxis("MoveVertical", 1);
        HoldJump();
        // Forward input stays held through the jump and 3 s of sampling; highest keeps the peak
        // height seen every 0.1 s.
        float highest = 0;
        for (int i = 0; i < 30; i++)
        {
            StandIn.Run(0.1f);
            highest = Mathf.Max(highest, p.transform.position.y);
        }
        Input.SetAxis("MoveVertical", 0);
        // Up the 4 m ladder (a jump alone reaches under 2), then off its top forward.
        Assert.InRange(highest, 3.8f, 5f);
        Assert.True(p.transform.position.z > 1f);
    }

    [Fact]
    public void P14_DamageMedkitFallAndDeath()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        Assert.Equal(300, p.Health); // the drop at spawn does not hurt
        // The health bar is the Slider under the canvas manager's "Healthbar" child; its value is
        // the health fraction.
        Slider bar = GameManager.getInstance().rCanvasManager.transform.Find("Healthbar").GetComponent<Slider>();

        // A shot passes the player's AI-node sphere and hits the body.
        GameObject bullet = new GameObject("Bullet");
        // Members are set by name on the Projectile before it becomes a prefab: speed 100, no
        // gravity so it flies level, and 20 damage.
        StandIn.Set(bullet.AddComponent<Projectile>(), "Speed", 100f);
        StandIn.Set(bullet.GetComponent<Projectile>(), "Gravity", 0f);
        StandIn.Set(bullet.GetComponent<Projectile>(), "damage", 20);
        // Spawned 5 ahead and 1 up, facing back toward the player: 300 - 20 gives 280, and the bar
        // shows 280/300, about 0.933.
        Object.Instantiate(StandIn.MakePrefab(bullet), p.transform.position + new Vector3(0, 1, 5), Quaternion.LookRotation(Vector3.back));
        StandIn.Run(0.5f);
        Assert.Equal(280, p.Health);
        Assert.Equal(280f / 300f, bar.value, 3);
        // Healing 50 from 280 would give 330; the test expects health capped at 300 and the bar
        // full.
        Press("Use"); // the scene's Medkit (Heal 50) lies 1.5 ahead
        Assert.Equal(300, p.Health);
        Assert.Equal(1f, bar.value, 3);

        // A drop from y 10 must cost between 50 and 150 health and leave the player prone.
        p.transform.position = new Vector3(5, 10, 0);
        StandIn.Run(2);
        Assert.InRange(p.Health, 150, 250);
        Assert.True(p.IsProne());

        // 1000 damage ends the game: the game-over flag is set, the character component is
        // disabled and nothing is left equipped.
        p.TakeDamage(1000);
        Assert.True(GameManager.bGameOver);
        Assert.False(p.enabled);
        Assert.Null(p.GetEquippedObject());
    }

    [Fact]
    public void P15_ReleaseInTheAirFreesThePlayerWithGrabImmunity()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        // The test treats a non-null result from SetGrabbedmode as an accepted grab change and
        // null as a refused one.
        Assert.NotNull(p.SetGrabbedmode(true, Character.GRABTYPE.STANDING));
        p.transform.position += Vector3.up * 3; // carried off the ground
        StandIn.Step();
        // Releasing with KNOCKOVER while 3 up must clear the grab sync state.
        Assert.NotNull(p.SetGrabbedmode(false, Character.GRABTYPE.KNOCKOVER));
        Assert.False(p.GetGrabSyncState());

        // One second after the release a PICKUP grab is refused, and 2.5 s later it is accepted,
        // so the immunity ends between 1 and 3.5 s after release.
        StandIn.Run(1);
        Assert.Null(p.SetGrabbedmode(true, Character.GRABTYPE.PICKUP));
        StandIn.Run(2.5f);
        Assert.NotNull(p.SetGrabbedmode(true, Character.GRABTYPE.PICKUP));
        Assert.True(p.IsProne());
        // While the player is held, Jump does not stand them up; after the release below, it does.
        Press("Jump");
        StandIn.Run(1);
        Assert.True(p.IsProne()); // held

        p.SetGrabbedmode(false, Character.GRABTYPE.KNOCKOVER);
        Press("Jump");
        StandIn.Run(1);
        Assert.False(p.IsProne());
    }

    [Fact]
    public void P17_ParentingTriggerCarriesThePlayerUntilTheyLeave()
    {
        FirstPersonCharacter p = LoadMain();
        // The zone spans z 2 to 4 and y 0 to 1 ahead of the player; 1.2 s of walking forward
        // brings the player into it.
        GameObject platform = Box("Platform", new Vector3(0, 0.5f, 3), new Vector3(2, 1, 2));
        platform.GetComponent<BoxCollider>().isTrigger = true;
        platform.layer = 2; // a zone, not a floor
        platform.AddComponent<ParentingTrigger>();
        StandIn.Run(1);

        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(1.2f);
        Input.SetAxis("MoveVertical", 0);
        StandIn.Run(0.5f);
        Assert.Same(platform.transform, p.transform.parent);
        // Moving the platform 2 along x must carry the parented player the same distance within
        // one step, from x 0 to 2.
        platform.transform.position += new Vector3(2, 0, 0);
        StandIn.Step();
        Assert.Equal(2f, p.transform.position.x, 1);

        platform.transform.rotation = Quaternion.Euler(0, 30, 0); // turned, the player on it
        Vector3 start = p.transform.position;
        // Walking backward for 1.5 s must take the player out of the zone and unparent them;
        // covering more than 3.3 shows the turned parent does not hold the walk back.
        Input.SetAxis("MoveVertical", -1);
        StandIn.Run(1.5f);
        Input.SetAxis("MoveVertical", 0);
        StandIn.Step();
        Assert.Null(p.transform.parent);
        Assert.True(Vector3.Distance(start, p.transform.position) > 3.3f); // at walking speed
    }
}
