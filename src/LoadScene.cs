/*
 * Waits delay seconds of scaled time after Start, then begins loading the scene named SceneName
 * asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public string SceneName;
    public float delay = 0.1f;
    void Start()
    {
        StartCoroutine(LoadSceneDelayed());
    }

    IEnumerator LoadSceneDelayed()
    {
        yield return new WaitForSeconds(delay);

        SceneManager.LoadSceneAsync(SceneName);
    }
}
