/*
 * On enable, shows the time since GameManager's LastTeleportTime as minutes, seconds and
 * hundredths.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour
{
    public Text HighscoreDisplay;

    void OnEnable()
    {
        float time = Time.time - GameManager.getInstance().LastTeleportTime;
        print("lastTIme " + GameManager.getInstance().LastTeleportTime);
        // Example: 75.25 s gives 1 minute, 15 seconds and 25 hundredths, shown as "01:15.25".
        HighscoreDisplay.text = string.Format("{0:00}:{1:00}.{2:00}", (int)(time / 60), (int)(time % 60), (int)((time * 100) % 100));
    }	
}
