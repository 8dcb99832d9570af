/*
 * Runs the scene's game flow for a first-person game. On Start it sets frame and quality defaults,
 * adds Spawner and AIManager if they are missing, finds or instantiates the canvas, and equips the
 * player. It then copies the layer masks into static fields and either shows the main menu on the
 * first load or starts play. Update toggles between Pause and Play on the Cancel button, and both
 * switch time scale, cursor lock, player input and menus together. Coroutines return a fallen
 * player to the checkpoint, delay the game-over and credits menus, and show a stand-up hint;
 * GetTerrainMaterial maps a world position to a MatAudioPicker material.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region Variables
    public bool bDebug = false;
    /// <summary>
    /// Starts true so that OnApplicationFocus leaves the cursor free until Play runs, for example
    /// while the main menu is showing.
    /// </summary>
    public bool bPaused = true;
    public bool createCanvas = true;
    
    public float stdTimeScale = 1f;

    /// <summary>
    /// Static, so it keeps its value when Restart reloads the scene; the main menu can only appear
    /// on the first Start.
    /// </summary>
    public static bool firstLoad = true;
    /// <summary>
    /// Set by GameOver and cleared again by SetPlayer.
    /// </summary>
    public static bool bGameOver = false;

    //Singleton Stuff
    private static GameManager instance = null;

    public GameObject pr_Canvas = null;
    public CanvasManager rCanvasManager = null;

    [SerializeField]
    Terrain terrain = null;//can be null

    public FirstPersonCharacter rPlayer = null;
    [SerializeField]
    PickUpable[] StartEquips = null;
    [SerializeField]
    private Transform CurrentCheckpoint = null;

    public LayerMask ProjectileLayerMask = new LayerMask();
    public LayerMask MeleeLayerMask = new LayerMask();
    public LayerMask EnvironmentOnlyLayerMask = new LayerMask();
    public LayerMask UsableLayerMask = new LayerMask();
    public LayerMask SightMask = new LayerMask();
    public LayerMask AINodesMask = new LayerMask();

    public float LastTeleportTime;

    public MatAudioPicker.MATERIAL[] TerrainTextureMaterials;

    [Header("MainMenu")]
    public Camera ref_MainMenuCamera = null;//to disable for in-game

    #endregion

    public static bool isGameover()
    {
        return bGameOver;
    }

    #region Singleton Stuff
    /// <summary>
    /// Caps the frame delta at 0.3 seconds, so a 1.2 second hitch counts as only 0.3.
    /// </summary>
    public static float deltaTimeClamped => Mathf.Clamp(Time.deltaTime, 0f, 0.3f);
    

    /// <summary>
    /// Regaining focus during play hides and locks the cursor again, while a paused game keeps the
    /// cursor usable for menus.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (bPaused)
        {
            return;
        }
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Fills the terrain in the editor when it is left empty; if no Terrain exists it stays null
    /// and GetTerrainMaterial returns DEFAULT.
    /// </summary>
    private void OnValidate()
    {
        if (terrain == null)
        {
            terrain = FindObjectOfType<Terrain>();
        }
    }

    #endregion Singleton Stuff

    #region Prepare and Startup

    private void OnEnable()
    {
        // The most recently enabled GameManager becomes the instance that the static methods use;
        // until one is enabled, those methods dereference null.
        GameManager.instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 999;

        // Only the very first launch forces quality level 3; the flag is written straight away, so
        // later launches keep whatever level is current.
        if (PlayerPrefs.GetInt("FirstStartup", 0) == 0)
        {
            QualitySettings.SetQualityLevel(3);
        }
        PlayerPrefs.SetInt("FirstStartup", 1);

        //Manager Stuff

        if (GetComponent<Spawner>() == null)
        {
            gameObject.AddComponent<Spawner>();
        }
        if (GetComponent<AIManager>() == null)
        {
            gameObject.AddComponent<AIManager>();
        }

        // A CanvasManager already in the scene is preferred; the prefab is created only when
        // createCanvas is set. Otherwise the field stays null, and Pause and Play skip their UI
        // steps but still set the time scale.
        rCanvasManager = FindObjectOfType<CanvasManager>();
        if (rCanvasManager == null && createCanvas)
        {
            rCanvasManager = Instantiate(pr_Canvas).GetComponentInChildren<CanvasManager>();
        }
        // Does nothing unless rPlayer was assigned before Start.
        EquipPlayer(StartEquips);
        // The loop ends as soon as rPlayer is null, so a player set later through SetPlayer gets
        // no fall check.
        StartCoroutine(CheckPlayerPos());

        Projectile.ProjectileMask = ProjectileLayerMask.value;
        Character.MeleeLayerMask = MeleeLayerMask.value;

        var temp_mixer = FindObjectOfType<UnityEngine.Audio.AudioMixer>();


        // The menu needs all three conditions; otherwise play starts at once with a hidden, locked
        // cursor.
        if (firstLoad && rCanvasManager && ref_MainMenuCamera)
        {
            rCanvasManager.ShowMainMenu();
        }
        else
        {
            Play();
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        firstLoad = false;
        StartCoroutine(WaitForStandupHint());
    }


    #endregion

    #region Update
    private void Update()
    {
        //Pause and play game here
        if (Input.GetButtonDown("Cancel"))
        {
            if (!bPaused)                
            {//Game Paused
                Pause();
            }
            else
            {//Game playing
                // The canvas is told that the game is starting before Play unlocks time and input.
                if (rCanvasManager)
                {
                    rCanvasManager.OnStartGame();
                }
                Play();
            }
        }

    }

    #endregion

    #region Player Handle

    public static void SetPlayer(FirstPersonCharacter _player)
    {
        bGameOver = false;
        instance.rPlayer = _player;
    }

    public static FirstPersonCharacter GetPlayer()
    {
        return instance.rPlayer;
    }

    IEnumerator CheckPlayerPos()
    {
        while (rPlayer)
        {
            // Falling below y = -10 moves the player to the checkpoint. The 0.5 second wait uses
            // scaled time, so the check stops while timeScale is 0.
            if (CurrentCheckpoint && rPlayer.transform.position.y < -10)
            {
                rPlayer.transform.position = CurrentCheckpoint.position;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
    #endregion

    #region external api Functions
    public static GameManager getInstance()
    {
        return GameManager.instance;
    }

    public void EquipPlayer(PickUpable[] items)
    {
        if (rPlayer == null)
        {
            return;
        }
        for (int i = 0; i < items.Length; i++)
        {
            rPlayer.PickUp(items[i], false, 0.5f);
        }
    }

    public static void ShowInfoMessage(string _Message)
    {
        GameManager.getInstance().rCanvasManager.ShowInfoMessage(_Message);
    }

    public static void ShowHintCrosshair(bool val)
    {
        GameManager.getInstance().rCanvasManager.UseCrosshair?.SetActive(val);
    }
    #endregion

    #region Menu Commands

    //Applies Preferences to the player values
    public void ApplyPrefs()
    {
        if (rPlayer)
        {
            // Defaults apply when no preference is saved: FOV 65, sensitivity 1, anti-aliasing 3.
            rPlayer.SetFOV(PlayerPrefs.GetFloat("FOV", 65));
            rPlayer.SetSensitivity(PlayerPrefs.GetFloat("MouseSensitivity", 1f));
            rPlayer.SetAA(PlayerPrefs.GetInt("AntiAliasing", 3));
        }
        SetVsync();
    }

    public void SetSensitivity(float val)
    {
        if (rPlayer == null)
        {
            return;
        }
        rPlayer.SetSensitivity(val);
    }

    public void SetFov(float val)
    {
        if (rPlayer == null)
        {
            return;
        }
        rPlayer.SetFOV(val);
    }

    public void SetVsync()
    {
        // A missing Vsync preference gives 0, which matches the vSyncCount of 0 set in Start.
        QualitySettings.vSyncCount = PlayerPrefs.GetInt("Vsync", 0);
        print(" Set Vsync to " + QualitySettings.vSyncCount);
    }

    //Lockes game, so time is stopped and cursor enabled
    public void Pause()
    {
        // The UI, cursor and input steps need an enabled canvas; time is frozen either way.
        if (rCanvasManager && rCanvasManager.enabled)
        {
            bPaused = true;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            if (rPlayer)
            {
                rPlayer.DisablePlayerInput(true);
            }
            rCanvasManager.UpdateMenues();
        }
        Time.timeScale = 0f;
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    //unlockes Game when paused
    public void Play()
    {
        // Besides unpausing, this hides the main menu camera and reactivates the player object, so
        // it also serves as the start from the main menu.
        if (rCanvasManager && rCanvasManager.enabled)
        {
            if (ref_MainMenuCamera)
            {
                ref_MainMenuCamera.gameObject.SetActive(false);
            }
            bPaused = false;
            if (rPlayer)
            {
                rPlayer.gameObject.SetActive(true);
                rPlayer.DisablePlayerInput(false);
            }
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            rCanvasManager.UpdateMenues();
        }
        Time.timeScale = stdTimeScale;
    }

    public void OnNewSaveLoaded()
    {
        rCanvasManager.ResetCanvas();
        rCanvasManager.SwitchToMenu(null);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void GameOver()
    {
        bGameOver = true;
        print("GameoVer");
        // The load menu may follow five real-time seconds after the game-over screen.
        StartCoroutine(ShowLoadMenuDelayed(5));
    }

    IEnumerator ShowLoadMenuDelayed(float _delay)
    {
        // The short first wait uses scaled time; the longer wait afterwards uses real time, so a
        // later change to the time scale does not stretch it.
        yield return new WaitForSeconds(0.2f);
        rCanvasManager.OnGameOver();
        yield return new WaitForSecondsRealtime(_delay);
                
        // If the player is gone or alive again by then, the game does not pause.
        if (this.rPlayer == null || this.rPlayer.IsAlive())
        {
            yield break;
        }
        Pause();

    }

    public void CompleteGame()
    {
        rCanvasManager.OnGameOver();
        rPlayer.ControlDisables[5] = true;
        StartCoroutine(DelayedShowCredits(3.5f));
    }

    IEnumerator DelayedShowCredits(float _delay)
    {
        // Real-time waiting still ends when timeScale is 0.
        yield return new WaitForSecondsRealtime(_delay);
        rCanvasManager.SwitchToMenu(rCanvasManager.Credits);
        rPlayer.DisablePlayerInput(val: true);
    }

    IEnumerator WaitForStandupHint()
    {
        // Polls every 2 seconds until a player exists and is prone. If it never becomes prone, the
        // coroutine keeps waiting.
        while (rPlayer == null || !rPlayer.IsProne())
        {
            yield return new WaitForSeconds(2f);
        }
        yield return new WaitForSeconds(8f);
        // The hint appears only if the player is still prone and alive 8 seconds later.
        if (rPlayer && rPlayer.IsProne() && rCanvasManager && rPlayer.IsAlive())
        {
            rCanvasManager.ShowInfoMessage("Press <Space> to stand up");
        }
    }

    #endregion

    public void UpdateAmmoCount(FirstPersonCharacter _player)
    {
        rCanvasManager.SetAmmoCount(_player.GetMagCount(), _player.GetInventoryAmmo());
    }

    public MatAudioPicker.MATERIAL GetTerrainMaterial(Vector3 pos)
    {
        if (!terrain)
        {
            return MatAudioPicker.MATERIAL.DEFAULT;
        }
        // Example: terrain at (100,0,200) with size 500 by 500 and a 512 by 512 alphamap. A
        // position of (350,0,450) gives an offset of (250,250), a normalized (0.5,0.5) and sample
        // (256,256).
        Vector3 terrainpos = pos - terrain.transform.position;
        Vector3 mapPos = new Vector3(terrainpos.x / terrain.terrainData.size.x, 0, terrainpos.z / terrain.terrainData.size.z);

        float xCoord = mapPos.x * terrain.terrainData.alphamapWidth;
        float zCoord = mapPos.z * terrain.terrainData.alphamapHeight;

        int xInt = (int)xCoord;
        int yInt = (int)zCoord;

        // Reads one alphamap texel, which holds one weight per terrain layer.
        float[,,] alphaMap = terrain.terrainData.GetAlphamaps(xInt, yInt, 1, 1);

        int terrainIndex = -1;
        float maxValue = 0;

        for (int i = 0; i < terrain.terrainData.terrainLayers.Length; i++)
        {
            // Strict greater-than keeps the first index on ties and leaves -1 when every weight is
            // 0.
            if (alphaMap[0, 0, i] > maxValue)
            {
                terrainIndex = i;
                maxValue = alphaMap[0, 0, i];
            }
        }

        var mat = MatAudioPicker.MATERIAL.DEFAULT;
        // A missing layer or a layer index beyond TerrainTextureMaterials falls back to DEFAULT.
        if (terrainIndex >= 0 && TerrainTextureMaterials.Length > terrainIndex)
        {
            mat = TerrainTextureMaterials[terrainIndex];
        }
        return mat;
    }
}
