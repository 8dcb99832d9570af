using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs S1–S5: saving and loading.</summary>
public class SaveTests : SceneTest
{
    [Fact]
    public void S5_SaveFilesAreListedWithoutExtensionAndDeleted()
    {
        FileManager.WriteFile("{}", "One.json", SaveManager.SaveFileDirectory);
        FileManager.WriteFile("{}", "Two.json", SaveManager.SaveFileDirectory);
        FileManager.WriteFile("x", "notes.txt", SaveManager.SaveFileDirectory);
        Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "One.json")));

        var names = SaveManager.GetAllSaveFileNames();
        names.Sort();
        Assert.Equal(new[] { "One", "Two" }, names);

        SaveManager.Delete("One");
        Assert.Equal(new[] { "Two" }, SaveManager.GetAllSaveFileNames());
        Assert.Equal("{}", FileManager.ReadFile("Two.json", SaveManager.SaveFileDirectory));
    }
}
