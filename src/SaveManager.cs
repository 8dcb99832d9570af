/*
 * Saves and loads the scene's saveable objects as one JSON file per name in the save directory.
 * Save writes each instance that allows saving and has a prefab index, plus the AI manager's
 * culled characters, together with the scene name, play time and version code. Load checks the
 * version, cleans up and switches scene if needed. After a scene switch, the new scene's Update
 * finishes the load through a static file name. The load destroys indexed instances and respawns
 * every saved entry from RegisteredPrefabs by its index. Save, Load and spawning all read the
 * static Instance.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// The list order defines the indices written into saves, so reordering or removing entries
    /// makes existing saves spawn the wrong prefabs.
    /// </summary>
    public List<SaveableObject> RegisteredPrefabs = new List<SaveableObject>();
    public static SaveManager Instance;
    public static string SaveFileDirectory = "Saves";
    /// <summary>
    /// Play time lives in a static field, so it survives scene loads. Awake seeds it from Time.time
    /// only while it is still 0, and Update advances it.
    /// </summary>
    public static float sTime = 0;
    [SerializeField]
    private string str_VersionCode;
    /// <summary>
    /// This is non-null only from a Load that switched scene until the next Update of a
    /// SaveManager.
    /// </summary>
    private static string FileNameDelayed = null;
    /// <summary>
    /// This is true from the version check until spawning ends. When the scene switches, it stays
    /// true until the deferred Load finishes.
    /// </summary>
    public static bool isLoading = false;
    #region Unity Functions
    void Awake()
    {
        // A second manager only logs an error and then replaces Instance, so the latest Awake
        // wins.
        if (Instance && Instance != this)
        {
            Debug.LogError("There can only be one SaveManager in the scene");
        }

        Instance = this;

        if (sTime == 0)
        {
            sTime = Time.time;
        }
        // Calling OnValidate here assigns prefab indices in play mode as well.
        OnValidate();
    }

    /// <summary>
    /// Gives every registered prefab that allows registration its index in RegisteredPrefabs, so
    /// its instances carry the index into saves.
    /// </summary>
    void OnValidate()
    {
        for (int i = 0; i < RegisteredPrefabs.Count; i++)
        {
            // Sub-objects get no number and keep whatever index they already have.
            if (RegisteredPrefabs[i].AllowRegistration())
            {
                RegisteredPrefabs[i].PrefabIdx = i;
            }
        }
    }

    void OnEnable()
    {
    }

    void Update()
    {
        // A load started in another scene finishes here, on the new scene's first frame, once
        // every object of it has started.
        if (FileNameDelayed != null)
        {
            string filename = FileNameDelayed;
            // The name is cleared before Load, so a failing load is not retried every frame.
            FileNameDelayed = null;
            Load(filename);
        }
        sTime += Time.deltaTime;
        // Quicksave is blocked during game over, but quickload has no such check.
        if (Input.GetKeyDown(KeyCode.F5) && !GameManager.isGameover())
        {
            Save("Quicksave");
        }
        if (Input.GetKeyDown(KeyCode.F9))
        {
            Load("Quicksave");
        }
    }

    #endregion
    #region Functions

    public static void Save(string filename)
    {
        // Saving needs a living player; otherwise nothing is written.
        if (GameManager.GetPlayer() == null || !GameManager.GetPlayer().IsAlive())
        {
            Debug.LogWarning("Cannot save without Player");
            return;
        }
        SaveableObject[] SceneInstances = FindObjectsOfType<SaveableObject>();
        SaveFile saveFile = new SaveFile(SceneManager.GetActiveScene().name, new List<string>(), sTime, Instance.str_VersionCode);

        string str = "SavableOBjects: ";
        foreach (SaveableObject s in Instance.RegisteredPrefabs)
        {
            str += s + ", ";
        }
        print(str);
        for (int i = 0; i < SceneInstances.Length; i++)
        {
            if (SceneInstances[i].AllowSave())
            {
                // An instance with index -1 cannot be respawned, so it is left out with an error.
                if (SceneInstances[i].PrefabIdx != -1)
                {
                    saveFile.AllSavedObjects.Add(SceneInstances[i].Serialize());
                }
                else
                {
                    Debug.LogError("Saveable Object is not registered: " + SceneInstances[i].gameObject);
                }
            }
        }
        // Culled characters are appended after the scene instances, with no AllowSave check.
        foreach (Character character in AIManager.getInstance().culledCharacters)
        {
            saveFile.AllSavedObjects.Add(character.Serialize());
        }
        FileManager.WriteFile(JsonUtility.ToJson(saveFile, true), filename + ".json", SaveFileDirectory);
        GameManager.getInstance().rCanvasManager.ShowInfoMessage(filename);
    }

    public static bool Load(string filename)
    {
        print("test");
        string jsonFile = FileManager.ReadFile(filename + ".json", SaveFileDirectory);
        if (jsonFile == null)
        {
            Debug.LogError("Could not load Savefile");
            return false;
        }
        else
        {
            SaveFile saveFile = JsonUtility.FromJson<SaveFile>(jsonFile);
            string Code = Instance.str_VersionCode;
            // Only the saved code's length is compared. A saved "1.2" matches a local "1.2.5", but
            // a saved "1.2.5" fails against a local "1.2".
            if (saveFile.VersionCode.Length< Instance.str_VersionCode.Length)
            {
                Code = Instance.str_VersionCode.Remove(saveFile.VersionCode.Length);
            }
            if (saveFile.VersionCode != Code)
            {
                if (GameManager.getInstance().rCanvasManager)
                {
                    GameManager.getInstance().rCanvasManager.ref_warningMessage.Show("Save File could not be loaded", "Savefile is from an older version and is not compatible");
                }

                return false;
            }
            // Cleanup and the loading and game-over flags come only after the version check, so a
            // rejected file leaves the scene and the flags untouched.
            isLoading = true;
            GameManager.bGameOver = false;
            PreLoadCleanup();

            //switch scene
            if (saveFile.Scene != null)
            {
                // When the saved scene differs, Load only starts the scene switch. The file is
                // read again once the new scene runs.
                if (saveFile.Scene != SceneManager.GetActiveScene().name)

                {
                    GameManager.firstLoad = false;
                    SceneManager.LoadScene(saveFile.Scene);
                    FileNameDelayed = filename;
                    ///Dont laod file yet -> delayed after scene loaded
                    return true;
                }
            }

            int Destroyed = 0;
            int Created = 0;
            //Destroy Scene Objects
            SaveableObject[] SceneInstances = FindObjectsOfType<SaveableObject>();
            // Registered prefab entries are only logged. Other instances are destroyed only if
            // they allow it and carry an index, so unindexed scene objects stay.
            for (int i = 0; i < SceneInstances.Length; i++)
            {
                if (SceneInstances[i] is FirstPersonCharacter)
                {
                    print("RemovePlayer");
                }
                if (Instance.RegisteredPrefabs.Contains(SceneInstances[i]))
                {
                    print("Saveble Prefab in scene is also in SaveablePrefabs List  " + SceneInstances[i]);
                }
                else if (SceneInstances[i] != null && SceneInstances[i].AllowDestroy() && SceneInstances[i].PrefabIdx != -1)
                {
                    // DestroyImmediate removes the old objects before the respawn below in the
                    // same frame.
                    DestroyImmediate(SceneInstances[i].gameObject);
                    Destroyed++;
                }
            }

            foreach (Rope rope in FindObjectsOfType<Rope>())
            {
                Destroy(rope);
            }

            //Assign Global Variables
            sTime = saveFile.sTime;

            //Create Scene Objects
            for (int i = 0; i < saveFile.AllSavedObjects.Count; i++)
            {
                Debug.Log(saveFile.AllSavedObjects[i]);
                // Entries spawn in file order: scene instances first, then culled characters.
                SpawnSavedObject(saveFile.AllSavedObjects[i]);
                Created++;
            }
            print("Destroyed " + Destroyed + " Created objects: " + Created);
            // isLoading is cleared only after the game manager is notified, so that notification
            // still runs during loading.
            GameManager.getInstance().OnNewSaveLoaded();
            isLoading = false;
            return true;

        }
    }
    public static void PreLoadCleanup()
    {
        // Only an inactive player is handled here, and then the game manager's player reference is
        // cleared.
        if (GameManager.GetPlayer() && !GameManager.GetPlayer().gameObject.activeSelf)
        {
            Destroy(GameManager.GetPlayer());
            GameManager.getInstance().rPlayer = null;
        }
        foreach(LightCulling lightObj in FindObjectsOfType<LightCulling>())
        {
            lightObj.theLight.enabled = false;
        }
        if (AmbientManager.instance)
        {
            AmbientManager.instance.ResetBeforeLoad();
        }
        if (AIManager.getInstance())
        {
            AIManager.getInstance().CleanUp();
        }
        foreach (Lifetime lifetime in FindObjectsOfType<Lifetime>())
        {
            Destroy(lifetime.gameObject);
        }
        foreach (Effect effect in FindObjectsOfType<Effect>())
        {
            Destroy(effect.gameObject);
        }
        foreach (Rope rope in FindObjectsOfType<Rope>())
        {
            Destroy(rope.gameObject);
        }
    }

    public static SaveableObject SpawnSavedObject(string serializedData)
    {
        SaveObjData data = JsonUtility.FromJson<SaveObjData>(serializedData);
        // A negative index means unregistered, so the entry is logged and skipped with null.
        if (data.PrefabIdx < 0)
        {
            Debug.LogError("SaveObject is not registered: " + data.PrefabIdx);
            return null;
        }
        SaveableObject instance = Instantiate(Instance.RegisteredPrefabs[data.PrefabIdx], data.Position, data.Rotation);
        instance.Deserialize(data);
        // The index comes from the saved data and is set after Deserialize, so it holds even if
        // Deserialize changed the field.
        instance.PrefabIdx = data.PrefabIdx;
        return instance;
    }

    public static void Delete(string filename)
    {
        FileManager.DeleteFile(filename + ".json", SaveFileDirectory);
    }

    public static System.DateTime GetLastAccessTime(string filename)
    {
        return FileManager.GetLastAccessTime(filename + ".json", SaveFileDirectory);
    }

    public static List<string> GetAllSaveFileNames()
    {
        string[] files = FileManager.GetFilesAt(SaveFileDirectory);
        List<string> FileNames = new List<string>();
        foreach(string file in files)
        {
            // The extension match is case-sensitive, so ".JSON" files are not listed. Names come
            // back without the extension, ready for Load and Delete.
            if (Path.GetExtension(file).Equals(".json"))
            {
                FileNames.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        return FileNames;
    }

    #endregion

}
