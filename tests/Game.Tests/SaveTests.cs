/*
 * Exercises saving and loading through the F5 quicksave and F9 quickload keys,
 * PlayerEvents.AutoSave, SaveTrigger, the canvas manager's Load and the SaveManager file helpers.
 * Most tests change state, save, change it again, load, and then look objects up afresh; the
 * player in particular is fetched again through GameManager.GetPlayer. Prefabs made in a test are
 * added to SaveManager.Instance.RegisteredPrefabs, and the manager is validated with
 * StandIn.Validate before any instance is saved. Save files are checked on disk inside the
 * per-test data folder set up by SceneTest.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Saving and loading.</summary>
public class SaveTests : SceneTest
{
    /// <summary>
    /// The expected file path is the persistent data folder, then Saves, then the name with .json;
    /// File.Exists checks on it show whether a save was written.
    /// </summary>
    static string SavePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, "Saves", name + ".json");
    }

    [Fact]
    public void S1_QuicksaveThenQuickloadRestoresObjectsAndPlayerState()
    {
        FirstPersonCharacter player = LoadMain();
        StandIn.Run(1);
        Gun gun = (Gun)player.GetEquippedObject();
        // Magazine 5, 7 reserve ammo and 120 health are the values the quickload must bring back.
        gun.bulletsInMagazine = 5;
        player.GetComponent<Inventory>().AddAmmo(7, gun.AmmoType);
        player.Health = 120;
        Vector3 saved = player.transform.position;
        Press(KeyCode.F5);
        Assert.True(File.Exists(SavePath("Quicksave")));

        player.transform.position = new Vector3(6, 1, 6);
        player.Health = 40;
        gun.bulletsInMagazine = 1;
        // The step after the destroy lets Unity's end-of-frame destruction take effect before the
        // medkit is checked to be gone.
        Object.Destroy(Object.FindObjectOfType<Medkit>().gameObject);
        StandIn.Step();
        Assert.Null(Object.FindObjectOfType<Medkit>());

        Press(KeyCode.F9);
        // The player is fetched again after loading, and only one FirstPersonCharacter may exist.
        player = GameManager.GetPlayer();
        Assert.Single(Object.FindObjectsOfType<FirstPersonCharacter>());
        Assert.Equal(saved.x, player.transform.position.x, 1);
        Assert.Equal(saved.z, player.transform.position.z, 1);
        Assert.Equal(120, player.Health);
        Assert.Equal(new Vector3(0, 0.2f, 1.5f), Object.FindObjectOfType<Medkit>().transform.position);
        // The gun is checked only after a further second, re-read from the reloaded player;
        // isLoading must be false once loading has finished.
        StandIn.Run(1);
        gun = (Gun)player.GetEquippedObject();
        Assert.Equal(5, gun.bulletsInMagazine);
        Assert.Equal(7, player.GetComponent<Inventory>().GetAmmoCount(gun.AmmoType));
        Assert.False(SaveManager.isLoading);
    }

    [Fact]
    public void S1_NothingIsSavedWhileThePlayerIsDead()
    {
        FirstPersonCharacter player = LoadMain();
        // With health at 0, neither the F5 key nor a direct AutoSave call may write a file.
        player.Health = 0;
        Press(KeyCode.F5);
        new GameObject("Events").AddComponent<PlayerEvents>().AutoSave();
        Assert.False(File.Exists(SavePath("Quicksave")));
        Assert.False(File.Exists(SavePath("Autosave")));
    }

    [Fact]
    public void S1_RegisteredPrefabsComeBackWithTheirOwnState()
    {
        LoadMain();
        SaveManager manager = SaveManager.Instance;
        // Three prefabs are registered: a trigger with a box collider, an InheritTest with plain
        // fields and a SaveableObject flagged as a sub-object. Validation still leaves the
        // sub-object's PrefabIdx at -1.
        GameObject triggerPrefab = StandIn.MakePrefab(Make("Trigger", Vector3.zero, typeof(BoxCollider), typeof(SaveTrigger)));
        GameObject fieldsPrefab = StandIn.MakePrefab(Make("Fields", Vector3.zero, typeof(InheritTest)));
        SaveableObject subObject = StandIn.MakePrefab(Make("Sub", Vector3.zero, typeof(SaveableObject))).GetComponent<SaveableObject>();
        subObject.bIsSubObject = true;
        manager.RegisteredPrefabs.Add(triggerPrefab.GetComponent<SaveTrigger>());
        manager.RegisteredPrefabs.Add(fieldsPrefab.GetComponent<InheritTest>());
        manager.RegisteredPrefabs.Add(subObject);
        StandIn.Validate(manager.gameObject);
        Assert.Equal(-1, subObject.PrefabIdx);

        BoxCollider box = Object.Instantiate(triggerPrefab, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<BoxCollider>();
        box.size = new Vector3(4, 2, 4);
        InheritTest fields = Object.Instantiate(fieldsPrefab, new Vector3(-20, 0, 0), Quaternion.identity).GetComponent<InheritTest>();
        fields.TestInt = 5;
        fields.TestString = "saved";
        Press(KeyCode.F5);
        // Values changed after the save (box size back to 1, TestInt 9) must be overwritten by the
        // saved 4x2x4 and 5 on loading.
        box.size = Vector3.one;
        fields.TestInt = 9;
        Press(KeyCode.F9);

        box = Object.FindObjectOfType<SaveTrigger>().GetComponent<BoxCollider>();
        Assert.Equal(new Vector3(4, 2, 4), box.size);
        Assert.Equal(new Vector3(20, 0, 0), box.transform.position);
        fields = Object.FindObjectOfType<InheritTest>();
        Assert.Equal(5, fields.TestInt);
        Assert.Equal("saved", fields.TestString);
        Assert.Equal(-20, fields.transform.position.x);
    }

    [Fact]
    public void S1_SubObjectsAreSavedWithTheirParentAndMissingOnesStayRemoved()
    {
        LoadMain();
        // The crate's SubSaveableObjects lists its two children, lid and label, and the crate
        // itself becomes a registered prefab.
        GameObject crate = Make("Crate", Vector3.zero, typeof(SaveableObjectSerializeAll));
        SaveableObject lid = Make("Lid", Vector3.zero, typeof(SaveableObject)).GetComponent<SaveableObject>();
        SaveableObject label = Make("Label", Vector3.zero, typeof(SaveableObject)).GetComponent<SaveableObject>();
        lid.transform.SetParent(crate.transform);
        label.transform.SetParent(crate.transform);
        crate.GetComponent<SaveableObject>().SubSaveableObjects = new[] { lid, label };
        GameObject prefab = StandIn.MakePrefab(crate);
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<SaveableObject>());
        StandIn.Validate(SaveManager.Instance.gameObject);

        SaveableObject copy = Object.Instantiate(prefab, new Vector3(5, 0, 5), Quaternion.identity).GetComponent<SaveableObject>();
        copy.SubSaveableObjects[0].transform.position = new Vector3(5, 2, 5);
        // Destroy on the component removes only the label's SaveableObject, not its GameObject;
        // the step lets the removal take effect before saving.
        Object.Destroy(copy.SubSaveableObjects[1]);
        StandIn.Step();
        Press(KeyCode.F5);
        Press(KeyCode.F9);

        // After loading, exactly one Lid keeps the moved position, no SaveableObject named Label
        // exists, and the crate's first sub-object entry is that same Lid.
        SaveableObject[] all = Object.FindObjectsOfType<SaveableObject>();
        lid = Assert.Single(all, s => s.name == "Lid");
        Assert.Equal(new Vector3(5, 2, 5), lid.transform.position);
        Assert.DoesNotContain(all, s => s.name == "Label");
        Assert.Same(lid, Object.FindObjectOfType<SaveableObjectSerializeAll>().SubSaveableObjects[0]);
    }

    [Fact]
    public void S1_CulledCharactersAreStillSaved()
    {
        LoadMain();
        GameObject prefab = StandIn.MakePrefab(Make("Beast", Vector3.zero, typeof(Character)));
        prefab.GetComponent<Character>().bAllowCulling = true;
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<Character>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        GameObject beast = Object.Instantiate(prefab, new Vector3(300, 0, 0), Quaternion.identity);
        // With bAllowCulling set and the character 300 away along x, it is inactive after 5.5 s;
        // the save must still include it, and the loaded copy keeps its instance name with Unity's
        // "(Clone)" suffix.
        StandIn.Run(5.5f);
        Assert.False(beast.activeSelf);

        Press(KeyCode.F5);
        Press(KeyCode.F9);
        Character loaded = Assert.Single(Object.FindObjectsOfType<Character>(), c => c.name == "Beast(Clone)");
        Assert.Equal(300, loaded.transform.position.x);
    }

    [Fact]
    public void S2_SaveTriggerAutosavesOnceAndCanvasLoadRestoresIt()
    {
        FirstPersonCharacter player = LoadMain();
        GameObject prefab = StandIn.MakePrefab(Make("SaveTrigger", Vector3.zero, typeof(BoxCollider), typeof(SaveTrigger)));
        prefab.GetComponent<BoxCollider>().isTrigger = true;
        // With once set, the test expects the trigger to write one autosave and then lose its
        // SaveTrigger component.
        prefab.GetComponent<SaveTrigger>().once = true;
        SaveManager.Instance.RegisteredPrefabs.Add(prefab.GetComponent<SaveTrigger>());
        StandIn.Validate(SaveManager.Instance.gameObject);
        GameObject trigger = Object.Instantiate(prefab, new Vector3(10, 1, 0), Quaternion.identity);
        player.transform.position = new Vector3(10, 1, 0);
        // Three steps with the player placed inside the trigger volume at (10, 1, 0).
        StandIn.Step(3);
        Assert.True(File.Exists(SavePath("Autosave")));
        Assert.Null(trigger.GetComponent<SaveTrigger>());
        // Each entry of AllSavedObjects is itself JSON for a SaveObjData, so it is parsed a second
        // time to read its PrefabIdx.
        SaveFile autosave = JsonUtility.FromJson<SaveFile>(File.ReadAllText(SavePath("Autosave")));
        Assert.DoesNotContain(autosave.AllSavedObjects, o => JsonUtility.FromJson<SaveObjData>(o).PrefabIdx == 3);

        player.transform.position = new Vector3(-5, 1, 0);
        // With the autosave the only file present, the canvas manager's Load returns the player to
        // x 10.
        GameManager.getInstance().rCanvasManager.Load();
        StandIn.Step();
        Assert.Equal(10, GameManager.GetPlayer().transform.position.x, 1);

        File.Delete(SavePath("Autosave"));
        // After the file is deleted, a direct AutoSave call still writes a fresh one, independent
        // of the consumed trigger.
        new GameObject("Events").AddComponent<PlayerEvents>().AutoSave();
        Assert.True(File.Exists(SavePath("Autosave")));
    }

    [Fact]
    public void S3_SaveOfAnotherVersionIsRefusedWithWarningAShorterPrefixLoads()
    {
        FirstPersonCharacter player = LoadMain();
        Press(KeyCode.F5);
        // The quicksave is edited on disk so its quoted "1.0" becomes "2.0"; F9 must refuse it,
        // keep the same player at x 6 and show the warning with its header text.
        File.WriteAllText(SavePath("Quicksave"), File.ReadAllText(SavePath("Quicksave")).Replace("\"1.0\"", "\"2.0\""));
        player.transform.position = new Vector3(6, 1, 6);
        Press(KeyCode.F9);

        Assert.Same(player, GameManager.GetPlayer());
        Assert.Equal(6, player.transform.position.x, 1);
        WarningMessage warning = GameManager.getInstance().rCanvasManager.ref_warningMessage;
        Assert.True(warning.gameObject.activeSelf);
        Assert.Equal("Save File could not be loaded", warning.transform.Find("Header").GetComponent<UnityEngine.UI.Text>().text);

        // With "1", a shorter prefix of the original "1.0", the load goes through and the player
        // returns to the saved x of about 0.
        File.WriteAllText(SavePath("Quicksave"), File.ReadAllText(SavePath("Quicksave")).Replace("\"2.0\"", "\"1\""));
        Press(KeyCode.F9);
        Assert.Equal(0, GameManager.GetPlayer().transform.position.x, 1);
    }

    [Fact]
    public void S4_SaveFromSceneBLoadedInSceneAEndsInBWithItsObjects()
    {
        // Both scenes are built by the same builder; the save is taken in B after Cancel leaves
        // the menu, then loaded while A is active, and two steps later B must be active with the
        // player at x 4 and a single character.
        SceneManager.AddScene("A", MainScene.Build);
        SceneManager.AddScene("B", MainScene.Build);
        SceneManager.LoadScene("B");
        StandIn.Step(2);
        Press("Cancel");
        GameManager.GetPlayer().transform.position = new Vector3(4, 1, 4);
        Press(KeyCode.F5);

        SceneManager.LoadScene("A");
        StandIn.Step(2);
        Assert.Equal("A", SceneManager.GetActiveScene().name);
        Press(KeyCode.F9);
        StandIn.Step(2);

        Assert.Equal("B", SceneManager.GetActiveScene().name);
        Assert.Equal(4, GameManager.GetPlayer().transform.position.x, 1);
        Assert.Single(Object.FindObjectsOfType<FirstPersonCharacter>());
        Assert.False(SaveManager.isLoading);
    }

    [Fact]
    public void S5_SaveFilesAreListedWithoutExtensionAndDeleted()
    {
        // Two .json files and one .txt go into the save directory, which lies at DataPath/Saves.
        FileManager.WriteFile("{}", "One.json", SaveManager.SaveFileDirectory);
        FileManager.WriteFile("{}", "Two.json", SaveManager.SaveFileDirectory);
        FileManager.WriteFile("x", "notes.txt", SaveManager.SaveFileDirectory);
        Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "One.json")));

        // Only the .json files are listed, without their extension; sorting makes the comparison
        // independent of listing order.
        var names = SaveManager.GetAllSaveFileNames();
        names.Sort();
        Assert.Equal(new[] { "One", "Two" }, names);

        // Delete takes the bare name, and the other file and its content stay untouched.
        SaveManager.Delete("One");
        Assert.Equal(new[] { "Two" }, SaveManager.GetAllSaveFileNames());
        Assert.Equal("{}", FileManager.ReadFile("Two.json", SaveManager.SaveFileDirectory));
    }
}
