/*
 * Scenario tests of damage, destruction and impact effects. Each builds its objects in code and
 * hits them with a raycast shot, a moving rigidbody or a direct TakeDamage call, then steps the
 * simulation. The checks cover health, broken or detached pieces, spawned sounds and effects, and
 * dented meshes. Shoot here fires no projectile: it raycasts up to 100 and hands a ProjectileHit
 * to the damageable component on the collider it hits. Sound and Effects build a sound prefab and
 * the scene's Spawner with a single effects container, and Count finds spawned objects by name,
 * since clones carry "(Clone)".
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Damage, destruction and effects.</summary>
public class DestructionTests : SceneTest
{
    /// <summary>
    /// The collider is centred on the object's position unless a test moves its centre.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        GameObject box = Make(name, position, typeof(BoxCollider));
        box.GetComponent<BoxCollider>().size = size;
        return box;
    }

    /// <summary>
    /// Parented keeping local values, then set active or inactive; the inactive children stand for
    /// hidden parts shown on a break.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A SmartAudio prefab with a clip of that length.</summary>
    static SmartAudio Sound(string name, float seconds)
    {
        GameObject go = new GameObject(name, typeof(AudioSource));
        // The sample count is seconds × 1000 at 1000 Hz, so Sound("Break", 1) is 1000 samples, one
        // second long.
        go.GetComponent<AudioSource>().clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        go.AddComponent<SmartAudio>().audioSource = go.GetComponent<AudioSource>();
        return StandIn.MakePrefab(go).GetComponent<SmartAudio>();
    }

    /// <summary>The scene's Spawner: one effects container giving `effect` on every surface.</summary>
    static void Effects(GameObject effect)
    {
        GameObject go = new GameObject("Spawner");
        MaterialImpactContainer any = go.AddComponent<MaterialImpactContainer>();
        any.ImpactEffects = new[] { effect };
        EffectsContainer container = go.AddComponent<EffectsContainer>();
        StandIn.Set(container, "EffectsByMaterial", new[] { any });
        // D2 and D8 each find one effect made before any hit, which counts toward their totals.
        go.AddComponent<Spawner>().effects = new[] { container };
    }

    /// <summary>A shot as Projectile makes it: the first collider on the ray takes a ProjectileHit.</summary>
    static void Shoot(Vector3 from, Vector3 direction, int damage)
    {
        // The test fails if the ray hits nothing within 100.
        Assert.True(Physics.Raycast(new Ray(from, direction), out RaycastHit hit, 100));
        // The hit point is pushed 0.1 into the surface along its normal; the collider's object
        // must carry an IDamageable<int>, or GetComponent gives null and the call throws.
        hit.collider.gameObject.GetComponent<IDamageable<int>>().TakeDamage(
            new ProjectileHit(hit.point, hit.point - hit.normal * 0.1f, direction, hit.normal, damage, 1, 0, true));
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so only active objects with that name are counted.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    [Fact]
    public void D1_DamageUnderTheThresholdDoesNothingAndABreakKeepsEveryBrokenPart()
    {
        GameObject crate = Box("Crate", new Vector3(0, 1, 0), Vector3.one);
        DestructibleObject d = crate.AddComponent<DestructibleObject>();
        // Health 100 with threshold 30: a 20-point hit does nothing, while a 60-point hit takes
        // its full 60, from 100 to 40 and then below zero.
        StandIn.Set(d, "Health", 100f);
        StandIn.Set(d, "DamageThreshold", 30f);
        StandIn.Set(d, "bActivateChildrenOnDestroy", true);
        StandIn.Set(d, "bRemoveOnDestruct", true);
        StandIn.Set(d, "pr_BreakSound", Sound("Break", 1));
        GameObject intact = Child(crate, "Intact", true);
        GameObject[] parts = { Child(crate, "Part", false), Child(crate, "Part", false), Child(crate, "Part", false) };

        for (int i = 0; i < 10; i++)
        {
            Shoot(new Vector3(0, 1, -5), Vector3.forward, 20); // under the threshold
        }
        Shoot(new Vector3(0, 1, -5), Vector3.forward, 60); // health 40 left
        StandIn.Step();
        // At 40 health nothing has changed: the crate and its intact child remain, the parts stay
        // hidden, and no sound exists.
        Assert.True(crate && intact.activeSelf);
        Assert.All(parts, p => Assert.False(p.activeSelf));
        Assert.Empty(Object.FindObjectsOfType<SmartAudio>());

        Shoot(new Vector3(0, 1, -5), Vector3.forward, 60);
        StandIn.Step();
        Assert.False(crate);
        Assert.False(intact);
        // Broken parts are shown and moved to the scene root, so they outlive the removed crate.
        Assert.All(parts, p => Assert.True(p && p.activeInHierarchy && p.transform.parent == null));
        SmartAudio sound = Assert.Single(Object.FindObjectsOfType<SmartAudio>());
        Assert.True(sound.audioSource.isPlaying);
        // The break sound plays at the crate's centre.
        Assert.Equal(new Vector3(0, 1, 0), sound.transform.position);
    }

    [Fact]
    public void D2_TwoHitsSplitABeamIntoThreePiecesOfTheRightLengths()
    {
        Effects(StandIn.MakePrefab(new GameObject("Chips")));
        GameObject segment = Box("Segment", Vector3.zero, Vector3.one);
        // The box runs from the pivot up one unit, so scaling y by a piece's length covers that
        // length; lengths are read back from localScale.y.
        segment.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        segment.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        DestructibleBeam beam = new GameObject("Beam").AddComponent<DestructibleBeam>();
        StandIn.Set(beam, "pr_Segment", StandIn.MakePrefab(segment));
        StandIn.Set(beam, "pr_EndCaps", new[] { StandIn.MakePrefab(new GameObject("Cap", typeof(MeshRenderer))) });
        StandIn.Set(beam, "Length", 4f);
        // A beam 4 long; each break removes 0.1 on either side of the hit.
        StandIn.Set(beam, "BreakGap", 0.1f);
        StandIn.Run(0.3f);

        // A hit at height 2.5 removes 2.4 to 2.6, leaving a lower piece from 0 to 2.4 and an upper
        // one from 2.6 to 4.
        Shoot(new Vector3(-5, 2.5f, 0), Vector3.right, 10);
        StandIn.Run(0.3f);
        DestructibleBeam upper = Object.FindObjectsOfType<DestructibleBeam>().Single(b => b != beam);
        Assert.True(upper.transform.position.y < -0.1f, "the upper piece falls onto the lower one");
        // The shot is offset by the upper piece's fall so that it strikes 3.5 along the beam,
        // removing 3.4 to 3.6 and leaving 2.6 to 3.4 and 3.6 to 4: offsets 0, 2.6 and 3.6, lengths
        // 2.4, 0.8 and 0.4.
        Shoot(upper.transform.position + new Vector3(-5, 3.5f, 0), Vector3.right, 10);
        StandIn.Run(0.3f);

        DestructibleBeam[] pieces = Object.FindObjectsOfType<DestructibleBeam>().OrderBy(b => b.offset).ToArray();
        Assert.Equal(3, pieces.Length);
        float[] offsets = { 0, 2.6f, 3.6f }, lengths = { 2.4f, 0.8f, 0.4f };
        // The middle piece has a cap at each broken end and the outer pieces one each; a piece's
        // children are its segment plus its caps.
        int[] caps = { 1, 2, 1 };
        for (int i = 0; i < 3; i++)
        {
            DamagebleSubObject piece = Assert.Single(pieces[i].GetComponentsInChildren<DamagebleSubObject>());
            Assert.Equal(lengths[i], piece.transform.localScale.y, 3);
            Assert.Equal(offsets[i], pieces[i].offset, 3);
            Assert.Equal(1 + caps[i], pieces[i].transform.childCount);
            // Only pieces broken away get a Rigidbody; the bottom piece stays fixed.
            Assert.Equal(i > 0, pieces[i].GetComponent<Rigidbody>() != null);
        }
        // The Spawner's prespawned chips, and those each hit queued through the beam and its segment.
        Assert.Equal(1 + 2 * 2, Count("Chips(Clone)"));
    }

    [Fact]
    public void D3_AHitClearsItsCellAndTheWallIsRebuiltWithAHole()
    {
        GameObject tile = Box("Tile", Vector3.zero, Vector3.one);
        // The tile's box runs from 0 to 1 in x and y from its pivot, matching the wall's cell
        // layout.
        tile.GetComponent<BoxCollider>().center = new Vector3(0.5f, 0.5f, 0);
        tile.AddComponent<MeshRenderer>();
        GameObject go = new GameObject("Wall");
        go.SetActive(false); // the scene's values are in before OnEnable lays the wall out
        DestructibleWall wall = go.AddComponent<DestructibleWall>();
        wall.pr_WallTile = StandIn.MakePrefab(tile).GetComponent<MeshRenderer>();
        wall.width = 5;
        wall.height = 5; // 0.2 tiles: a 1 x 1 wall
        Child(go, "Preview", true); // tiles the editor preview left in the scene
        Child(go, "Preview", true);
        go.SetActive(true);
        StandIn.Step();
        // Laying out the wall removes the preview tiles left in the scene.
        Assert.Equal(0, Count("Preview"));

        // A point's cell is its coordinate divided by 0.2, rounded down: 0.5 gives 2, 0.1 gives 0
        // and 0.7 gives 3.
        Shoot(new Vector3(0.5f, 0.5f, -1), Vector3.forward, 10); // cell (2, 2)
        StandIn.Step();
        Shoot(new Vector3(0.1f, 0.7f, -1), Vector3.forward, 10); // cell (0, 3)
        StandIn.Step();
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                bool intact = !(x == 2 && y == 2) && !(x == 0 && y == 3);
                // Each ray passes through a cell's centre, 0.1 in from its corner, toward the
                // wall.
                Vector3 cell = new Vector3(x * 0.2f + 0.1f, y * 0.2f + 0.1f, -1);
                Assert.True(intact == Physics.Raycast(cell, Vector3.forward, 2), "cell " + x + ", " + y);
            }
        }
        // Each intact cell under one segment only, none past the wall's edge.
        Assert.Equal(23, go.GetComponentsInChildren<DestructibleWallSegment>().Sum(s => s.Width * s.Height));
        // Nothing is hit just above the wall's top at y 1.1.
        Assert.False(Physics.Raycast(new Vector3(0.5f, 1.1f, -1), Vector3.forward, 2));
    }

    [Fact]
    public void D4_HitAndImpactDamageDetachAPartAsAFallingBody()
    {
        GameObject car = Box("Car", new Vector3(0, 1, 0), new Vector3(2, 1, 4));
        GameObject door = Box("Door", new Vector3(1.2f, 1, 0), new Vector3(0.2f, 1, 1));
        door.transform.SetParent(car.transform, true);
        door.AddComponent<DetachableObject>(); // 30 health

        // 20 damage is under the door's 30, so it stays on the car with no body.
        Shoot(new Vector3(5, 1, 0), Vector3.left, 20);
        StandIn.Run(0.5f);
        Assert.Same(car.transform, door.transform.parent);
        Assert.Null(door.GetComponent<Rigidbody>());

        Rigidbody ball = Box("Ball", new Vector3(5, 1, 0), Vector3.one * 0.3f).AddComponent<Rigidbody>();
        ball.useGravity = false;
        ball.velocity = new Vector3(-15, 0, 0); // 15 impact damage
        StandIn.Run(1);
        // 20 from the shot plus 15 from the ball exceeds 30: the door leaves the car, gets a
        // non-kinematic body and falls below 0.8.
        Assert.Null(door.transform.parent);
        Assert.False(door.GetComponent<Rigidbody>().isKinematic);
        Assert.True(door.transform.position.y < 0.8f, "falls " + door.transform.position.y);
    }

    [Fact]
    public void D5_PropsSoundByImpactSpeedOrDamageAndFrozenBodiesWaitForAHit()
    {
        GameObject floor = Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        // The floor only makes hit effects, so a Dent clone shows where the crate's landing
        // damaged it.
        StandIn.Set(floor.AddComponent<DestructibleObject>(), "pr_HitEffects", new[] { StandIn.MakePrefab(new GameObject("Dent")) });
        GameObject crate = Box("Crate", new Vector3(0, 0.5f, 0), Vector3.one * 0.5f);
        Rigidbody body = crate.AddComponent<Rigidbody>();
        SmartRigidbody smart = crate.AddComponent<SmartRigidbody>();
        smart.pr_ImpactSounds = new[] { Sound("Thud", 0.5f) };
        StandIn.Validate(crate);
        GameObject frozen = Box("Frozen", new Vector3(5, 1, 0), Vector3.one);
        frozen.AddComponent<Rigidbody>();
        // The frozen box stays kinematic and in the air at y 1 until something hits it.
        frozen.AddComponent<FrozenRigidbody>();
        StandIn.Validate(frozen);

        StandIn.Run(1.2f); // the crate lands in its first second: silent
        Assert.Empty(crate.GetComponentsInChildren<SmartAudio>());
        Assert.True(frozen.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1f, frozen.transform.position.y, 3);

        crate.transform.position = new Vector3(0, 1.5f, 0);
        // Dropped at 12 m/s downward and 3 m/s sideways.
        body.velocity = new Vector3(-3, -12, 0);
        StandIn.Run(0.2f);
        SmartAudio thud = Assert.Single(crate.GetComponentsInChildren<SmartAudio>());
        Assert.Equal(3 / 5f, thud.audioSource.volume, 3); // its sideways 3 m/s at the contact
        // The hard landing (over fDamageThreshold) hit the floor where they met.
        Transform dent = Assert.Single(floor.GetComponentsInChildren<Transform>(), t => t.name == "Dent(Clone)");
        // The dent lies on the floor's top face at y 0, within 1 of the crate in x.
        Assert.Equal(0f, dent.position.y, 3);
        Assert.InRange(dent.position.x, crate.transform.position.x - 1, crate.transform.position.x + 1);

        ((IDamageable<int>)smart).TakeDamage(20);
        StandIn.Step();
        // The 20 damage gives a volume of 20 / 50 / 5 = 0.08 within 1e-4; it is searched among all
        // the sounds, since the thud may still be present.
        Assert.Contains(crate.GetComponentsInChildren<SmartAudio>(), a => Mathf.Abs(a.audioSource.volume - 20 / 50f / 5) < 1e-4f);

        // A shot through the frozen box wakes it: no longer kinematic, it falls below 0.9.
        Shoot(new Vector3(5, 1, -5), Vector3.forward, 10);
        StandIn.Run(0.5f);
        Assert.False(frozen.GetComponent<Rigidbody>().isKinematic);
        Assert.True(frozen.transform.position.y < 0.9f);
    }

    [Fact]
    public void D6_FastBluntHitsAndBladeSweepsHurtOthersNotTheWielder()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(0.5f);
        GameObject bat = Box("Bat", p.transform.position + new Vector3(-3, 0.5f, 0), Vector3.one * 0.3f);
        Rigidbody batBody = bat.AddComponent<Rigidbody>();
        batBody.useGravity = false;
        BluntObject blunt = bat.AddComponent<BluntObject>(); // 20 damage
        StandIn.Set(blunt, "minSpeed", 0.1f); // per physics step
        StandIn.Run(0.1f);
        // At 2 m/s the bat stays under its speed threshold and the player keeps 300; at 20 m/s it
        // deals its 20, leaving 280.
        batBody.velocity = new Vector3(2, 0, 0);
        StandIn.Run(1.5f);
        Assert.Equal(300, p.Health);
        bat.transform.position = p.transform.position + new Vector3(-3, 0.5f, 0);
        batBody.velocity = new Vector3(20, 0, 0);
        StandIn.Run(0.5f);
        Assert.Equal(280, p.Health);
        Object.Destroy(bat);
        StandIn.Run(1);

        // The blade is swung three times: owned by the player itself, by another object, and as
        // the sickle-shaped Reaper blade.
        foreach (GameObject owner in new[] { p.gameObject, new GameObject("Enemy"), new GameObject("Reaper") })
        {
            GameObject blade = new GameObject("Blade");
            blade.SetActive(false);
            Transform[] points = { Child(blade, "Base", true).transform, Child(blade, "Tip", true).transform };
            points[0].localPosition = new Vector3(-2, 0, 0);
            points[1].localPosition = new Vector3(2, 0, 0);
            if (owner.name == "Reaper") // a sickle: its chord misses, two points of its curve cut
            {
                points = new[] { points[0], Child(blade, "A", true).transform, Child(blade, "B", true).transform, points[1] };
                // The sickle's ends at (-2, 0, 0) and (-2, 1, 0) lie 2 to the player's side, so
                // the chord misses, while the inner points at x -0.1 and 0.1 pass through the
                // player.
                points[1].localPosition = new Vector3(-0.1f, 0, 0);
                points[2].localPosition = new Vector3(0.1f, 0, 0);
                points[3].localPosition = new Vector3(-2, 1, 0);
            }
            SharpObject sharp = blade.AddComponent<SharpObject>();
            StandIn.Set(sharp, "RayPoints", points);
            StandIn.Set(sharp, "Owner", owner);
            StandIn.Set(sharp, "Damage", 30);
            blade.transform.position = p.transform.position + new Vector3(0, 0.5f, -3);
            blade.SetActive(true);
            // Forty steps of 0.2 move the blade 8 along z, from 3 before the player to 5 past it.
            for (int i = 0; i < 40; i++) // a swing through the player at 10 m/s or more
            {
                blade.transform.position += new Vector3(0, 0, 0.2f);
                StandIn.Step();
            }
            Object.Destroy(blade);
        }
        // Two of the three swings cut: 280 - 2 × 30 = 220.
        Assert.Equal(220, p.Health);
    }

    [Fact]
    public void D7_DamageZonesKillThePlayerAndTouchesFireOnlyWhenHard()
    {
        FirstPersonCharacter p = LoadMain();
        GameObject pad = Box("Pad", new Vector3(10, 0.1f, 0), new Vector3(1, 0.2f, 1));
        TouchTrigger touch = pad.AddComponent<TouchTrigger>();
        // Touches fire only for impacts harder than 4.
        touch.fThreshold = 4;
        int touches = 0;
        touch.onTouch.AddListener(() => touches++);
        GameObject rock = Box("Rock", new Vector3(10, 0.5f, 0), Vector3.one * 0.2f);
        rock.AddComponent<Rigidbody>();
        StandIn.Run(1); // a soft landing, about 2 m/s
        Assert.Equal(0, touches);
        rock.transform.position = new Vector3(10, 2.5f, 0);
        StandIn.Run(1); // about 6 m/s
        Assert.Equal(1, touches);
        // With the rock's tag excluded, the same hard drop no longer fires.
        touch.ExcludeTags = new[] { "Respawn" };
        rock.tag = "Respawn";
        rock.transform.position = new Vector3(10, 2.5f, 0);
        StandIn.Run(1);
        Assert.Equal(1, touches);
        // At z 0.4 the ray passes beside the 0.2-wide rock and hits the pad inside its half width
        // of 0.5.
        Shoot(new Vector3(10, 5, 0.4f), Vector3.down, 0); // any hit counts
        Assert.Equal(2, touches);

        foreach (Character owner in new Character[] { p, null }) // its own claw spares it
        {
            GameObject claw = Box("Claw", p.transform.position, Vector3.one);
            claw.GetComponent<BoxCollider>().isTrigger = true;
            // The claw is owned first by the player, then by no one.
            StandIn.Set(claw.AddComponent<SimpleTrigger>(), "parent", owner);
            StandIn.Step(2);
            Object.Destroy(claw);
        }
        // The player drops from 300 to 280, so only the unowned claw hurts.
        Assert.Equal(280, p.Health);

        GameObject zone = Box("Lava", p.transform.position + new Vector3(0, 0, 3), new Vector3(2, 10, 2));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        // 300 damage on entering, in front of the player; walking forward for 1.5 s brings it in.
        zone.AddComponent<DamageTrigger>().DamageOnEnter = 300;
        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(1.5f);
        Input.SetAxis("MoveVertical", 0);
        Assert.True(p.Health <= 0, p.Health + " at " + p.transform.position);
        // The player's death sets the game-over flag.
        Assert.True(GameManager.bGameOver);
    }

    [Fact]
    public void D8_SpawnAudioPlaysItsClipAndIsGoneOnceItHasFinished()
    {
        // 500 samples at 1000 Hz, so half a second.
        Spawner.SpawnAudio(AudioClip.Create("Pickup", 500, 1, 1000, false));
        StandIn.Step();
        AudioSource source = Assert.Single(Object.FindObjectsOfType<AudioSource>());
        Assert.Equal("Pickup", source.gameObject.name);
        Assert.True(source.isPlaying);
        // Still playing at 0.4 s and gone by 0.6 s, soon after the clip ends at 0.5.
        StandIn.Run(0.4f);
        Assert.True(source && source.isPlaying);
        StandIn.Run(0.2f);
        Assert.False(source);
    }

    static void Fountain(Vector3 position, GameObject decal)
    {
        LineRenderer line = Make("Fountain", position, typeof(LineRenderer)).GetComponent<LineRenderer>();
        // A 15-point line with a 0.2 s lifetime, dropping puddles wherever its jet lands.
        line.positionCount = 15;
        line.sharedMaterial = new Material((Shader)null);
        Fountain fountain = line.gameObject.AddComponent<Fountain>();
        StandIn.Set(fountain, "pr_Decal", decal);
        StandIn.Set(fountain, "fLifetime", 0.2f);
    }

    [Fact]
    public void D8_QueuedEffectsAppearAndDecalsOnSteepSurfacesRemoveThemselves()
    {
        Effects(StandIn.MakePrefab(new GameObject("Mark")));
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        GameObject limb = Box("Limb", new Vector3(-3, 1, -3), Vector3.one);
        // Hits on the limb go to the Body's DestructibleObject.
        limb.AddComponent<DamagebleSubObject>().Init(new GameObject("Body").AddComponent<DestructibleObject>());
        StandIn.Step();
        Assert.Equal(1, Count("Mark(Clone)")); // prespawned

        // The mark is queued: the count is unchanged right after the hit, and after one step the
        // new mark appears at the hit point on the limb's top, y 1.5.
        Shoot(new Vector3(-3, 5, -3), Vector3.down, 10);
        Assert.Equal(1, Count("Mark(Clone)"));
        StandIn.Step();
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Mark(Clone)" && t.position == new Vector3(-3, 1.5f, -3));

        GameObject puddle = new GameObject("Puddle");
        StandIn.Set(puddle.AddComponent<Effect>(), "maxAngle", 45f);
        puddle = StandIn.MakePrefab(puddle);
        Box("Wall", new Vector3(1.5f, 0, 10), new Vector3(1, 10, 4)); // right of the second jet
        Fountain(new Vector3(0, 1, 0), puddle);
        Fountain(new Vector3(0, 1, 10), puddle);
        StandIn.Set(Make("Drip", new Vector3(-5, 0.1f, 0), typeof(DecalSpawner)).GetComponent<DecalSpawner>(), "pr_Decal", puddle);
        StandIn.Run(1);
        Effect[] left = Object.FindObjectsOfType<Effect>();
        Assert.Equal(1 + 5, left.Length); // the floor jet's one, the drip's five
        // Every puddle left lies flat on the floor and on the first jet's side; those that landed
        // on the wall's upright face, steeper than maxAngle 45, removed themselves.
        Assert.All(left, e => Assert.True(Mathf.Abs(e.transform.position.y) < 1e-4f && e.transform.position.z < 5));
        // The fountains are gone after their 0.2 s lifetime.
        Assert.Empty(Object.FindObjectsOfType<Fountain>());
    }

    [Fact]
    public void D9_DamageDentsTheMeshAtTheImpact()
    {
        Mesh mesh = new Mesh();
        // Three vertices at x 0, 0.1 and 1.
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0.1f, 0, 0), new Vector3(1, 0, 0) };
        mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
        mesh.uv = new[] { Vector2.zero, Vector2.right, Vector2.one };
        mesh.triangles = new[] { 0, 1, 2 };

        GameObject can = Make("Can", new Vector3(5, 1, 0), typeof(MeshFilter));
        can.GetComponent<MeshFilter>().sharedMesh = mesh;
        can.AddComponent<DeformableObject>().TakeDamage(10, new Vector3(5, 1.05f, 0)); // 0.2 radius
        Vector3[] v = can.GetComponent<MeshFilter>().mesh.vertices;
        // The impact is 0.05 above vertex 0, so 1% of the way is 0.0005; vertex 2, 1 away, is
        // outside the radius and stays put.
        Assert.Equal(0.0005f, v[0].y, 5); // 1% of the way to the impact
        // Vertex 1 moves up and toward the impact's x of 0.
        Assert.True(v[1].y > 0 && v[1].x < 0.1f);
        Assert.Equal(new Vector3(1, 0, 0), v[2]);

        // A skinned body (no caller in the game) dents toward its pushed-in copy and gives hit feedback.
        GameObject body = Make("Body", Vector3.zero, typeof(SkinnedMeshRenderer));
        SkinnedMeshRenderer skin = body.GetComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = mesh;
        skin.sharedMaterial = new Material((Shader)null);
        DeformableSkinnedMesh deform = body.AddComponent<DeformableSkinnedMesh>();
        StandIn.Set(deform, "rInnerModel", Child(body, "Inner", false));
        deform.pr_HitFeedback = Sound("Squish", 1);
        StandIn.Step();
        deform.TakeDamageDeform(10, 2, new Vector3(0, 0.01f, 0), Vector3.down, 1, true);
        Assert.Equal(-0.0025f, skin.sharedMesh.vertices[0].y, 5); // half way to 0.005 inside
        // Vertex 2 at x 1 is left untouched, and one feedback sound is spawned.
        Assert.Equal(0f, skin.sharedMesh.vertices[2].y);
        Assert.Single(Object.FindObjectsOfType<SmartAudio>());
    }

    [Fact]
    public void D8_ContainersPickBySurfaceAndEffectsGrowThenExpire()
    {
        GameObject sparks = new GameObject("Sparks");
        sparks.transform.localScale = Vector3.one * 0.5f;
        // It starts at scale 0.5 with fGrowSpeed 5 and must stop between 1 and 1.1 within 0.5 s.
        StandIn.Set(sparks.AddComponent<Effect>(), "fGrowSpeed", 5f);
        sparks.AddComponent<Lifetime>().fLifetime = 1;
        GameObject holder = new GameObject("Impacts");
        MaterialImpactContainer dust = holder.AddComponent<MaterialImpactContainer>(); // any "Default" surface
        dust.ImpactEffects = new[] { StandIn.MakePrefab(new GameObject("Dust")) };
        MaterialImpactContainer metal = holder.AddComponent<MaterialImpactContainer>();
        // Only colliders with this material get sparks; the crate has none and gets dust.
        metal.ImpactMaterial = new PhysicMaterial("Metal");
        metal.ImpactEffects = new[] { StandIn.MakePrefab(sparks) };
        EffectsContainer effects = holder.AddComponent<EffectsContainer>();
        StandIn.Set(effects, "EffectsByMaterial", new[] { dust, metal });

        Collider pipe = Box("Pipe", new Vector3(0, 1, 0), Vector3.one).GetComponent<Collider>();
        pipe.sharedMaterial = metal.ImpactMaterial;
        Collider crate = Box("Crate", new Vector3(3, 1, 0), Vector3.one).GetComponent<Collider>();
        foreach (Collider surface in new[] { pipe, crate })
        {
            // Each effect is parented under the surface it was made on, which is where the test
            // looks for it.
            Spawner.SpawnEffect(surface.material, effects, surface.transform.position, Quaternion.identity, surface.transform);
        }
        Transform spark = Assert.Single(pipe.GetComponentsInChildren<Transform>(), t => t.name == "Sparks(Clone)");
        Assert.Single(crate.GetComponentsInChildren<Transform>(), t => t.name == "Dust(Clone)");

        StandIn.Run(0.5f);
        Assert.InRange(spark.localScale.x, 1f, 1.1f); // grown to full size, then stopped
        // With a lifetime of 1, the spark is destroyed by 1.1 s.
        StandIn.Run(0.6f);
        Assert.False(spark);
    }
}
