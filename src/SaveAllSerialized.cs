using UnityEngine;
using System;

/// <summary>
/// This Example serializes everything in the Inheriting class - fields with [NonSerialized] Attribute will be ignored
/// </summary>
public class SaveAllSerialized : SaveableObject
{
    public override string Serialize()
    {
        SaveObjData obj = SerializeTransformAndRigidbody(PrefabIdx);
        // Saves every field Unity can serialize on this component, including subclass fields.
        obj.CustomData = JsonUtility.ToJson(this);

        return JsonUtility.ToJson(obj);
    }

    public override void Deserialize(SaveObjData obj)
    {
        base.Deserialize(obj);
        // Writes the saved values directly into this live component; the sub-object references are
        // kept, as saved instance ids point at the objects of the saving session.
        SaveableObject[] subSaveables = SubSaveableObjects;
        JsonUtility.FromJsonOverwrite(obj.CustomData, this);
        SubSaveableObjects = subSaveables;
    }
}
