/*
 * Public actions that end the game, stop player movement and write an autosave through
 * GameManager, the player and SaveManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerEvents : MonoBehaviour
{

    public void StartDelayedCompleteGame(float _delay)
    {
        StartCoroutine(DelayedCompleteGame(_delay));
    }

    IEnumerator DelayedCompleteGame(float _delay)
    {
        // The delay counts in scaled time, so it does not elapse while timeScale is 0.
        yield return new WaitForSeconds(_delay);
        GameManager.getInstance().CompleteGame();
    }

    public void CompleteGame()
    {
        GameManager.getInstance().CompleteGame();
        // Scaled time is frozen after the game is completed.
        Time.timeScale = 0f;
    }

    public void DisablePlayerMovement()
    {
        // Nothing happens while no player exists.
        if (GameManager.GetPlayer())
        {
            GameManager.GetPlayer().bMoveDisabled = true;
            GameManager.getInstance().rCanvasManager.UseCrosshair.SetActive(false);
        }
    }

    public void AutoSave()
    {
        SaveManager.Save("Autosave");
    }
}
