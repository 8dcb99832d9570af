/*
 * Gives every test a fresh start: a unique temp folder exposed through the PERSISTENT_DATA_PATH
 * environment variable, a reset StandIn, Random seeded with 1, and the GameManager and SaveManager
 * statics put back. xUnit builds a new instance for each test, so the constructor and Dispose
 * bracket every test. The assembly attribute turns parallel runs off because these statics and
 * StandIn are shared across the process. LoadMain, Press and Make are the helpers the derived
 * tests build on.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the job tests: a clean stand-in, a fresh persistent data folder and the game's statics
/// as at program start.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// A GUID in the name keeps each test's folder distinct, so files left by another test cannot
    /// be seen.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        StandIn.Reset();
        UnityEngine.Random.InitState(1);
        // Statics go back to their start values, since an earlier test in the same process may
        // have left a game over, a loading flag or a manager instance behind.
        GameManager.firstLoad = true;
        GameManager.bGameOver = false;
        SaveManager.Instance = null;
        SaveManager.isLoading = false;
        SaveManager.sTime = 0;
    }

    public void Dispose()
    {
        StandIn.Reset();
        // The delete is recursive and removes any save files the test wrote.
        Directory.Delete(DataPath, true);
    }

    /// <summary>Loads the example's scene "Main"; with play, leaves the main menu first.</summary>
    protected static FirstPersonCharacter LoadMain(bool play = true)
    {
        MainScene.Register();
        SceneManager.LoadScene("Main");
        // Two steps let the scene start up; Cancel then leaves the main menu.
        StandIn.Step(2);
        if (play)
        {
            Press("Cancel");
        }
        return GameManager.GetPlayer();
    }

    protected static void Press(string button)
    {
        // The button is down for one step and up for the next, so the press and the release each
        // happen in a step of their own.
        Input.PressButton(button);
        StandIn.Step();
        Input.ReleaseButton(button);
        StandIn.Step();
    }

    protected static void Press(KeyCode key)
    {
        Input.PressKey(key);
        StandIn.Step();
        Input.ReleaseKey(key);
        StandIn.Step();
    }

    protected static GameObject Make(string name, Vector3 position, params Type[] components)
    {
        // The GameObject constructor adds each listed component type.
        GameObject go = new GameObject(name, components);
        go.transform.position = position;
        return go;
    }
}
