using UnityEngine;

/// <summary>
/// Saves every serializable field of the component as JSON on top of transform and rigidbody, and
/// writes them back over the loaded instance.
/// </summary>
public class SaveableObjectSerializeAll : SaveableObject
{
    #region Functions
    public override string Serialize()
    {
        SaveObjData data = SerializeTransformAndRigidbody(PrefabIdx);
        data.CustomData = JsonUtility.ToJson(this);
        return JsonUtility.ToJson(data,false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);
        // Overwrites the fields after the base restore, so values in CustomData replace any the
        // base set; the sub-object references are kept, as saved instance ids point at the objects
        // of the saving session.
        SaveableObject[] subSaveables = SubSaveableObjects;
        JsonUtility.FromJsonOverwrite(saveData.CustomData,this);
        SubSaveableObjects = subSaveables;
    }
    #endregion

}
