using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>The player's use, pull, shield, guns, car seat and footsteps.</summary>
public class PlayerActionTests : SceneTest
{
    /// <summary>
    /// Shortcut to the Inventory on the player's object, through which tests read owned guns and
    /// ammo counts.
    /// </summary>
    static Inventory Inv(FirstPersonCharacter player) => player.GetComponent<Inventory>();
    /// <summary>
    /// True while the canvas's use crosshair is active; the tests treat that as the player
    /// currently targeting something usable.
    /// </summary>
    static bool Crosshair => GameManager.getInstance().rCanvasManager.UseCrosshair.activeSelf;

    // The example's scene in play, its medkit taken away so nothing usable is in front of the player.
    static FirstPersonCharacter Play()
    {
        FirstPersonCharacter player = LoadMain();
        Object.Destroy(Object.FindObjectOfType<Medkit>().gameObject);
        // Advances a second of play before returning, so every test starts from the same elapsed
        // state with the medkit already gone.
        StandIn.Run(1);
        return player;
    }

    // An object with a box collider `distance` in front of the player's eyes.
    static GameObject Ahead(FirstPersonCharacter player, string name, float distance, Vector3 size)
    {
        Transform cam = player.ref_camera.transform;
        // The centre lands on the view ray, so a distance of 1.6 puts it 1.6 m from the eyes; the
        // box collider is its only collider and size sets its extents.
        GameObject go = Make(name, cam.position + cam.forward * distance, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = size;
        return go;
    }

    // A gun lying in the world, built as the example's pistol prefab.
    static Gun MakeGun(string name)
    {
        // Built at the origin; UseAhead later moves it in front of the player.
        GameObject go = Make(name, Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
        go.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.3f);
        Gun gun = go.AddComponent<Gun>();
        // GunName and AmmoType share the name, so ammo for this gun is counted under that same
        // key, as GetAmmoCount("Rifle") reads it in P10.
        gun.GunName = gun.AmmoType = name;
        // Twelve rounds here is what a duplicate pickup adds to reserve in P10.
        gun.MagazineSize = 12;
        StandIn.Validate(go);
        return gun;
    }

    // Puts a pickup 1.5 m in front of the player's eyes and presses Use on it.
    static void UseAhead(FirstPersonCharacter player, Component item)
    {
        Transform cam = player.ref_camera.transform;
        // Kinematic so gravity cannot carry the pickup off the view ray during the frame stepped
        // before Use.
        item.GetComponent<Rigidbody>().isKinematic = true;
        item.transform.position = cam.position + cam.forward * 1.5f;
        // One frame lets targeting pick up the item before the button press reaches the player.
        StandIn.Step();
        Press("Use");
    }

    [Fact]
    public void P7_UseTargetsInFrontNotThroughWall()
    {
        FirstPersonCharacter player = Play();
        int used = 0;
        Ahead(player, "Lever", 1.6f, Vector3.one * 0.3f).AddComponent<UsableObject>().onUse.AddListener(() => used++);
        StandIn.Step();
        // Confirms the lever is targeted before any wall appears, so the later failures come from
        // the wall alone.
        Assert.True(Crosshair);

        // Targeted before, then a wall comes between, close or far: it is neither shown nor used.
        foreach (float distance in new[] { 0.8f, 1.2f })
        {
            // Both distances, 0.8 and 1.2, put the wall between the eyes and the lever at 1.6.
            GameObject wall = Ahead(player, "Wall", distance, new Vector3(2, 2, 0.1f));
            StandIn.Step();
            Press("Use");
            Assert.False(Crosshair);
            Assert.Equal(0, used);
            Object.Destroy(wall);
        }
        // Object.Destroy takes effect at the end of a frame, so two frames pass before the
        // unobstructed lever can be targeted again.
        StandIn.Step(2);
        // Use fires on release, not press: with the button held for a frame the count stays 0, and
        // it becomes 1 only after release.
        Input.PressButton("Use");
        StandIn.Step();
        Assert.Equal(0, used);
        Input.ReleaseButton("Use");
        StandIn.Step();
        Assert.Equal(1, used);
    }

    [Fact]
    public void P8_HoldUsePullsLooseBodyReleaseLetsGo()
    {
        FirstPersonCharacter player = Play();
        Rigidbody box = Ahead(player, "Box", 1.5f, Vector3.one * 0.3f).AddComponent<Rigidbody>();
        // A lever beside it, targeted and within 10 degrees of the view, leaves the pull to the box.
        Ahead(player, "Lever", 1.7f, Vector3.one * 0.1f).AddComponent<UsableObject>().transform.position += Vector3.right * 0.25f;
        StandIn.Step();
        Assert.True(Crosshair);
        Input.PressButton("Use");
        StandIn.Run(1);
        // While Use is held the box is carried up to within 0.3 m below eye height.
        Assert.True(box.position.y > player.ref_camera.transform.position.y - 0.3f);
        // Turning the view for 0.5 s swings the carried box sideways; the extra 0.3 s at rest lets
        // it catch up before x is checked.
        Input.SetAxis("Mouse X", 3);
        StandIn.Run(0.5f);
        Input.SetAxis("Mouse X", 0);
        StandIn.Run(0.3f);
        Assert.True(box.position.x > 1);
        Input.ReleaseButton("Use");
        StandIn.Run(1);
        // Once released it falls back toward the floor.
        Assert.True(box.position.y < 0.3f);
    }

    [Fact]
    public void P9_ReleaseUseTogglesTimeShieldThatSlowsProjectiles()
    {
        FirstPersonCharacter player = Play();
        GameObject shield = Make("TimeShield", player.transform.position, typeof(SphereCollider), typeof(TimeShield));
        shield.GetComponent<SphereCollider>().radius = 3;
        shield.transform.SetParent(player.transform);
        shield.SetActive(false);
        // The player's fields are set directly so that Use, with nothing targeted, toggles this
        // shield.
        StandIn.Set(player, "ref_timeShield", shield.GetComponent<TimeShield>());
        StandIn.Set(player, "bShieldEnabled", true);
        Press("Use");
        Assert.True(shield.activeSelf);

        // 100 m/s would cover 10 m in 6 frames; slowed at the shield's surface it stays near it.
        GameObject shot = Make("Shot", player.transform.position + new Vector3(0, 0.5f, 6));
        shot.transform.rotation = Quaternion.LookRotation(Vector3.back);
        StandIn.Set(shot.AddComponent<Projectile>(), "Speed", 100f);
        StandIn.Step(6);
        Assert.InRange(shot.transform.position.z, 2, 3.1f);

        // A second release-free press toggles the same shield off again.
        Press("Use");
        Assert.False(shield.activeSelf);
    }

    [Fact]
    public void P10_PickUpGunThenDuplicateGivesReserveAmmo()
    {
        FirstPersonCharacter player = Play();
        // The scene starts the player with a pistol already equipped.
        Gun pistol = (Gun)player.GetEquippedObject();
        Gun rifle = MakeGun("Rifle");
        UseAhead(player, rifle);
        // The gun joins the inventory at once but is only equipped after the half-second switch,
        // as the next two checks show.
        Assert.Contains(rifle, Inv(player).Guns);
        Assert.Equal(pistol, player.GetEquippedObject());
        StandIn.Run(0.5f);
        Assert.Equal(rifle, player.GetEquippedObject());
        // When equipped it hangs from the inventory's gun mount with its collider off, so it no
        // longer collides with the world.
        Assert.Equal(Inv(player).rGunPosition, rifle.transform.parent);
        Assert.False(rifle.GetComponent<Collider>().enabled);

        // A second gun with the same name adds no gun: the count stays at pistol plus rifle, its
        // 12 rounds go to reserve and the object is deactivated.
        Gun second = MakeGun("Rifle");
        UseAhead(player, second);
        Assert.Equal(2, Inv(player).Guns.Count);
        Assert.Equal(12, Inv(player).GetAmmoCount("Rifle"));
        Assert.False(second.gameObject.activeSelf);

        // A pickup that is not a gun stays where it lies, without an error.
        GameObject item = Make("Item", Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
        item.AddComponent<PickUpable>();
        StandIn.Validate(item);
        // Console.Error is swapped for a buffer to catch logged exceptions, then restored before
        // the assertions so failures report normally.
        StringWriter errors = new StringWriter();
        TextWriter stderr = System.Console.Error;
        System.Console.SetError(errors);
        // Passed as its Transform because UseAhead takes any Component and reaches the Rigidbody
        // through it.
        UseAhead(player, item.transform);
        System.Console.SetError(stderr);
        Assert.DoesNotContain("Exception", errors.ToString());
        Assert.Equal(2, Inv(player).Guns.Count);
    }

    [Fact]
    public void P11_KeysSwitchGunsOldOneToHolster()
    {
        FirstPersonCharacter player = Play();
        Gun pistol = (Gun)player.GetEquippedObject();
        Gun rifle = MakeGun("Rifle");
        UseAhead(player, rifle);
        StandIn.Run(0.5f);
        // The gun being switched away from is reparented under this child.
        Transform holster = player.transform.Find("Holster");
        Assert.Equal(holster, pistol.transform.parent);

        // Number keys pick guns by slot: 1 gives the pistol, 2 the rifle; scrolling down then
        // steps back from rifle to pistol.
        Press(KeyCode.Alpha1);
        StandIn.Run(0.5f);
        Assert.Equal(pistol, player.GetEquippedObject());
        Assert.Equal(holster, rifle.transform.parent);
        Press(KeyCode.Alpha2);
        StandIn.Run(0.5f);
        Assert.Equal(rifle, player.GetEquippedObject());
        Assert.Equal(holster, pistol.transform.parent);
        Input.SetScroll(-1);
        StandIn.Run(0.5f);
        Assert.Equal(pistol, player.GetEquippedObject());

        // Q (no "Grapple Gun" owned) within the 0.25 s of a switch: both guns holstered, no error.
        StringWriter errors = new StringWriter();
        TextWriter stderr = System.Console.Error;
        System.Console.SetError(errors);
        // Q is pressed right after starting the switch to the rifle.
        Press(KeyCode.Alpha2);
        Press(KeyCode.Q);
        StandIn.Run(0.5f);
        System.Console.SetError(stderr);
        Assert.DoesNotContain("Exception", errors.ToString());
        Assert.Null(player.GetEquippedObject());
        Assert.Equal(holster, rifle.transform.parent);
        // A plain switch after that state equips the rifle normally again.
        Press(KeyCode.Alpha2);
        StandIn.Run(0.5f);
        Assert.Equal(rifle, player.GetEquippedObject());
    }

    [Fact]
    public void P12_DropThenThrowThroughAnimationEvent()
    {
        FirstPersonCharacter player = Play();
        Gun pistol = (Gun)player.GetEquippedObject();
        // Drop takes the gun out of the inventory at once and gives it back to physics in the
        // world.
        Press("Drop");
        Assert.Null(player.GetEquippedObject());
        Assert.Empty(Inv(player).Guns);
        Assert.Null(pistol.transform.parent);
        Assert.False(pistol.GetComponent<Rigidbody>().isKinematic);
        Assert.True(pistol.GetComponent<Collider>().enabled);

        // Picked back up and given 0.5 s to be equipped before the throw.
        UseAhead(player, pistol);
        StandIn.Run(0.5f);
        // The gun stays equipped right after the press and is released only after the throw's
        // delay, checked 0.4 s later.
        Press("Throw");
        Assert.Equal(pistol, player.GetEquippedObject());
        StandIn.Run(0.4f);
        Assert.Null(player.GetEquippedObject());
        // The check on z relies on the player looking along +z in this scene.
        Assert.True(pistol.GetComponent<Rigidbody>().velocity.z > 5);
    }

    [Fact]
    public void P13_FireSpendsRoundReloadRefillsThroughAnimationEvent()
    {
        // The player's inspector array of 7 entries (Drop and Throw share index 6).
        SceneManager.AddScene("Main", () => { MainScene.Build(); Object.FindObjectOfType<FirstPersonCharacter>().ControlDisables = new bool[7]; });
        FirstPersonCharacter player = Play();
        // A partial reload of 5 rounds with room for 1 takes 1.
        ((Gun)player.GetEquippedObject()).ReloadAmount = 5;
        Text ammo = GameManager.getInstance().rCanvasManager.transform.Find("AmmoDisplay").GetComponent<Text>();
        // The display reads magazine/reserve: a full 12 and no reserve at the start.
        Assert.Equal("12/0", ammo.text);
        Press("Fire1");
        Assert.Equal(11, player.GetMagCount());
        Assert.Single(Object.FindObjectsOfType<Projectile>());
        Assert.Equal("11/0", ammo.text);

        Inv(player).AddAmmo(5, "Pistol");
        // The magazine is unchanged right after Reload; a second later one round has come in and
        // reserve has dropped from 5 to 4.
        Press("Reload");
        Assert.Equal(11, player.GetMagCount());
        StandIn.Run(1);
        Assert.Equal(12, player.GetMagCount());
        Assert.Equal("12/4", ammo.text);

        // Zoom sets the aiming flag on the view's RecoilSpring.
        Press("Zoom");
        Assert.True(player.GetComponentInChildren<RecoilSpring>().bAiming);
    }

    [Fact]
    public void P13_EmptyPullThenPullReloadsRoundByRoundFireCancels()
    {
        FirstPersonCharacter player = Play();
        RecoilSpring spring = player.GetComponentInChildren<RecoilSpring>();
        Inv(player).AddAmmo(5, "Pistol");
        // Twelve shots, 0.25 s apart, empty the 12-round magazine.
        for (int i = 0; i < 12; i++)
        {
            Press("Fire1");
            StandIn.Run(0.25f);
        }
        Assert.Equal(0, player.GetMagCount());

        // The first pull on an empty magazine only clicks; the second starts the reload.
        Press("Fire1");
        Assert.False(spring.bReloading);
        Press("Fire1");
        Assert.True(spring.bReloading);
        // ReloadAddAmmo comes every 0.5 s while reloading, a round each (ReloadAmount 1).
        StandIn.Run(1.2f);
        Assert.Equal(2, player.GetMagCount());
        // Firing during the reload stops it without spending a round.
        Press("Fire1");
        Assert.False(spring.bReloading);
        Assert.Equal(2, player.GetMagCount());

        // Reserve runs out: the reload ends with what there was.
        Press("Reload");
        StandIn.Run(3);
        Assert.Equal(5, player.GetMagCount());
        Assert.Equal(0, player.GetInventoryAmmo());
        Assert.False(spring.bReloading);
    }

    [Fact]
    public void P16_InAndOutOfCarSeat()
    {
        FirstPersonCharacter player = Play();
        // The car's box sits 1.5 m ahead so Use targets it.
        GameObject car = Ahead(player, "Car", 1.5f, Vector3.one);
        AudioSource engine = car.AddComponent<AudioSource>();
        // A one-second clip, since an AudioSource with no clip cannot report isPlaying.
        engine.clip = AudioClip.Create("Engine", 44100, 1, 44100, false);
        CarUserControl control = car.AddComponent<CarUserControl>();
        control.enabled = false;
        CarSeat seat = car.AddComponent<CarSeat>();
        Transform exit = Make("Exit", player.transform.position + Vector3.right).transform;
        // SeatPoint is the car's own transform, so seated means at the car's position, as the
        // distance check after 2 s expects.
        StandIn.Set(seat, "SeatPoint", car.transform);
        StandIn.Set(seat, "ExitPoint", exit);
        StandIn.Set(seat, "LerpSpeed", 10f);
        StandIn.Set(seat, "CarControl", control);
        StandIn.Set(seat, "CarAudio", car.AddComponent<CarAudio>());
        StandIn.Step();

        // Entering turns off movement and enables driving and engine sound; it also leaves no gun
        // equipped and hides the crosshair.
        Press("Use");
        Assert.True(player.bMoveDisabled);
        Assert.True(control.enabled);
        Assert.True(engine.isPlaying);
        Assert.Null(player.GetEquippedObject());
        Assert.False(Crosshair);
        StandIn.Run(2);
        Assert.True(Vector3.Distance(player.transform.position, car.transform.position) < 0.1f);

        // Use held until out at the exit point: its release does not seat the player again.
        Input.PressButton("Use");
        StandIn.Run(2);
        Input.ReleaseButton("Use");
        StandIn.Step(2);
        Assert.False(control.enabled);
        Assert.False(engine.isPlaying);
        Assert.False(player.bMoveDisabled);
        Assert.False(player.rbody.isKinematic);
        Assert.True(Vector3.Distance(player.transform.position, exit.position) < 0.2f);
        // Leaving the seat leaves the pistol unequipped until a number key picks it again.
        Press(KeyCode.Alpha1);
        StandIn.Run(0.5f);
        Assert.NotNull(player.GetEquippedObject());
        // A fresh press after leaving seats the player again.
        Press("Use");
        Assert.True(control.enabled);
    }

    [Fact]
    public void P18_FootstepEventPlaysSurfaceSound()
    {
        FirstPersonCharacter player = Play();
        GameObject feet = Make("Footsteps", player.transform.position, typeof(AudioSource));
        feet.transform.SetParent(player.transform);
        MatAudioPicker picker = feet.AddComponent<MatAudioPicker>();
        // Half-second clips: 22050 samples at 44100 Hz.
        AudioClip step = AudioClip.Create("Step", 22050, 1, 44100, false), mud = AudioClip.Create("Mud", 22050, 1, 44100, false);
        StandIn.Set(picker, "Surfaces", new[]
        {
            new MatAudioPicker.SurfaceClips { material = MatAudioPicker.MATERIAL.DEFAULT, clips = new[] { step } },
            new MatAudioPicker.SurfaceClips { material = MatAudioPicker.MATERIAL.MUD, clips = new[] { mud } },
        });
        StandIn.Set(player, "Footsteps", picker);
        AudioSource source = feet.GetComponent<AudioSource>();

        // Walking forward for 0.5 s raises a footstep that plays the DEFAULT clip.
        Input.SetAxis("MoveVertical", 1);
        StandIn.Run(0.5f);
        Assert.True(source.isPlaying);
        Assert.Equal(step, source.clip);

        // Retagging the floor as Slippery makes the next footstep pick the MUD entry, as the test
        // expects.
        foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
        {
            if (c.name == "Floor") c.tag = "Slippery";
        }
        StandIn.Run(0.5f);
        Assert.Equal(mud, source.clip);
    }
}
