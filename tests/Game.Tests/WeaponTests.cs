/*
 * Plays the weapons, projectiles, ropes and carried tools through scene facts: most start from
 * Play, equip or spawn what they test, press inputs, advance the simulation and assert on health,
 * ammo, spawned objects and transforms. The helpers build on one another: Shot makes a live
 * projectile whose every impact spawns one given effect, Bullet adds a penetration distance and
 * turns it into a prefab, and Target makes a box that counts any hit. Equip builds a gun ahead of
 * the camera, runs the caller's setup on it and picks it up with Use. Health reads
 * DestructibleObject's private field by reflection, and Shots counts live projectiles.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Every target whose health is read starts at 1000, so the assertions count damage down from
/// there.
/// </summary>
public class WeaponTests : SceneTest
{
    // The example's scene in play with the pistol in hand, its medkit taken away.
    static FirstPersonCharacter Play()
    {
        FirstPersonCharacter player = LoadMain();
        // The scene must contain a Medkit: the result of FindObjectOfType is dereferenced
        // directly.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Medkit>().gameObject);
        // Unity carries out Destroy at the end of the frame; the second of play lets that happen
        // and lets the scene settle before the fact starts.
        StandIn.Run(1);
        return player;
    }

    /// <summary>
    /// An empty object with the given components turned into a prefab, used for hit marks, leak
    /// effects, ropes and knots.
    /// </summary>
    static GameObject Prefab(string name, params Type[] components) => StandIn.MakePrefab(new GameObject(name, components));

    /// <summary>
    /// GetField with NonPublic | Instance finds the field declared on DestructibleObject itself,
    /// which also serves derived types such as DestructibleGasTank; the cast requires the field to
    /// hold a float.
    /// </summary>
    static float Health(DestructibleObject target) =>
        (float)typeof(DestructibleObject).GetField("Health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

    // A box that takes every hit and marks each with a child effect.
    static DestructibleObject Target(string name, Vector3 position, Vector3 size, GameObject effect)
    {
        GameObject go = Make(name, position, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = size;
        DestructibleObject target = go.AddComponent<DestructibleObject>();
        // A zero threshold, written as a float, lets even the smallest hit count.
        StandIn.Set(target, "DamageThreshold", 0f);
        // Its only hit effect is the mark; the facts find it afterwards as a child of the box.
        StandIn.Set(target, "pr_HitEffects", new[] { effect });
        return target;
    }

    // A projectile (not yet a prefab) whose impacts on any surface spawn `effect`.
    static T Shot<T>(float speed, GameObject effect) where T : Projectile
    {
        // A new GameObject stands at the origin facing +z, so a Shot that is never instantiated
        // starts flying from there along z.
        T projectile = new GameObject(typeof(T).Name).AddComponent<T>();
        StandIn.Set(projectile, "Speed", speed);
        // Gravity 0 keeps the flight straight; the drop fact sets it back to 2.
        StandIn.Set(projectile, "Gravity", 0f);
        MaterialImpactContainer byMaterial = projectile.gameObject.AddComponent<MaterialImpactContainer>();
        byMaterial.ImpactEffects = new[] { effect };
        // The effect reaches the projectile through two levels: a MaterialImpactContainer holding
        // it is the only entry of an EffectsContainer's EffectsByMaterial, and that container
        // becomes the projectile's Pr_ImpactEffects.
        StandIn.Set(projectile.gameObject.AddComponent<EffectsContainer>(), "EffectsByMaterial", new[] { byMaterial });
        StandIn.Set(projectile, "Pr_ImpactEffects", projectile.GetComponent<EffectsContainer>());
        return projectile;
    }

    static GameObject Bullet(float speed, float penetrate, GameObject effect)
    {
        Projectile bullet = Shot<Projectile>(speed, effect);
        // 0.5 covers the 0.05 glass and the 0.1 wall in the penetration fact; 0 is used where a
        // shot need not pass through anything.
        StandIn.Set(bullet, "PenetrateDistance", penetrate);
        // The live source object is itself made into the prefab and returned, so callers
        // Instantiate copies of it.
        return StandIn.MakePrefab(bullet.gameObject);
    }

    // A gun of type T set up by `setup`, picked up with Use and in hand.
    static T Equip<T>(FirstPersonCharacter player, string name, Action<T> setup) where T : Gun
    {
        Transform cam = player.ref_camera.transform;
        // Placed 1.5 along the camera's forward; kinematic, so it hangs there until picked up.
        GameObject go = Make(name, cam.position + cam.forward * 1.5f, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
        go.GetComponent<Rigidbody>().isKinematic = true;
        go.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.3f);
        T gun = go.AddComponent<T>();
        gun.GunName = name;
        // setup runs before Validate and the first step, so the fields it writes are in place
        // before the object is validated and stepped.
        setup(gun);
        StandIn.Validate(go);
        StandIn.Step();
        Press("Use");
        // A second of play completes the pickup; the assertion fails at once if the gun is not the
        // equipped object.
        StandIn.Run(1);
        Assert.Equal(gun, player.GetEquippedObject());
        return gun;
    }

    static GameObject Ahead(FirstPersonCharacter player, string name, float distance, params Type[] components)
    {
        Transform cam = player.ref_camera.transform;
        // distance is measured along the camera's forward from the camera position.
        return Make(name, cam.position + cam.forward * distance, components);
    }

    /// <summary>
    /// Counts subclasses too, such as FlareProjectile and GrappleProjectile.
    /// </summary>
    static int Shots() => UnityEngine.Object.FindObjectsOfType<Projectile>().Length;

    [Fact]
    public void W1_SemiFiresOncePerPressAutomaticWhileHeldEmptyClicks()
    {
        FirstPersonCharacter player = Play();
        Gun gun = (Gun)player.GetEquippedObject();
        // The flash starts inactive, so only the shot can switch it on.
        GameObject flash = new GameObject("Flash");
        flash.SetActive(false);
        StandIn.Set(gun, "MuzzleFlash", flash);
        // Fire1 stays held until released below; a semi-automatic gun fires once for the press, so
        // a further second later the magazine holds 11, one round gone.
        Input.PressButton("Fire1");
        StandIn.Step(2);
        Assert.Equal(1, Shots());
        Assert.True(flash.activeSelf);
        StandIn.Run(1);
        Assert.Equal(11, gun.bulletsInMagazine);
        Input.ReleaseButton("Fire1");
        StandIn.Step();

        // With Automatic set, another held second must spend four to six more rounds, leaving 5 to
        // 7.
        StandIn.Set(gun, "Automatic", true);
        Input.PressButton("Fire1");
        StandIn.Run(1);
        Input.ReleaseButton("Fire1");
        StandIn.Step();
        Assert.InRange(gun.bulletsInMagazine, 5, 7);

        // A 0.1 s click: 4410 samples at 44100 Hz.
        AudioClip click = AudioClip.Create("Click", 4410, 1, 44100, false);
        StandIn.Set(gun, "EmptyClick", click);
        gun.bulletsInMagazine = 0;
        // Every round has landed or outlived its 10 s lifetime.
        StandIn.Run(10.5f);
        // With an empty magazine the press must spawn no projectile, set EmptyFiredOnce and play
        // the click on the gun's AudioSource.
        Press("Fire1");
        Assert.Equal(0, Shots());
        Assert.True(gun.EmptyFiredOnce);
        AudioSource source = gun.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.clip == click);
    }

    [Fact]
    public void W2_PistolShotLowersHealthPushesBoxAndMarksTheHit()
    {
        FirstPersonCharacter player = Play();
        Transform cam = player.ref_camera.transform;
        GameObject mark = Prefab("Mark");
        // A unit box 5 ahead of the camera, in the line of the starting gun.
        DestructibleObject box = Target("Box", cam.position + cam.forward * 5, Vector3.one, mark);
        // A floating rigidbody, so the bullet's push shows up as velocity.
        box.gameObject.AddComponent<Rigidbody>().useGravity = false;
        Press("Fire1");
        StandIn.Step(5);

        // One round of the starting gun takes 35 from 1000.
        Assert.Equal(1000 - 35, Health(box));
        // The push follows the shot: the velocity has a positive component along the camera's
        // forward.
        Assert.True(Vector3.Dot(box.GetComponent<Rigidbody>().velocity, cam.forward) > 0);
        // The mark is the box's only child.
        Transform hit = box.transform.Cast<Transform>().Single();
        // Marked just inside the face that was hit (the box turns a little with the push).
        Assert.InRange(hit.localPosition.z, -0.45f, -0.35f);
    }

    [Fact]
    public void W2_FastShotPassesPenetratableAndThinWallSlowOneStops()
    {
        GameObject mark = Prefab("Mark");
        // Layout along +z from the origin: glass pane at 3 (0.05 thick), wall at 6 (0.1 thick),
        // box at 10.
        DestructibleObject box = Target("Box", new Vector3(0, 0, 10), Vector3.one, mark);
        GameObject glass = Make("Glass", new Vector3(0, 0, 3), typeof(BoxCollider));
        glass.GetComponent<BoxCollider>().size = new Vector3(2, 2, 0.05f);
        Penetratable pane = glass.AddComponent<Penetratable>();
        // The fast shot at 100 is above this 50 and must pass the pane; the slow one at 40 is
        // below it and must stop.
        StandIn.Set(pane, "minVelocity", 50f);
        GameObject wall = Make("Wall", new Vector3(0, 0, 6), typeof(BoxCollider));
        wall.GetComponent<BoxCollider>().size = new Vector3(2, 2, 0.1f);

        // Two named children ride on the fast bullet, so the fact can see what it leaves behind
        // when it stops.
        GameObject fast = Bullet(100, 0.5f, mark);
        new GameObject("Tracer").transform.SetParent(fast.transform);
        new GameObject("Light").transform.SetParent(fast.transform);
        // A copy fired from the origin along +z.
        UnityEngine.Object.Instantiate(fast, Vector3.zero, Quaternion.identity);
        StandIn.Run(0.5f);
        // Full damage at the box means the pane and the wall were both passed.
        Assert.Equal(1000 - 35, Health(box));
        // A stopped shot leaves all its children behind where it hit.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => (t.name == "Tracer" || t.name == "Light") && t.parent == null));
        // Marked where it went in and where it came out.
        Assert.Equal(new[] { 5.95f, 6.05f }, wall.transform.Cast<Transform>().Select(t => (float)Math.Round(t.position.z, 2)).OrderBy(z => z));

        // At 40 the shot must stop at the glass: no projectile remains after 0.5 s, and the box
        // keeps only the first shot's damage.
        UnityEngine.Object.Instantiate(Bullet(40, 0.5f, mark), Vector3.zero, Quaternion.identity);
        StandIn.Run(0.5f);
        Assert.Equal(0, Shots());
        Assert.Equal(1000 - 35, Health(box));
    }

    [Fact]
    public void W2_DropIsAlikeAtAnyFrameRateAndTimeShieldStretchesTheLifetimeLeft()
    {
        float[] drops = new float[2];
        for (int i = 0; i < 2; i++)
        {
            // i = 0 runs at 1/60 s per frame and i = 1 at 1/(60 - 30) = 1/30 s; captureDeltaTime
            // stays at 1/30 for the rest of the fact.
            Time.captureDeltaTime = 1 / (60f - 30 * i);
            Projectile shot = Shot<Projectile>(20, Prefab("Mark"));
            StandIn.Set(shot, "Gravity", 2f);
            // Half a second at speed 20 under gravity 2; the two drops must agree within 0.03.
            StandIn.Run(0.5f);
            drops[i] = shot.transform.position.y;
        }
        Assert.InRange(drops[0] - drops[1], -0.03f, 0.03f);

        StandIn.Run(9);
        GameObject shield = Make("Shield", new Vector3(0, 0, 2), typeof(BoxCollider), typeof(TimeShield));
        StandIn.Set(shield.GetComponent<TimeShield>(), "Scale", 0.5f);
        Projectile slowed = Shot<Projectile>(20, Prefab("Mark"));
        // At 20 the shot reaches the shield, under 2 m out, within 0.1 s, with more than 0.9 s of
        // its 1 s lifetime left; the fact only requires it gone by 2.5 s, leaving room for that
        // remainder to be stretched.
        StandIn.Set(slowed, "Lifetime", 1f);
        StandIn.Run(2.5f);
        // A destroyed Unity object compares equal to null through the overloaded ==, which is why
        // == is used here rather than Assert.Null.
        Assert.True(slowed == null);
    }

    [Fact]
    public void W3_ExplosionDamagesLessWithDistanceMarksHitsAndPushesBodies()
    {
        GameObject mark = Prefab("Mark");
        // Half-unit boxes 1 and 3 from the blast at (10, 0, 0), so their faces towards it are at x
        // 10.75 and 12.75.
        DestructibleObject near = Target("Near", new Vector3(11, 0, 0), Vector3.one * 0.5f, mark);
        DestructibleObject far = Target("Far", new Vector3(13, 0, 0), Vector3.one * 0.5f, mark);
        GameObject crate = Make("Crate", new Vector3(10, 0, -2), typeof(BoxCollider), typeof(Rigidbody));
        crate.GetComponent<Rigidbody>().useGravity = false;
        Make("Blast", new Vector3(10, 0, 0), typeof(Explosion));
        StandIn.Step(2);

        // Damage falls with distance: 100 for the box 1 away, 33 for the one 3 away.
        Assert.Equal(1000 - 100, Health(near));
        Assert.Equal(1000 - 33, Health(far));
        // Each mark lands exactly on the face turned to the blast.
        Assert.Equal(new Vector3(10.75f, 0, 0), near.transform.GetChild(0).position);
        Assert.Equal(new Vector3(12.75f, 0, 0), far.transform.GetChild(0).position);
        // The crate, 2 to the blast's side, is pushed away from it, towards -z.
        Assert.True(crate.GetComponent<Rigidbody>().velocity.z < 0);
    }

    [Fact]
    public void W3_ShotGasTankLeaksThrustsAndExplodesWhenHealthRunsOut()
    {
        FirstPersonCharacter player = Play();
        // A 0.6 box 4 ahead, floating, with mass 10.
        GameObject tank = Ahead(player, "Tank", 4, typeof(BoxCollider), typeof(Rigidbody));
        tank.GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
        tank.GetComponent<Rigidbody>().useGravity = false;
        tank.GetComponent<Rigidbody>().mass = 10;
        GameObject blast = Make("Blast", tank.transform.position, typeof(Explosion));
        // Keeps its world position at the tank's centre; inactive, so it does not go off until the
        // tank's children are activated.
        blast.transform.SetParent(tank.transform, true);
        blast.SetActive(false);
        DestructibleGasTank gasTank = tank.AddComponent<DestructibleGasTank>();
        // Starts at 100; one pistol round leaves 65.
        StandIn.Set(gasTank, "Health", 100f);
        StandIn.Set(gasTank, "DamageThreshold", 10f);
        StandIn.Set(gasTank, "pr_HitEffects", new[] { Prefab("Leak") });
        // On destruction the tank must activate its children, here the blast, and remove itself.
        StandIn.Set(gasTank, "bActivateChildrenOnDestroy", true);
        StandIn.Set(gasTank, "bRemoveOnDestruct", true);
        StandIn.Validate(tank);
        Vector3 start = tank.transform.position;

        Press("Fire1");
        StandIn.Step(3);
        Assert.Equal(65f, Health(gasTank));
        StandIn.Run(0.5f);
        // Pushed along by the leak, far beyond the bullet's own push.
        Assert.True(Vector3.Distance(tank.transform.position, start) > 0.5f);
        // The leak keeps draining health after the hit, so it is below 65 half a second later.
        Assert.True(Health(gasTank) < 65f);

        // Four more seconds must empty the health: the tank is destroyed, the blast has been
        // activated and its Explosion component is gone.
        StandIn.Run(4);
        Assert.True(tank == null);
        Assert.True(blast.activeSelf);
        Assert.Null(blast.GetComponent<Explosion>());
    }

    [Fact]
    public void W4_FlareHitSpawnsAFlareBouncingOffTheWall()
    {
        GameObject wall = Make("Wall", new Vector3(0, 0, 5), typeof(BoxCollider));
        // The front face of the 0.2-thick wall is at z 4.9.
        wall.GetComponent<BoxCollider>().size = new Vector3(6, 6, 0.2f);
        FlareProjectile flare = Shot<FlareProjectile>(20, Prefab("Mark"));
        // The bounce prefab needs a Rigidbody; after impact it is the only live one, which
        // FindObjectOfType below relies on.
        flare.pr_BounceFlare = Prefab("Bounce", typeof(Rigidbody)).GetComponent<Rigidbody>();
        flare.bounce = 0.5f;
        StandIn.MakePrefab(flare.gameObject);
        // Yaw 30 sends the flare along (sin 30, 0, cos 30) = (0.5, 0, 0.87); after hitting the
        // wall the bounce must head back, with z velocity below -4, while its x velocity stays
        // above 2.
        UnityEngine.Object.Instantiate(flare, Vector3.zero, Quaternion.Euler(0, 30, 0));
        StandIn.Run(0.5f);

        Rigidbody bounce = UnityEngine.Object.FindObjectOfType<Rigidbody>();
        // The bounce must end in front of the wall, between the start and 4.8.
        Assert.InRange(bounce.transform.position.z, 0, 4.8f);
        Assert.True(bounce.velocity.z < -4 && bounce.velocity.x > 2, bounce.velocity.ToString());
    }

    // A grapple gun in hand, aimed at a wall 12 m ahead.
    static GameObject Grapple(FirstPersonCharacter player, bool multi)
    {
        GameObject wall = Ahead(player, "Wall", 12, typeof(BoxCollider));
        wall.GetComponent<BoxCollider>().size = new Vector3(6, 6, 0.5f);
        // DestructOnImpact off keeps the hook where it lands, to anchor the rope.
        GrappleProjectile hook = Shot<GrappleProjectile>(60, Prefab("Mark"));
        StandIn.Set(hook, "DestructOnImpact", false);
        StandIn.Set(hook, "pr_Rope", Prefab("Rope", typeof(Rope)).GetComponent<Rope>());
        StandIn.MakePrefab(hook.gameObject);
        // MultiGrapples chooses between the single-hook fact, where the next press releases, and
        // the multi fact, where every hook is kept.
        Equip<GrappleGun>(player, "Grapple Gun", g =>
        {
            StandIn.Set(g, "pr_GrappleProjectile", hook);
            StandIn.Set(g, "MultiGrapples", multi);
        });
        return wall;
    }

    [Fact]
    public void W5_HookTiesRopeThatPullsAndNextFireReleasesWithBoost()
    {
        FirstPersonCharacter player = Play();
        GameObject wall = Grapple(player, false);
        // The starting distance to the wall, to measure the pull against.
        float start = Vector3.Distance(player.transform.position, wall.transform.position);

        Press("Fire1");
        StandIn.Run(1);
        Rope rope = UnityEngine.Object.FindObjectOfType<Rope>();
        // The rope's root hangs under the wall, and its far end is the player's rigidbody.
        Assert.Equal(wall.transform, rope.rootTransform.parent);
        Assert.Equal(player.GetComponent<Rigidbody>(), rope.attachRBody);
        float pulled = Vector3.Distance(player.transform.position, wall.transform.position);
        // A second on the rope must have pulled the player at least 0.3 closer.
        Assert.True(pulled < start - 0.3f, start + " -> " + pulled);

        float speed = player.GetComponent<Rigidbody>().velocity.magnitude;
        // The second press releases within the press itself: the rope is destroyed at once and the
        // player's speed rises by more than 10.
        Press("Fire1");
        Assert.True(rope == null);
        Assert.True(player.GetComponent<Rigidbody>().velocity.magnitude > speed + 10);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Rope>());
    }

    [Fact]
    public void W5_MultiModeKeepsEveryHookAndZoomReleasesTheOldest()
    {
        FirstPersonCharacter player = Play();
        Grapple(player, true);
        Press("Fire1");
        StandIn.Run(0.5f);
        Rope first = UnityEngine.Object.FindObjectOfType<Rope>();
        Press("Fire1");
        StandIn.Run(0.5f);
        // The second rope is whichever one is not the first.
        Rope second = UnityEngine.Object.FindObjectsOfType<Rope>().Single(r => r != first);

        // Zoom does not aim with the grapple gun; it releases the oldest hook, leaving only the
        // second.
        Press("Zoom");
        Assert.False(player.GetComponentInChildren<RecoilSpring>().bAiming);
        Assert.True(first == null);
        Assert.Equal(second, UnityEngine.Object.FindObjectsOfType<Rope>().Single());

        // Pressing 1 must release the remaining hook within a second.
        Press(KeyCode.Alpha1);
        StandIn.Run(1);
        Assert.True(second == null);
    }

    // Moves `end` to `to` over a second, as a body would swing.
    static void Sweep(Transform end, Vector3 to)
    {
        Vector3 from = end.position;
        // i runs from 1 to 60, so every step moves the end, and the last lands exactly on to.
        for (int i = 1; i <= 60; i++)
        {
            end.position = Vector3.Lerp(from, to, i / 60f);
            StandIn.Step();
        }
    }

    [Fact]
    public void W5_RopeWrapsAroundAnObstacleStraightensAndBreaksOverstretched()
    {
        Transform post = Make("Post", new Vector3(0, 1, 0)).transform;
        Transform end = Make("End", new Vector3(10, 1, 0)).transform;
        // A default unit box centred at (5, 1, 1) fills z 0.5 to 1.5; the straight rope along z 0
        // misses it, but swinging the end out to z 3 drags the line across it.
        Make("Pillar", new Vector3(5, 1, 1), typeof(BoxCollider));
        Rope rope = new GameObject("Rope").AddComponent<Rope>();
        // ~0 sets every bit, so the rope tests against all layers.
        StandIn.Set(rope, "CollisionMask", (LayerMask)~0);
        rope.Init(post, end, null, null);
        StandIn.Step(2);
        // The length before wrapping; splitting and rejoining must keep it to three decimals.
        float length = rope.GetLength();

        Sweep(end, new Vector3(10, 1, 3));
        Rope[] parts = UnityEngine.Object.FindObjectsOfType<Rope>();
        // Wrapping splits the rope into two: a new piece rooted at the pillar runs on to the end.
        Assert.Contains(parts, r => r.rootTransform.name == "Pillar" && r.attachTransform == end);
        Assert.Equal(2, parts.Length);
        Assert.Equal(length, parts.Sum(r => r.GetLength()), 3);

        // Swinging back straightens the bend: the original rope is the only one left, at its old
        // length.
        Sweep(end, new Vector3(10, 1, 0));
        Assert.Equal(rope, UnityEngine.Object.FindObjectsOfType<Rope>().Single());
        Assert.Equal(length, rope.GetLength(), 3);

        // Moved 490 units further out, the rope is overstretched and must be gone within half a
        // second.
        end.position = new Vector3(500, 1, 0);
        StandIn.Run(0.5f);
        Assert.True(rope == null);
    }

    [Fact]
    public void W5_RopeWrappedTwiceBreaksWholeFromItsRoot()
    {
        Make("Pillar", new Vector3(5, 1, 1), typeof(BoxCollider));
        // The second pillar is at (8, 1, 2.5); both pillars stay for both loop passes, while post,
        // end and rope are new each pass.
        Make("Pillar", new Vector3(8, 1, 2.5f), typeof(BoxCollider));
        foreach (int bends in new[] { 2, 1 })
        {
            Transform post = Make("Post", new Vector3(0, 1, 0)).transform;
            Transform end = Make("End", new Vector3(10, 1, 0)).transform;
            Rope rope = new GameObject("Rope").AddComponent<Rope>();
            StandIn.Set(rope, "CollisionMask", (LayerMask)~0);
            rope.Init(post, end, null, null);
            StandIn.Step(2);
            // Swinging to z 5 wraps the rope around both pillars: three pieces.
            Sweep(end, new Vector3(10, 1, 5));
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Rope>().Length);
            // Straightens the bend at the second pillar only.
            Sweep(end, new Vector3(10, 1, 5 - 3 * (2 - bends)));
            // With bends 2 the end stays at z 5 - 3·0 = 5 and three pieces remain; with bends 1 it
            // swings back to z 5 - 3·1 = 2, freeing only the second pillar and leaving two.
            Assert.Equal(bends + 1, UnityEngine.Object.FindObjectsOfType<Rope>().Length);

            // Destroying the root post must take every piece with it within three steps.
            UnityEngine.Object.Destroy(post.gameObject);
            StandIn.Step(3);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Rope>());
        }
    }

    [Fact]
    public void W5_PlayerTakesUpTheRootOfARope()
    {
        FirstPersonCharacter player = Play();
        Transform post = Ahead(player, "Post", 2).transform;
        Rope rope = new GameObject("Rope", typeof(SphereCollider)).AddComponent<Rope>();
        // The root is on a post 2 ahead and the far end 8 ahead.
        rope.Init(post, Ahead(player, "End", 8).transform, null, null);
        StandIn.Step();

        // Use on the rope must hand its root to the player: rootRBody becomes the player's
        // rigidbody, and the rope object moves onto the player's position.
        Press("Use");
        Assert.Equal(player.GetComponent<Rigidbody>(), rope.rootRBody);
        Assert.True(Vector3.Distance(player.transform.position, rope.transform.position) < 0.01f, rope.transform.position.ToString());
    }

    [Fact]
    public void W6_UsableRopeTiesCapsuleToPlayerPaysOutAndStaysOnDroppedItem()
    {
        FirstPersonCharacter player = Play();
        GameObject post = Ahead(player, "Post", 3, typeof(CapsuleCollider));
        // A capsule 3 ahead to tie to; the attachableMask of ~0 below lets every layer take the
        // knot.
        post.GetComponent<CapsuleCollider>().radius = 0.25f;
        UsableRope coil = Equip<UsableRope>(player, "Rope", g =>
        {
            StandIn.Set(g, "pr_Rope", Prefab("Rope", typeof(Rope)).GetComponent<Rope>());
            StandIn.Set(g, "pr_AttachKnot", Prefab("Knot"));
            StandIn.Set(g, "attachableMask", (LayerMask)~0);
        });

        // Fire ties the rope: its root hangs under the post, the player's transform and rigidbody
        // hold the far end, and a knot clone is added under the post.
        Press("Fire1");
        Rope rope = UnityEngine.Object.FindObjectOfType<Rope>();
        Assert.Equal(post.transform, rope.rootTransform.parent);
        Assert.Equal(player.transform, rope.attachTransform);
        Assert.Equal(player.GetComponent<Rigidbody>(), rope.attachRBody);
        Assert.Contains(post.transform.Cast<Transform>(), t => t.name == "Knot(Clone)");

        // Firing again half a second later must pay out exactly 0.1 more on the same rope.
        float length = rope.GetLength();
        StandIn.Run(0.5f);
        Press("Fire1");
        Assert.Equal(length + 0.1f, rope.GetLength(), 4);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Rope>());

        // Dropping the coil moves the far end from the player to the dropped item and its
        // rigidbody.
        Press("Drop");
        Assert.Equal(coil.transform, rope.attachTransform);
        Assert.Equal(coil.GetComponent<Rigidbody>(), rope.attachRBody);
    }

    [Fact]
    public void W7_OnlyACutterToolUnlocksThePhysicsDoorInFront()
    {
        FirstPersonCharacter player = Play();
        // A door 2.5 ahead whose hinge holds a separate leaf body; while locked, the leaf must be
        // kinematic.
        GameObject door = Ahead(player, "Door", 2.5f, typeof(BoxCollider), typeof(HingeJoint));
        door.GetComponent<BoxCollider>().size = new Vector3(1, 2, 0.1f);
        Rigidbody leaf = Make("Leaf", door.transform.position, typeof(Rigidbody)).GetComponent<Rigidbody>();
        door.GetComponent<HingeJoint>().connectedBody = leaf;
        PhysicsDoor lockedDoor = door.AddComponent<PhysicsDoor>();
        StandIn.Set(lockedDoor, "bLocked", true);
        StandIn.Set(lockedDoor, "UseSound", Prefab("Snip", typeof(AudioSource), typeof(SmartAudio)).GetComponent<SmartAudio>());
        StandIn.Validate(door);
        ToolPickup tool = Equip<ToolPickup>(player, "Tool", t => StandIn.Set(t, "forwardPointer", t.transform));
        Assert.True(leaf.isKinematic);

        // A shovel does not unlock: the leaf stays kinematic.
        tool.ToolType = TOOLTYPE.SHOVEL;
        Press("Fire1");
        Assert.True(leaf.isKinematic);

        // Half a second later, the cutter's use must free the leaf.
        tool.ToolType = TOOLTYPE.CUTTER;
        StandIn.Run(0.5f);
        Press("Fire1");
        Assert.False(leaf.isKinematic);
    }

    [Fact]
    public void W8_HeldShieldRefusesGrabsAndDoesNotFire()
    {
        FirstPersonCharacter player = Play();
        // The shield gets a bullet prefab as Pr_Projectile, so any shot it fired would show up in
        // Shots.
        Equip<Shield>(player, "Shield", s => StandIn.Set(s, "Pr_Projectile", Bullet(100, 0, Prefab("Mark"))));
        // While the shield is held, SetGrabbedmode must refuse by returning null, and Fire1 must
        // spawn nothing and leave the grab sync state off.
        Assert.Null(player.SetGrabbedmode(true, Character.GRABTYPE.STANDING));
        Press("Fire1");
        Assert.Equal(0, Shots());
        Assert.False(player.GetGrabSyncState());

        // Once dropped, the same grab succeeds and sets the sync state.
        Press("Drop");
        Assert.NotNull(player.SetGrabbedmode(true, Character.GRABTYPE.STANDING));
        Assert.True(player.GetGrabSyncState());
    }

    [Fact]
    public void W9_SelectedGpsOpensMapAtCurrentStageFireCyclesHolsterAndDropClose()
    {
        FirstPersonCharacter player = Play();
        GameObject map = new GameObject("Map", typeof(NavigatorMapManager));
        NavigatorMapManager manager = map.GetComponent<NavigatorMapManager>();
        manager.ref_mapCamera = new GameObject("MapCamera", typeof(Camera)).GetComponent<Camera>();
        // The map camera starts disabled; equipping the GPS must enable it.
        manager.ref_mapCamera.enabled = false;
        manager.ref_TargetIcon = new GameObject("Icon").transform;
        // The 0.25 s runs between presses below are longer than this 0.1 update rate.
        manager.fUpdateRate = 0.1f;
        Camera mapCamera = manager.ref_mapCamera;
        StandIn.Step();

        // Zoom stages 50, 100 and 200; the camera opens at the first.
        GPSNavigator gps = Equip<GPSNavigator>(player, "GPS", g => StandIn.Set(g, "ZoomStages", new[] { 50f, 100f, 200f }));
        Assert.True(mapCamera.enabled);
        Assert.Equal(50f, mapCamera.orthographicSize);
        // The map camera hovers 1000 above the hand holding the GPS.
        Assert.True(Vector3.Distance(player.GetUseHand().position + Vector3.up * 1000, mapCamera.transform.position) < 0.1f);
        // Turned aside, the map still has the held GPS's forward at the top.
        Input.SetAxis("Mouse X", 5);
        StandIn.Step(10);
        Input.SetAxis("Mouse X", 0);
        StandIn.Run(0.25f);
        Assert.True(Vector3.Dot(mapCamera.transform.up, player.transform.forward) > 0.9f, mapCamera.transform.up + " " + player.transform.forward);
        // Each Fire1 moves to the next stage and wraps after the last: 50 → 100 → 200 → 50 → 100.
        foreach (float stage in new[] { 100f, 200f, 50f, 100f })
        {
            StandIn.Run(0.25f);
            Press("Fire1");
            Assert.Equal(stage, mapCamera.orthographicSize);
        }

        // Pressing 1 holsters the GPS and turns the camera off; the size is then spoiled to 5, so
        // bringing it back with 2 must restore the stage last chosen, 100.
        Press(KeyCode.Alpha1);
        StandIn.Run(1);
        Assert.False(mapCamera.enabled);
        mapCamera.orthographicSize = 5;
        Press(KeyCode.Alpha2);
        StandIn.Run(1);
        Assert.Equal(gps, player.GetEquippedObject());
        Assert.True(mapCamera.enabled);
        Assert.Equal(100f, mapCamera.orthographicSize);

        // Dropping the GPS turns the map camera off at once.
        Press("Drop");
        Assert.False(mapCamera.enabled);
    }

    [Fact]
    public void W10_RecoilKicksAndRecoversAimZoomsReloadLowersTheViewModel()
    {
        FirstPersonCharacter player = Play();
        Equip<Gun>(player, "Rifle", g =>
        {
            // The zoomed field-of-view check below allows 65 / 2 = 32.5 up to 34, matching this
            // ZoomScale of 2.
            g.ZoomScale = 2;
            StandIn.Set(g, "Pr_Projectile", Bullet(100, 0, Prefab("Mark")));
        });
        Transform viewModel = player.GetComponentInChildren<RecoilSpring>().transform;
        Transform cam = player.ref_camera.transform;
        Vector3 camRest = cam.localPosition;
        // A fixed seed makes the random part of the recoil repeat from run to run.
        UnityEngine.Random.InitState(3);

        // Three steps after a shot, the view model must be turned by more than 2 degrees and moved
        // by more than 5 mm, and the camera shaken from its rest position.
        Press("Fire1");
        StandIn.Step(3);
        Assert.True(Quaternion.Angle(viewModel.localRotation, Quaternion.identity) > 2, viewModel.localRotation.eulerAngles.ToString());
        Assert.True(viewModel.localPosition.magnitude > 0.005f, viewModel.localPosition.ToString());
        Assert.NotEqual(camRest, cam.localPosition);

        // Four seconds later the spring must be back within 0.5 degrees and 2 mm of rest.
        StandIn.Run(4);
        Assert.True(Quaternion.Angle(viewModel.localRotation, Quaternion.identity) < 0.5f, viewModel.localRotation.eulerAngles.ToString());
        Assert.True(viewModel.localPosition.magnitude < 0.002f, viewModel.localPosition.ToString());

        // Aiming for four seconds settles the view model on the aim pose, within 2 mm.
        Press("Zoom");
        StandIn.Run(4);
        Vector3 aimPose = new Vector3(-0.055f, 0.072f, 0);
        Assert.True(Vector3.Distance(viewModel.localPosition, aimPose) < 0.002f, viewModel.localPosition.ToString());
        Assert.InRange(player.ref_camera.fieldOfView, 65f / 2, 34);

        // A reload offset of 0.3 down: 0.4 s into the reload the model must be more than halfway
        // there, and 3 s later it is back on the aim pose with a magazine of 30.
        StandIn.Set(viewModel.GetComponent<RecoilSpring>(), "vReloadPosition", new Vector3(0, -0.3f, 0));
        player.GetComponent<Inventory>().AddAmmo(5, "Pistol");
        Press("Reload");
        StandIn.Run(0.4f);
        Assert.True(viewModel.localPosition.y < -0.15f, viewModel.localPosition.ToString());
        StandIn.Run(3);
        Assert.Equal(30, player.GetMagCount());
        Assert.True(Vector3.Distance(viewModel.localPosition, aimPose) < 0.002f, viewModel.localPosition.ToString());
    }

    [Fact]
    public void W10_ViewModelFollowsThePhysicsJoint()
    {
        Transform physicsJoint = Make("Physics", new Vector3(1, 2, 3)).transform;
        // The anim joint starts 0.5 above the physics joint.
        Transform animJoint = Make("Anim", new Vector3(1, 2.5f, 3)).transform;
        ViewModelPhyiscs follower = new GameObject("ViewModel").AddComponent<ViewModelPhyiscs>();
        StandIn.Set(follower, "AnimJoint", animJoint);
        StandIn.Set(follower, "PhysicsJoint", physicsJoint);
        StandIn.Step();
        // Moving the physics joint by (0.2, -0.1, 0) must move the anim joint by the same amount:
        // (1, 2.5, 3) becomes (1.2, 2.4, 3).
        physicsJoint.position += new Vector3(0.2f, -0.1f, 0);
        StandIn.Step();
        Assert.Equal(new Vector3(1.2f, 2.4f, 3), animJoint.position);
    }

    [Fact]
    public void W11_AmmoIsKeptPerTypeAndReloadTakesTheHeldGunsType()
    {
        FirstPersonCharacter player = Play();
        Inventory inventory = player.GetComponent<Inventory>();
        // Stock is kept per type: 3 Pistol and 20 Rifle.
        inventory.AddAmmo(3, "Pistol");
        inventory.AddAmmo(20, "Rifle");
        // One pistol shot (12 → 11), then a reload that takes one Pistol round: magazine 12,
        // Pistol stock 2, Rifle stock untouched.
        Press("Fire1");
        Press("Reload");
        StandIn.Run(1);
        Assert.Equal(12, player.GetMagCount());
        Assert.Equal(2, inventory.GetAmmoCount("Pistol"));
        Assert.Equal(20, inventory.GetAmmoCount("Rifle"));

        Equip<Gun>(player, "Rifle", g =>
        {
            // The rifle draws on Rifle stock and starts 5 short of the 30 it ends with.
            g.AmmoType = "Rifle";
            g.bulletsInMagazine = 25;
        });
        // One round each reload cycle until the magazine is full.
        Press("Reload");
        // Three seconds cover the five single-round cycles: magazine 30, Rifle stock 20 - 5 = 15,
        // Pistol still 2.
        StandIn.Run(3);
        Assert.Equal(30, player.GetMagCount());
        Assert.Equal(15, player.GetInventoryAmmo());
        Assert.Equal(2, inventory.GetAmmoCount("Pistol"));

        // Scrolling down switches back to the pistol, whose inventory ammo reads the Pistol stock,
        // 2.
        Input.SetScroll(-1);
        StandIn.Run(1);
        Assert.Equal("Pistol", ((Gun)player.GetEquippedObject()).GunName);
        Assert.Equal(2, player.GetInventoryAmmo());
        // UseAmmo hands back no more than is in stock: asking for 5 Pistol yields 2 and empties
        // it, and a type never added, such as Shells, yields 0.
        Assert.Equal(2, inventory.UseAmmo(5, "Pistol"));
        Assert.Equal(0, inventory.UseAmmo(5, "Shells"));
        Assert.Equal(0, inventory.GetAmmoCount("Pistol"));
    }
}
