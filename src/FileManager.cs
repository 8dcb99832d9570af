using UnityEngine;
using System.IO;

/// <summary>
/// Static helpers for files under the persistent data folder.
/// </summary>
public class FileManager
{
    #region GetSetFilePath
    private static string PersistentDataPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }
    #endregion

    /// <summary>
    /// saves a file at the relative Path - if no relative Path is provided it is saved at PersistantData Folder
    /// </summary>
    /// <param name="data"></param>
    /// <param name="Filename"></param>
    /// <param name="_relativePath"></param>
    public static void WriteFile(string data, string Filename, string _relativePath = null)
    {
        if (_relativePath == null)
            _relativePath = "";

        try
        {
            Directory.CreateDirectory(Path.Combine(PersistentDataPath, _relativePath));

            using (StreamWriter writer = new StreamWriter(Path.Combine(PersistentDataPath, _relativePath, Filename), false)) // last is append bool
            {
                Debug.Log("WriteFile: " + PersistentDataPath + "Text: " + data);
                writer.Write(data);
            }

        }
        catch (System.Exception e)
        {
            Debug.LogError("WriteFile: Fail " + e);
            // Rethrows after logging; throw e resets the stack trace, so the log holds the
            // original one.
            throw e;
        }
    }

    /// <summary>
    /// reads a file from the relative Path - if no relative Path is provided it is looked up in PersistantData Folder
    /// </summary>
    /// <param name="Filename"></param>
    /// <param name="_relativePath"></param>
    /// <returns>returns string with file data or null if file not found</returns>
    public static string ReadFile(string Filename, string _relativePath = null)
    {
        if (_relativePath == null)
            _relativePath = "";

        try
        {
            // load file
            return File.ReadAllText(Path.Combine(PersistentDataPath, _relativePath, Filename));
        }
        catch (System.Exception e)
        {
            Debug.Log("ReadFile: Fail " + e);
            return null;
        }
    }

    /// <summary>
    /// gets last access time of a file - feature not really needed
    /// </summary>
    /// <param name="Filename">File to peek at</param>
    /// <param name="_relativePath">relativePath path</param>
    /// <returns>DateTime of last time accessed</returns>
    public static System.DateTime GetLastAccessTime(string Filename, string _relativePath = null)
    {
        if (_relativePath == null)
            _relativePath = "";

        try
        {
            return File.GetLastAccessTime(Path.Combine(PersistentDataPath, _relativePath, Filename));
        }
        catch(System.Exception)
        {
            return new System.DateTime(0);
        }
    }

    /// <summary>
    /// Removes a file at the relative Path - if no relative Path is provided it is removed from PersistantData Folder
    /// </summary>
    /// <param name="Filename"></param>
    /// <param name="_relativePath"></param>
    public static void DeleteFile(string Filename, string _relativePath = null)
    {
        if (_relativePath == null)
            _relativePath = "";

        string savePath = Path.Combine(PersistentDataPath, _relativePath, Filename);
        try
        {
            File.Delete(savePath);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Delete File: Fail " + e);
            throw e;
        }
    }

    /// <summary>
    /// Returns a list of all Files in a folder
    /// </summary>
    /// <param name="relativePath">optional path, leave empty to get files from PersistentDataPath</param>
    /// <returns>empty array if path not found</returns>
    public static string[] GetFilesAt(string relativePath = "")
    {
        try
        {
            // Joins with a slash instead of Path.Combine, so null is treated as empty.
            return Directory.GetFiles(PersistentDataPath + "/" + relativePath);
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            return new string[0];
        }
    }
}
