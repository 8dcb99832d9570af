/*
 * Moves the player along this object's animated path with player collisions off, counting frames
 * and elapsed time. After the clip's length, a coroutine prints the average and turns collisions
 * back on. If BenchmarkActive is unset at start, the component disables itself.
 */
using UnityEngine;
using System.Collections;

public class Benchmark : MonoBehaviour
{
    #region Variables

    public bool BenchmarkActive;

    private Animation m_Animation;
    private int framesCounter;
    private float TimeCounter;

    #endregion

    #region Unity Functions

    void Start()
    {
        m_Animation = GetComponent<Animation>();
        // The coroutine starts before the possible disable, and coroutines keep running on a
        // disabled component, so WaitOnFinish still ends the run.
        StartCoroutine(WaitOnFinish(m_Animation.clip.length));
        if (!BenchmarkActive)
        {
	    	enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Frames with timeScale 0 add neither to the frame count nor to the time.
        if (BenchmarkActive && Time.timeScale > 0)
        {
            GameManager.getInstance().rPlayer.rbody.detectCollisions = false;
            GameManager.getInstance().rPlayer.transform.position = transform.position;
            GameManager.getInstance().rPlayer.transform.rotation = transform.rotation;
            framesCounter++;
            TimeCounter += Time.deltaTime;
        }
    }

    #endregion


    #region Functions
    private IEnumerator WaitOnFinish(float time)
    {
        yield return new WaitForSeconds(time);
        // This average divides by the clip length. The on-screen figure divides by the measured
        // TimeCounter, so paused time lowers only the printed one.
        print(framesCounter + "Avg: " + (framesCounter / time));
        if (BenchmarkActive) GameManager.getInstance().rPlayer.rbody.detectCollisions = true;
        BenchmarkActive = false;
    }
    private void OnGUI()
    {
        // For example, 600 frames over 10 measured seconds shows 60.
        GUI.TextArea(new Rect(20, 20, 500, 50), "Avg: " + (framesCounter / TimeCounter));
    }
    #endregion
}
