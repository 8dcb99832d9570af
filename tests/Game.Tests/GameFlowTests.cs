/*
 * Tests the game's start, pause, death, restart and completion flow, the HUD, the settings and
 * cheat menus, and several small UI helpers against a loaded main scene. Most tests call LoadMain,
 * then drive the game with Press, input axes and timed runs. The asserts then read GameManager,
 * the CanvasManager it holds, PlayerPrefs and Unity's global state. Settings tests build their
 * menu widgets with Setting, and HUD helpers built alone use Inactive, so their fields are wired
 * before Unity's start-up callbacks run.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

/// <summary>Game flow, menus, HUD and settings.</summary>
public class GameFlowTests : SceneTest
{
    /// <summary>
    /// GameManager.getInstance() is called on every use, so a test that reloads the scene never
    /// keeps an earlier manager.
    /// </summary>
    static GameManager Gm => GameManager.getInstance();
    static CanvasManager Canvas => GameManager.getInstance().rCanvasManager;

    /// <summary>
    /// Looks the HUD element up by child name under the canvas. If no child has that name, Find
    /// returns null and the GetComponent call throws.
    /// </summary>
    static T Hud<T>(string name) where T : Component => Canvas.transform.Find(name).GetComponent<T>();

    // A settings widget as the scene holds it: its UI control (a slider up to max, or a dropdown with
    // four options), then the menu script, OnValidate run before its Awake.
    static T Setting<T>(float max = 1) where T : MonoBehaviour
    {
        // Unity defers Awake of a component added to an inactive object until that object is
        // activated. The object therefore goes inactive first, so the UI control already exists
        // when the menu script wakes.
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        // Only the two dropdown-based menus get a Dropdown. Every other settings script gets a
        // Slider whose maxValue is the caller's max: 120 for the field-of-view slider and 5 for
        // the graphics slider.
        if (typeof(T) == typeof(AAMenu) || typeof(T) == typeof(AOMenu))
        {
            go.AddComponent<Dropdown>().AddOptions(new List<string> { "0", "1", "2", "3" });
        }
        else
        {
            go.AddComponent<Slider>().maxValue = max;
        }
        T menu = go.AddComponent<T>();
        StandIn.Validate(go);
        go.SetActive(true);
        return menu;
    }

    // An object built inactive, so its fields are set before OnEnable, as a scene file sets them.
    static T Inactive<T>(params System.Type[] components) where T : Component
    {
        // Components named in the constructor, such as a Text, are added while the object is still
        // active. Only T is added after the object is switched off.
        GameObject go = new GameObject(typeof(T).Name, components);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void U1_FirstStartShowsMainMenuThenCancelPlays()
    {
        // Both masks start with every bit set, so the two mask asserts below can only pass if
        // loading the scene copied GameManager's layer masks into them.
        Projectile.ProjectileMask = Character.MeleeLayerMask = ~0;
        // play false leaves the game on its first-start main menu instead of going straight into
        // play.
        FirstPersonCharacter player = LoadMain(play: false);
        Assert.True(Gm.bPaused);
        Assert.True(Canvas.ref_MainMenu.activeSelf);
        Assert.True(Gm.ref_MainMenuCamera.gameObject.activeSelf);
        Assert.False(Hud<Text>("AmmoDisplay").gameObject.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.NotNull(Gm.GetComponent<Spawner>());
        Assert.NotNull(Gm.GetComponent<AIManager>());
        Assert.Equal(Gm.ProjectileLayerMask.value, Projectile.ProjectileMask);
        Assert.Equal(Gm.MeleeLayerMask.value, Character.MeleeLayerMask);

        // On the main menu, Cancel leaves the menu and starts play: it unpauses, hides the menu
        // camera, restores stdTimeScale and locks the cursor.
        Press("Cancel");
        Assert.False(Gm.bPaused);
        Assert.False(Canvas.ref_MainMenu.activeSelf);
        Assert.False(Gm.ref_MainMenuCamera.gameObject.activeSelf);
        Assert.Equal(Gm.stdTimeScale, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Once 0.6 s has run after play starts, the player holds a Gun.
        StandIn.Run(0.6f);
        Assert.IsType<Gun>(player.GetEquippedObject());
    }

    [Fact]
    public void U1_WithoutMainMenuCameraPlayStartsAtOnce()
    {
        MainScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        StandIn.Step();
        // Clearing the menu camera after the first frame is enough for the next frame to start
        // play without any input.
        Gm.ref_MainMenuCamera = null;
        StandIn.Step();
        Assert.False(Gm.bPaused);
        Assert.False(Canvas.ref_MainMenu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void U2_CancelPausesAndResumes()
    {
        FirstPersonCharacter player = LoadMain();
        Press("Cancel");
        Assert.True(Gm.bPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Canvas.rPauseMenu.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Quaternion facing = player.transform.rotation;
        // While paused, time scale is 0 and mouse input must not turn the player. The Mouse X
        // value set here only shows up as a rotation after resuming.
        Input.SetAxis("Mouse X", 10);
        StandIn.Step();
        Assert.Equal(facing, player.transform.rotation);

        Press("Cancel");
        Assert.False(Gm.bPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Canvas.rPauseMenu.activeSelf);
        Assert.NotEqual(facing, player.transform.rotation);

        // Pause and Play on the canvas give the same states as the Cancel key, without any input.
        Canvas.Pause();
        Assert.True(Gm.bPaused && Canvas.rPauseMenu.activeSelf);
        Canvas.Play();
        Assert.False(Gm.bPaused || Canvas.rPauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void U3_RestartFromGameOverRebuildsSceneIntoPlayAndAllowsQuicksave()
    {
        FirstPersonCharacter player = LoadMain();
        // 1000 damage kills the player. 5.5 s lies past the window of 5.1 to 5.4 s after death in
        // which the death pause starts, as measured in the death test.
        player.TakeDamage(1000);
        StandIn.Run(5.5f);
        Assert.True(Gm.bPaused);

        Canvas.Restart();
        StandIn.Step(2);
        FirstPersonCharacter fresh = GameManager.GetPlayer();
        // A destroyed Unity object compares equal to null, so this shows the old player was
        // destroyed by the restart.
        Assert.True(player == null);
        Assert.True(fresh != null && fresh.IsAlive());
        Assert.False(Gm.bPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Canvas.ref_MainMenu.activeSelf);
        Assert.False(GameManager.isGameover());
        // F5 quicksaves, which is only expected to work once the game is out of the game-over
        // state.
        Press(KeyCode.F5);
        Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "Quicksave.json")));
    }

    [Fact]
    public void U4_DeathFadesToBlackThenPausesAfterDelay()
    {
        FirstPersonCharacter player = LoadMain();
        player.TakeDamage(1000);
        // 0.3 s after death the fade image is on and fully black, and the health bar's fill is
        // hidden.
        StandIn.Run(0.3f);
        Assert.True(Canvas.FadeOutImage.gameObject.activeSelf);
        Assert.Equal(Color.black, Canvas.FadeOutImage.color);
        Assert.False(Hud<Slider>("Healthbar").fillRect.gameObject.activeSelf);
        // 0.3 + 4.8 = 5.1 s is still unpaused and 5.4 s is paused, so the game-over pause starts
        // between those two times.
        StandIn.Run(4.8f);
        Assert.False(Gm.bPaused);
        StandIn.Run(0.3f);
        Assert.True(Gm.bPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Canvas.rPauseMenu.activeSelf);
    }

    [Fact]
    public void U5_DelayedCompleteGameShowsCreditsAfterFade()
    {
        FirstPersonCharacter player = LoadMain();
        PlayerEvents events = Make("Events", Vector3.zero, typeof(PlayerEvents)).GetComponent<PlayerEvents>();
        // With a 1 s delay the fade must not start by 0.9 s and must have started by 1.1 s. Player
        // control disable slot 5 is set once the fade begins.
        events.StartDelayedCompleteGame(1f);
        StandIn.Run(0.9f);
        Assert.False(Canvas.FadeOutImage.gameObject.activeSelf);
        StandIn.Run(0.2f);
        Assert.True(Canvas.FadeOutImage.gameObject.activeSelf);
        Assert.True(player.ControlDisables[5]);
        // Credits are still hidden at 1.1 + 3.3 = 4.4 s and shown at 4.7 s.
        StandIn.Run(3.3f);
        Assert.False(Canvas.Credits.activeSelf);
        StandIn.Run(0.3f);
        Assert.True(Canvas.Credits.activeSelf);
    }

    [Fact]
    public void U5_CompleteGameStopsTimeButCreditsStillCome()
    {
        LoadMain();
        // CompleteGame sets time scale to 0 at once, yet the credits still appear within 3.6 s.
        // Their timing therefore does not depend on scaled game time.
        Make("Events", Vector3.zero, typeof(PlayerEvents)).GetComponent<PlayerEvents>().CompleteGame();
        Assert.Equal(0f, Time.timeScale);
        StandIn.Run(3.6f);
        Assert.True(Canvas.Credits.activeSelf);
    }

    [Fact]
    public void U6_HudShowsHealthAmmoInfoMessageAndUseCrosshair()
    {
        FirstPersonCharacter player = LoadMain();
        Text ammo = Hud<Text>("AmmoDisplay");
        // The ammo display is still hidden 0.3 s in and shown by 0.6 s. It reads the loaded gun's
        // 12 rounds against 0 in reserve, and one Fire1 press takes it to 11.
        StandIn.Run(0.3f);
        Assert.False(ammo.gameObject.activeSelf);
        StandIn.Run(0.3f);
        Assert.True(ammo.gameObject.activeSelf);
        Assert.Equal("12/0", ammo.text);
        Press("Fire1");
        Assert.Equal("11/0", ammo.text);

        // The health bar shows the remaining share: with the 300 full health seen in the medkit
        // test, 30 damage leaves 270 / 300 = 0.9.
        player.TakeDamage(30);
        Assert.Equal(0.9f, Hud<Slider>("Healthbar").value, 3);

        // The second message is shown 2 s after the first, and at 4 s it is still on screen with
        // its own text. At 5.1 s it has gone, so a message stays up for more than 2 s and less
        // than 3.1 s from its own show.
        GameManager.ShowInfoMessage("First");
        StandIn.Run(2f);
        GameManager.ShowInfoMessage("Second");
        StandIn.Run(2f);
        Assert.True(Canvas.InfoMessage.gameObject.activeSelf);
        Assert.Equal("Second", Canvas.InfoMessage.text);
        StandIn.Run(1.1f);
        Assert.False(Canvas.InfoMessage.gameObject.activeSelf);

        // The use crosshair is on at the start position and turns off after the view is pitched by
        // Mouse Y input over 8 frames.
        Assert.True(Canvas.UseCrosshair.activeSelf);
        Input.SetAxis("Mouse Y", 5);
        StandIn.Step(8);
        Assert.False(Canvas.UseCrosshair.activeSelf);
    }

    [Fact]
    public void U7_FovSliderAndAaDropdownStoreAndApply()
    {
        FirstPersonCharacter player = LoadMain();
        // Setting the slider value stores the new FOV in PlayerPrefs and applies it to the player
        // camera within three frames.
        Setting<FovSlider>(120).GetComponent<Slider>().value = 90;
        StandIn.Step(3);
        Assert.Equal(90f, PlayerPrefs.GetFloat("FOV"));
        Assert.Equal(90f, player.ref_camera.fieldOfView);

        // Dropdown index 1 is stored under AntiAliasing and maps to FXAA on the camera's
        // post-process layer. Index 2 maps to SMAA in the next test.
        Setting<AAMenu>().ref_Dropdown.value = 1;
        Assert.Equal(1, PlayerPrefs.GetInt("AntiAliasing"));
        Assert.Equal(PostProcessLayer.Antialiasing.FastApproximateAntialiasing, player.ref_camera.GetComponent<PostProcessLayer>().antialiasingMode);
    }

    [Fact]
    public void U7_SettingsAreReadBackOnTheNextStart()
    {
        LoadMain();
        Setting<FovSlider>(120).GetComponent<Slider>().value = 80;
        Setting<AAMenu>().ref_Dropdown.value = 2;
        Setting<AOMenu>().ref_Dropdown.value = 1;
        Setting<AudioSlider>().GetComponent<Slider>().value = 0.4f;
        // The graphics slider value is used directly as the quality level, here 1.
        Setting<GraphicsSlider>(5).GetComponent<Slider>().value = 1;
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        StandIn.Reset();
        // With firstLoad set again, the next LoadMain runs as a fresh start. The asserts that
        // follow read the values saved in PlayerPrefs back into the camera and into newly built
        // menu widgets.
        GameManager.firstLoad = true;
        FirstPersonCharacter player = LoadMain();
        Assert.Equal(80f, player.ref_camera.fieldOfView);
        Assert.Equal(PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, player.ref_camera.GetComponent<PostProcessLayer>().antialiasingMode);
        Assert.Equal(80f, Setting<FovSlider>(120).GetComponent<Slider>().value);
        Assert.Equal(2, Setting<AAMenu>().ref_Dropdown.value);
        Assert.Equal(1, Setting<AOMenu>().ref_Dropdown.value);
        Assert.Equal(0.4f, Setting<AudioSlider>().GetComponent<Slider>().value);
    }

    [Fact]
    public void U8_CheatMenuScalesJumpSetsBoostAndAirJumpsIgnoringText()
    {
        FirstPersonCharacter player = LoadMain();
        float startJump = player.fJumpForce;
        CheatMenu cheats = Make("Cheats", Vector3.zero, typeof(CheatMenu)).GetComponent<CheatMenu>();
        // Every field the cheat menu reads is wired by hand before its first frame. That first
        // frame fills AirJumps with the player's current air-jump count, here 1.
        cheats.player = player;
        cheats.GrappleGun = Inactive<GrappleGun>();
        cheats.InputJumpForce = Make("Jump", Vector3.zero, typeof(InputField)).GetComponent<InputField>();
        cheats.InputBoost = Make("Boost", Vector3.zero, typeof(InputField)).GetComponent<InputField>();
        cheats.AirJumps = Make("AirJumps", Vector3.zero, typeof(InputField)).GetComponent<InputField>();
        StandIn.Step();
        Assert.Equal("1", cheats.AirJumps.text);

        // The jump force ends at exactly twice startJump. So the text is a multiplier applied to
        // the starting force, it does not build on the earlier 1.5, and unparsable text such as
        // "high" is ignored.
        cheats.InputJumpForce.text = "1.5";
        cheats.InputJumpForce.text = "2";
        cheats.InputJumpForce.text = "high";
        Assert.Equal(startJump * 2, player.fJumpForce);
        // Empty text leaves the boost at 3, and "4.5" leaves the air jumps at 4, so only text that
        // parses as the field's type is applied.
        cheats.InputBoost.text = "3";
        cheats.InputBoost.text = "";
        Assert.Equal(3f, cheats.GrappleGun.BoostMultiplier);
        cheats.AirJumps.text = "4";
        cheats.AirJumps.text = "4.5";
        Assert.Equal(4, player.iMaxAirJumps);
    }

    [Fact]
    public void U9_FallenPlayerReturnsToCheckpoint()
    {
        FirstPersonCharacter player = LoadMain();
        // A player dropped 30 units below the level is back near the origin checkpoint within 0.5
        // s.
        player.transform.position = new Vector3(20, -30, 20);
        StandIn.Run(0.5f);
        Assert.InRange(player.transform.position.x, -0.1f, 0.1f);
        Assert.InRange(player.transform.position.y, -1f, 1.5f);
    }

    [Fact]
    public void U10_PronePlayerGetsStandUpHint()
    {
        FirstPersonCharacter player = LoadMain();
        // The stand-up hint is not shown by 9 s but is shown by 10.5 s if the player is still
        // prone.
        player.FallOver();
        StandIn.Run(9f);
        Assert.False(Canvas.InfoMessage.gameObject.activeSelf);
        StandIn.Run(1.5f);
        Assert.True(player.IsProne());
        Assert.True(Canvas.InfoMessage.gameObject.activeSelf);
        Assert.Equal("Press <Space> to stand up", Canvas.InfoMessage.text);
    }

    [Fact]
    public void U10_NoHintWhenThePlayerStoodUpInTime()
    {
        FirstPersonCharacter player = LoadMain();
        player.FallOver();
        StandIn.Run(3f);
        // Jump stands the player up at 3 s, and then no hint appears even at 11 s.
        Press("Jump");
        Assert.False(player.IsProne());
        StandIn.Run(8f);
        Assert.False(Canvas.InfoMessage.gameObject.activeSelf);
    }

    [Fact]
    public void U11_FpsHighScoreAndWarningPopup()
    {
        LoadMain();
        FPSCounter fps = Inactive<FPSCounter>(typeof(Text));
        fps.FPSDisplay = fps.GetComponent<Text>();
        // With a fixed 0.02 s per frame the counter shows 1 / 0.02 = 50 once a little over 0.2 s
        // has run.
        Time.captureDeltaTime = 0.02f;
        fps.gameObject.SetActive(true);
        StandIn.Run(0.21f);
        Assert.Equal("50", fps.FPSDisplay.text);

        HighScore score = Inactive<HighScore>(typeof(Text));
        score.HighscoreDisplay = score.GetComponent<Text>();
        // The high score shows the time since LastTeleportTime as minutes:seconds.hundredths:
        // 75.25 s becomes 01:15.25.
        Gm.LastTeleportTime = Time.time - 75.25f;
        score.gameObject.SetActive(true);
        Assert.Equal("01:15.25", score.HighscoreDisplay.text);

        Canvas.ref_warningMessage.Show("Careful", "Old save");
        Assert.True(Canvas.ref_warningMessage.gameObject.activeSelf);
        Assert.Equal("Careful", Canvas.ref_warningMessage.transform.Find("Header").GetComponent<Text>().text);
        Assert.Equal("Old save", Canvas.ref_warningMessage.transform.Find("Message").GetComponent<Text>().text);
    }

    [Fact]
    public void U11_WarningSoundVolumeAndAlertOnRisingEdge()
    {
        UISoundManager sound = Inactive<UISoundManager>();
        sound.ref_WarningPlayer = sound.gameObject.AddComponent<AudioSource>();
        sound.ref_Alert = sound.gameObject.AddComponent<AudioSource>();
        // 44100 samples of one channel at 44100 Hz make a 1 s clip, shared by both sources.
        sound.ref_WarningPlayer.clip = sound.ref_Alert.clip = AudioClip.Create("beep", 44100, 1, 44100, false);
        sound.ref_WarningPlayer.loop = true;
        sound.gameObject.SetActive(true);

        // A warning strength of 0.6 starts the looping warning sound and sets its volume to 0.6.
        sound.setWarningStrength(0.6f);
        StandIn.Step(3);
        Assert.True(sound.ref_WarningPlayer.isPlaying);
        Assert.Equal(0.6f, sound.ref_WarningPlayer.volume);

        // Turning the alert on stops the warning sound. Warning strength changes during the alert
        // do not restart it.
        sound.setAlert(true);
        Assert.False(sound.ref_WarningPlayer.isPlaying);
        Assert.True(sound.ref_Alert.isPlaying);
        sound.setWarningStrength(0.8f);
        Assert.False(sound.ref_WarningPlayer.isPlaying);
        sound.ref_Alert.Stop();
        // With the alert already on, calling setAlert(true) again does not replay the alert. It
        // plays only when the alert changes from off to on.
        sound.setAlert(true);
        Assert.False(sound.ref_Alert.isPlaying);
    }

    [Fact]
    public void U12_PhoneNumberValidatorShapesDigits()
    {
        TMP_PhoneNumberValidator validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        // Digits are accepted and returned. The letter and the dash return char 0 and are dropped,
        // while the validator inserts the brackets, space and dash itself: 10 digits give "(123)
        // 456-7890", 14 characters, with the caret at 14.
        foreach (char c in "123a456-7890")
        {
            char accepted = validator.Validate(ref text, ref pos, c);
            Assert.Equal(char.IsDigit(c) ? c : (char)0, accepted);
        }
        Assert.Equal("(123) 456-7890", text);
        Assert.Equal(14, pos);
    }

    [Fact]
    public void U13_DisableVrTurnsXrOffAndAutoRotates()
    {
        // Creating the DisableVR object is enough to turn XR off and set the screen to
        // auto-rotate.
        XRSettings.enabled = true;
        Make("VR", Vector3.zero, typeof(DisableVR));
        Assert.False(XRSettings.enabled);
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
    }
}
