/*
 * Drives the game UI: the health bar, ammo readout, info message, fade-out image and a set of
 * menus that are all children of one parent. Switching menus hides every child of that parent
 * first, so at most one menu shows at a time. Button handlers pass play, pause, restart, field of
 * view and exit on to the GameManager singleton, and loading reads the save named "Autosave".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    [SerializeField] private Slider Healthbar;
    public Slider MouseSens, FovSlider;

    [SerializeField] private Text fpsCounter;

    [SerializeField] private Transform MenuesParent;

    private GameManager gameManager;

    public GameObject rPauseMenu;

    private float PlayerMaxHealth;

    public Text InfoMessage;

    public GameObject UseCrosshair;

    public Image FadeOutImage;

    public SaveMenu r_Savemenu;

    [SerializeField]
    private Text AmmoDisplay;

    public WarningMessage ref_warningMessage;

    public GameObject ref_MainMenu, Credits;

    /// <summary>
    /// In the editor, finds the save menu among the menu children when none is assigned.
    /// </summary>
    void OnValidate()
    {
        if (!r_Savemenu && MenuesParent)
            r_Savemenu = MenuesParent.GetComponentInChildren<SaveMenu>();
    }

    void Start()
    {
        // Play, Restart, Pause and SetFov use this cached reference, so they rely on Start having
        // run.
        gameManager = GameManager.getInstance();
    }

    public void ShowMainMenu()
    {
        // Without a main-menu camera nothing is switched and the HUD stays as it was.
        if (GameManager.getInstance().ref_MainMenuCamera)
            GameManager.getInstance().ref_MainMenuCamera.gameObject.SetActive(true);
        else
            return;
        SwitchToMenu(ref_MainMenu);
        Healthbar.gameObject.SetActive(false);
        AmmoDisplay.gameObject.SetActive(false);
    }



    public void UpdateHealth(int _newHealth, int _maxHealth)
    {
        if (Healthbar != null)
        {
            // Shown as a fraction of max health: 30 of 120 gives 0.25; negative health hides the
            // fill.
            Healthbar.value = (float)_newHealth / _maxHealth;
            Healthbar.fillRect.gameObject.SetActive(_newHealth >= 0);
        }
    }

    void DisableAllMenues()
    {
        for (int i = 0; i < MenuesParent.childCount; i++)
        {
            MenuesParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void SwitchToMenu(GameObject _newMenu)
    {
        DisableAllMenues();
        // A null menu leaves every menu hidden.
        if (_newMenu)
            _newMenu.SetActive(true);
    }

    public void OnStartGame()
    {
        Healthbar.gameObject.SetActive(true);
        AmmoDisplay.gameObject.SetActive(true);
    }

    public void Play()
    {
        OnStartGame();
        gameManager.Play();
    }

    public void Restart()
    {
        gameManager.Restart();
    }



    public void Pause()
    {
        gameManager.Pause();
    }

    public void Load()
    {
        SaveManager.Load("Autosave");
    }

    public void UpdateMenues()
    {
        // While paused the pause menu is the only one shown; otherwise all menus are hidden.
        if (GameManager.getInstance().bPaused)
        {
            SwitchToMenu(rPauseMenu);
            return;
        }
        DisableAllMenues();
    }

    public void SetFov()
    {
        gameManager.SetFov(FovSlider.value);
    }

    public void ShowInfoMessage(string text)
    {
        InfoMessage.text = text;
        InfoMessage.gameObject.SetActive(true);
        // Cancels the pending hide of an earlier message so each new message stays for a full
        // three seconds.
        StopAllCoroutines();
        StartCoroutine(DelayedDeactivate(3f, InfoMessage.gameObject));
    }

    /// <summary>
    /// After the delay, sets the target's active state to the opposite of disable, so by default it
    /// hides the target.
    /// </summary>
    IEnumerator DelayedDeactivate(float delay, GameObject target, bool disable = true)
    {
        yield return new WaitForSeconds(delay);
        target.SetActive(!disable);
    }

    public void ExitGame()
    {
        GameManager.getInstance().ExitGame();
    }

    public void OnGameOver()
    {
        FadeOutImage.gameObject.SetActive(true);
        FadeOutImage.color = Color.black;
    }

    public void ResetCanvas()
    {
        // Sets the image's render alpha to zero at once, ignoring time scale, before hiding it.
        FadeOutImage.CrossFadeAlpha(0, 0, true);
        FadeOutImage.gameObject.SetActive(false);
    }

    public void SetAmmoCount(int mag, int inventory)
    {
        // A negative magazine count hides the readout; the text is still set, so 12 and 48 read
        // 12/48.
        AmmoDisplay.gameObject.SetActive(mag >= 0);
        AmmoDisplay.text = mag + "/" + inventory;
    }
}
