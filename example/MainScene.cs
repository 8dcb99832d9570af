/*
 * Builds the scene "Main" in code. Register hands Build to SceneManager under that name. Build
 * then makes the prefabs, the scene objects, the canvas and the save manager, places a player and
 * a medkit copied from the prefabs, and wires their references into the GameManager. The prefabs
 * sit in static fields and are made only on the first Build, so later builds reuse the same
 * templates. Inside MakePrefabs the projectile must come before the gun, which is given it, and
 * the player comes last because its field is the "already made" check.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scene file: builds the game's scene "Main" in code, as the editor would
/// load it (a floor, the managers, the canvas, the player, a medkit), and its registered prefabs.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Templates shared by every Build; MakePrefabs fills them once, and scene objects are copies
    /// made with Object.Instantiate.
    /// </summary>
    static GameObject pr_Player, pr_Gun, pr_Medkit, pr_Projectile;

    /// <summary>
    /// Must run before SceneManager.LoadScene("Main"), since Build is only known to SceneManager
    /// under that name from here on.
    /// </summary>
    public static void Register()
    {
        SceneManager.AddScene("Main", Build);
    }

    public static void Build()
    {
        // Prefabs come first because the save manager, the player and medkit copies and the start
        // gun all refer to them.
        MakePrefabs();
        // First in the scene, so its Start (which adds the AIManager) runs before the player's.
        GameObject manager = new GameObject("GameManager");
        GameManager gm = manager.AddComponent<GameManager>();
        GameObject floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0, -0.5f, 0);
        // The floor's top face lies at y = 0 (centre −0.5 plus half of height 1), a 200 by 200
        // slab under the player at y = 1 and the items at y = 0.2.
        floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        GameObject menuCamera = new GameObject("MainMenuCamera");
        menuCamera.AddComponent<Camera>();
        // Inactive from the start; GetComponent still finds its Camera, so the GameManager
        // reference set below is valid.
        menuCamera.SetActive(false);

        GameObject checkpoint = new GameObject("Checkpoint");
        // Same point as the player's spawn position, (0, 1, 0).
        checkpoint.transform.position = new Vector3(0, 1, 0);

        GameObject canvas = MakeCanvas();

        GameObject save = new GameObject("SaveManager");
        SaveManager saveManager = save.AddComponent<SaveManager>();
        StandIn.Set(saveManager, "str_VersionCode", "1.0");
        // Only the player, gun and medkit prefabs are registered; the projectile prefab is not.
        saveManager.RegisteredPrefabs.Add(pr_Player.GetComponent<SaveableObject>());
        saveManager.RegisteredPrefabs.Add(pr_Gun.GetComponent<SaveableObject>());
        saveManager.RegisteredPrefabs.Add(pr_Medkit.GetComponent<SaveableObject>());
        StandIn.Validate(save);

        // Copies get a "(Clone)" suffix from Instantiate, so the names are reset to plain ones.
        GameObject player = Object.Instantiate(pr_Player, new Vector3(0, 1, 0), Quaternion.identity);
        player.name = "Player";

        GameObject medkit = Object.Instantiate(pr_Medkit, new Vector3(0, 0.2f, 1.5f), Quaternion.identity);
        medkit.name = "Medkit";

        gm.rCanvasManager = canvas.GetComponent<CanvasManager>();
        gm.rPlayer = player.GetComponent<FirstPersonCharacter>();
        gm.ref_MainMenuCamera = menuCamera.GetComponent<Camera>();
        // The start gun is a copy placed in the scene at (3, 0.2, 0), not the prefab itself, and
        // goes in as its Gun component typed as PickUpable.
        StandIn.Set(gm, "StartEquips", new PickUpable[] { Object.Instantiate(pr_Gun, new Vector3(3, 0.2f, 0), Quaternion.identity).GetComponent<Gun>() });
        StandIn.Set(gm, "CurrentCheckpoint", checkpoint.transform);
        // The hit masks leave out the ignore-raycast and AI-node layers.
        gm.ProjectileLayerMask = Physics.DefaultRaycastLayers & ~AIUtil.AINodesLayerMask;
        gm.MeleeLayerMask = Physics.DefaultRaycastLayers & ~AIUtil.AINodesLayerMask;
        // Bit 0 alone, the Default layer; no object built here sets another layer.
        gm.EnvironmentOnlyLayerMask = 1;
        gm.UsableLayerMask = Physics.DefaultRaycastLayers & ~AIUtil.AINodesLayerMask;
        // Sight checks hit both the Default layer and the AI-node layers.
        gm.SightMask = 1 | AIUtil.AINodesLayerMask;
        gm.AINodesMask = AIUtil.AINodesLayerMask;
        gm.TerrainTextureMaterials = new MatAudioPicker.MATERIAL[] { MatAudioPicker.MATERIAL.DEFAULT };
    }

    /// <summary>
    /// Builds the HUD and menus under one Canvas whose CanvasManager Build hands to the
    /// GameManager.
    /// </summary>
    static GameObject MakeCanvas()
    {
        GameObject canvas = new GameObject("Canvas");
        CanvasManager canvasManager = canvas.AddComponent<CanvasManager>();

        Slider health = Child(canvas, "Healthbar").AddComponent<Slider>();
        // Created with a RectTransform so the cast two lines down succeeds; a plain new GameObject
        // would carry a Transform, and the cast would throw.
        GameObject fill = new GameObject("Fill", typeof(RectTransform));
        fill.transform.SetParent(health.transform, false);
        health.fillRect = (RectTransform)fill.transform;
        StandIn.Set(canvasManager, "Healthbar", health);
        StandIn.Set(canvasManager, "AmmoDisplay", Child(canvas, "AmmoDisplay").AddComponent<Text>());
        canvasManager.InfoMessage = Child(canvas, "InfoMessage").AddComponent<Text>();
        // The info message, use crosshair and fade image all start hidden.
        canvasManager.InfoMessage.gameObject.SetActive(false);
        canvasManager.UseCrosshair = Child(canvas, "UseCrosshair");
        canvasManager.UseCrosshair.SetActive(false);
        canvasManager.FadeOutImage = Child(canvas, "FadeOutImage").AddComponent<Image>();
        canvasManager.FadeOutImage.gameObject.SetActive(false);

        GameObject menus = Child(canvas, "Menues");
        StandIn.Set(canvasManager, "MenuesParent", menus.transform);
        canvasManager.ref_MainMenu = Child(menus, "MainMenu");
        canvasManager.rPauseMenu = Child(menus, "PauseMenu");
        canvasManager.Credits = Child(menus, "Credits");
        Child(menus, "SaveMenu").AddComponent<SaveMenu>();
        GameObject warning = Child(menus, "WarningMessage");
        canvasManager.ref_warningMessage = warning.AddComponent<WarningMessage>();
        StandIn.Set(canvasManager.ref_warningMessage, "Header", Child(warning, "Header").AddComponent<Text>());
        StandIn.Set(canvasManager.ref_warningMessage, "Message", Child(warning, "Message").AddComponent<Text>());
        // Walks only the direct children of "Menues", after all have been added, so every menu,
        // the warning popup included, starts inactive until WarningMessage.Show or other code
        // activates it.
        foreach (Transform menu in menus.transform)
        {
            menu.gameObject.SetActive(false);
        }
        StandIn.Validate(canvas);
        return canvas;
    }

    /// <summary>
    /// pr_Player is assigned last, so when it exists all four prefabs do.
    /// </summary>
    static void MakePrefabs()
    {
        if (pr_Player)
        {
            return;
        }
        pr_Projectile = new GameObject("Projectile");
        pr_Projectile.AddComponent<Projectile>();
        StandIn.Set(pr_Projectile.GetComponent<Projectile>(), "Speed", 100f);
        // Its impacts leave a mark on any surface.
        MaterialImpactContainer impacts = pr_Projectile.AddComponent<MaterialImpactContainer>();
        impacts.ImpactEffects = new GameObject[] { StandIn.MakePrefab(new GameObject("ImpactMark")) };
        StandIn.Set(pr_Projectile.AddComponent<EffectsContainer>(), "EffectsByMaterial", new MaterialImpactContainer[] { impacts });
        // The Projectile points at the EffectsContainer on its own object, which holds the single
        // impact container made above.
        StandIn.Set(pr_Projectile.GetComponent<Projectile>(), "Pr_ImpactEffects", pr_Projectile.GetComponent<EffectsContainer>());
        // Reassigned before MakeGun runs, so the gun gets the value MakePrefab returned rather
        // than the object built above.
        pr_Projectile = StandIn.MakePrefab(pr_Projectile);
        pr_Gun = StandIn.MakePrefab(MakeGun());
        pr_Medkit = StandIn.MakePrefab(MakeMedkit());
        pr_Player = StandIn.MakePrefab(MakePlayer());
    }

    static GameObject MakeGun()
    {
        GameObject gun = new GameObject("Pistol");
        gun.AddComponent<Rigidbody>();
        gun.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.3f);
        gun.AddComponent<AudioSource>();
        Gun g = gun.AddComponent<Gun>();
        // The gun holds 12 rounds per magazine.
        g.MagazineSize = 12;
        StandIn.Set(g, "Pr_Projectile", pr_Projectile);
        StandIn.Validate(gun);
        return gun;
    }

    static GameObject MakeMedkit()
    {
        GameObject medkit = new GameObject("Medkit");
        medkit.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.3f);
        medkit.AddComponent<AudioSource>();
        medkit.AddComponent<Medkit>().Heal = 50;
        // 22050 samples at 44100 Hz in one channel make a half-second clip.
        medkit.GetComponent<Medkit>().pickupSound = AudioClip.Create("Pickup", 22050, 1, 44100, false);
        StandIn.Validate(medkit);
        return medkit;
    }

    /// <summary>
    /// Builds the player: a capsule body, a camera rig with the view model, a prone collider, a
    /// ledge scanner, and a FirstPersonCharacter wired to all of them.
    /// </summary>
    static GameObject MakePlayer()
    {
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        Rigidbody body = player.AddComponent<Rigidbody>();
        // Keeps physics from tipping the capsule over.
        body.freezeRotation = true;
        CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
        // With the default centre at the pivot, height 2 spans local y −1 to 1, so a pivot at y =
        // 1 sets the bottom on the floor top at y = 0.
        capsule.height = 2;
        capsule.radius = 0.4f;
        Inventory inventory = player.AddComponent<Inventory>();
        Animator animator = player.AddComponent<Animator>();
        animator.AddEvent("Reloading", 0.5f, "ReloadAddAmmo");
        animator.AddEvent("CycleGun", 0.3f, "Cycle");
        animator.AddEvent("Throw", 0.3f, "OnThrow");
        animator.AddEvent("Speed", 0.4f, "Footstep");

        GameObject centerOfMass = Child(player, "CenterOfMass");
        centerOfMass.transform.localPosition = new Vector3(0, 1, 0);
        GameObject cameraParent = Child(player, "CameraParent");
        // Eye height is 0.7 above the pivot, inside the capsule top at 1.
        cameraParent.transform.localPosition = new Vector3(0, 0.7f, 0);
        GameObject cam = Child(cameraParent, "Camera");
        // The MainCamera tag is what Camera.main looks for.
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        camera.fieldOfView = 65;
        cam.AddComponent<PostProcessLayer>();
        CameraShake shake = cam.AddComponent<CameraShake>();
        GameObject viewModel = Child(cam, "ViewModel");
        RecoilSpring recoil = viewModel.AddComponent<RecoilSpring>();
        recoil.rCamera = shake;
        StandIn.Set(recoil, "cam", camera);
        StandIn.Set(recoil, "animator", animator);
        inventory.rGunPosition = Child(viewModel, "GunPosition").transform;
        StandIn.Set(inventory, "ref_Holsters", new Transform[] { Child(player, "Holster").transform });

        GameObject prone = Child(player, "ProneCollider");
        // Tagged like the main body so the prone pose still counts as the player.
        prone.tag = "Player";
        CapsuleCollider proneCapsule = prone.AddComponent<CapsuleCollider>();
        // Direction 2 lays the capsule along the Z axis; it stays inactive until something
        // activates it.
        proneCapsule.direction = 2;
        proneCapsule.center = new Vector3(0, 0.5f, 0);
        prone.SetActive(false);
        GameObject ledge = Child(player, "LedgeScanner");
        ledge.transform.localPosition = new Vector3(0, 1.5f, 0.7f);
        GameObject groundedScanPoint = Child(player, "GroundedLedgeScanPoint");
        // This point is half a unit above the scanner (2 against 1.5), both 0.7 ahead of the
        // pivot.
        groundedScanPoint.transform.localPosition = new Vector3(0, 2f, 0.7f);
        LedgeScanner scanner = ledge.AddComponent<LedgeScanner>();
        StandIn.Set(scanner, "GroundedLedgeScanPoint", groundedScanPoint.transform);

        FirstPersonCharacter fpc = player.AddComponent<FirstPersonCharacter>();
        fpc.ref_camera = camera;
        StandIn.Set(fpc, "cameraShake", shake);
        StandIn.Set(fpc, "CameraParent", cameraParent.transform);
        StandIn.Set(fpc, "inventory", inventory);
        StandIn.Set(fpc, "ref_RecoilSpring", recoil);
        StandIn.Set(fpc, "rCenterOfMass", centerOfMass.transform);
        StandIn.Set(fpc, "rHead", cam.transform);
        StandIn.Set(fpc, "rGrabPoint", centerOfMass.transform);
        // All three grab points are the same centre-of-mass transform.
        StandIn.Set(fpc, "rGrabPoints", new Transform[] { centerOfMass.transform, centerOfMass.transform, centerOfMass.transform });
        StandIn.Set(fpc, "animator", animator);
        StandIn.Set(fpc, "MainCollider", new Collider[] { capsule });
        StandIn.Set(fpc, "AimLimits", new Rect(-360, -80, 360, 80));
        StandIn.Set(fpc, "ProneAimLimits", new Rect(-60, -30, 60, 30));
        StandIn.Set(fpc, "ledgeScanner", scanner);
        StandIn.Set(fpc, "WeaponDistanceMeasureOrigin", cam.transform);
        StandIn.Set(fpc, "ProneCollider", prone);
        StandIn.Set(fpc, "fSpeed", 600f);
        StandIn.Set(fpc, "fDrag", 5f);
        StandIn.Set(fpc, "fJumpForce", 300f);
        StandIn.Set(fpc, "Falldamage", 1f);
        StandIn.Set(fpc, "FallDamageThreshold", 75f);
        fpc.rbody = body;
        StandIn.Validate(player);
        return player;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // With worldPositionStays false the child keeps local position zero, so it sits at its
        // parent's position until moved.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
