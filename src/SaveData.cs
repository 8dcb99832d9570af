/*
 * Data shapes for saving. SaveFile holds the scene, the per-object JSON strings, the save time and
 * a version string. SaveObjData holds one object's prefab index, transform, rigidbody state,
 * custom JSON and the serialized strings of its sub-saveables. The constructors call Serialize on
 * each sub-saveable, nesting its JSON inside the parent's data.
 */
using UnityEngine;


public struct SaveFile
{
    public string Scene;
    public System.Collections.Generic.List<string> AllSavedObjects;
    public float sTime;
    public string VersionCode;

    public SaveFile(string _scene, System.Collections.Generic.List<string> _allSavedObjects, float _sTime, string _version)
    {
        Scene = _scene;
        AllSavedObjects = _allSavedObjects;
        sTime = _sTime;
        VersionCode = _version;
    }
}


/// <summary>
/// Basic Save Data of every object
/// </summary>
public class SaveObjData
{
    public int PrefabIdx;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Velocity;
    public Vector3 AngularVelocity;
    public bool isKinematic;
    public string CustomData;
    public string[] SubSaveables;

    /// <summary>
    /// constructor for ease
    /// </summary>
    public SaveObjData(Transform _transform, int _idx, Vector3 _velocity, Vector3 _angularVelocity, bool _isKinematic, SaveableObject[] _SubSaveables)
    {
        Position = _transform.position;
        Rotation = _transform.rotation;
        PrefabIdx = _idx;
        Velocity = _velocity;
        AngularVelocity = _angularVelocity;
        CustomData = null;
        isKinematic = _isKinematic;

        SubSaveables = new string[_SubSaveables.Length];
        for (int i = 0; i < _SubSaveables.Length; i++)
        {
            // A null entry is stored as "missing", so slot i still matches sub-saveable i.
            if(_SubSaveables[i] == null)
                SubSaveables[i] = "missing";
            else
            SubSaveables[i] = _SubSaveables[i].Serialize();
        }
    }

    /// <summary>
    /// constructor for ease
    /// </summary>
    public SaveObjData(Transform _transform, int _idx, Vector3 _velocity, Vector3 _angularVelocity, bool _isKinematic, SaveableObject[] _SubSaveables, object obj)
    {
        Position = _transform.position;
        Rotation = _transform.rotation;
        PrefabIdx = _idx;
        Velocity = _velocity;
        AngularVelocity = _angularVelocity;
        // This overload also writes obj to CustomData with JsonUtility.
        CustomData = JsonUtility.ToJson(obj);
        isKinematic = _isKinematic;

        SubSaveables = new string[_SubSaveables.Length];
        for (int i = 0; i < _SubSaveables.Length; i++)
        {
            // Here a null entry becomes an empty string rather than "missing".
            if (_SubSaveables[i] == null)
                SubSaveables[i] = "";
            else
                SubSaveables[i] = _SubSaveables[i].Serialize();
        }
    }
}
