/*
 * Base class for objects kept in saves. It packs position, rotation, rigidbody velocities, the
 * kinematic flag and the listed sub-objects into a SaveObjData, and Deserialize restores them.
 * Awake turns off standalone saving for each listed sub-object; the parent's data carries one
 * string entry per sub-object, matched by position in SubSaveableObjects.
 */
using UnityEngine;

public class SaveableObject : MonoBehaviour
{
    /// <summary>
    /// -1 marks an unregistered object. SaveManager skips such instances when saving and when
    /// clearing the scene at load.
    /// </summary>
    [HideInInspector] public int PrefabIdx = -1;
    public SaveableObject[] SubSaveableObjects;
    [HideInInspector]
    public bool bIsSubObject;
    public bool bAllowSave = true;
    protected bool bLoaded = false;
    #region Unity Functions
    public virtual void OnValidate()
    {

    }

    public virtual void Awake()
    {
        if (SubSaveableObjects != null)
        {
            foreach (var subObj in SubSaveableObjects)
            {
                if (subObj)
                {
                    // Without this, a sub-object would be saved both on its own and inside its
                    // parent. It is also left alone by the load cleanup through AllowDestroy.
                    subObj.bAllowSave = false;
                }
                else 
                {
                    Debug.LogError("missing Subsaveable of " + gameObject);
                }
            }
        }
    }

   

    #endregion

    #region Functions

    public virtual SaveObjData SerializeTransformAndRigidbody(int PrefabIndex)
    {
        Rigidbody rbody = GetComponent<Rigidbody>();
        Vector3 velocity =  Vector3.zero;
        Vector3 angularVelocity =  Vector3.zero;
        bool isKinematic = false;
        if (rbody)
        {
            velocity = rbody.velocity;
            angularVelocity = rbody.angularVelocity;
            isKinematic = rbody.isKinematic;
        }

        return new SaveObjData(transform, PrefabIndex,velocity, angularVelocity,isKinematic, SubSaveableObjects);
    }

    public virtual string Serialize()
    {
        return JsonUtility.ToJson(SerializeTransformAndRigidbody(PrefabIdx));
    }

    public virtual void Deserialize(SaveObjData saveData)
    {
        bLoaded = true;
        if (saveData.PrefabIdx == 1)
        {
            print("loadDoor");
        }
        transform.position = saveData.Position;
        transform.rotation = saveData.Rotation;
        // The rigidbody is touched only when a saved velocity is non-zero. A body saved at rest
        // keeps the isKinematic value it spawned with.
        if (saveData.AngularVelocity != Vector3.zero || saveData.Velocity != Vector3.zero)
        {
            Rigidbody rbody = GetComponent<Rigidbody>();

            if (rbody)
            {
                rbody.velocity = saveData.Velocity;
                rbody.angularVelocity = saveData.AngularVelocity;
                rbody.isKinematic = saveData.isKinematic;
            }
        }
        // An entry whose slot has no sub-object, or that lies past the array, is skipped.
        for (int i = 0; i < saveData.SubSaveables.Length; i++)
        {
            if (i < SubSaveableObjects.Length && SubSaveableObjects[i] != null)
            {
                try
                {
                    if (saveData.SubSaveables[i].Equals("missing"))
                    {
                        //subobj doesnt exist anymore has to be deleted
                        Destroy(SubSaveableObjects[i]);
                        continue;
                    }
                    // A null result skips the slot. An unparsable string throws and is caught
                    // below.
                    SaveObjData subObj = JsonUtility.FromJson<SaveObjData>(saveData.SubSaveables[i]);
                    if (subObj != null)
                    {
                        SubSaveableObjects[i].Deserialize(subObj);
                    }
                    else
                    {
                        continue;
                    }
                }
                catch (System.ArgumentException e) 
                {
                    // One bad entry is logged, and the remaining sub-objects are still restored.
                    Debug.LogError("Json could not be parsed: " + gameObject.name + " Subobject " + i + " json:" + saveData.SubSaveables[i] + e);
                }
            }
            else
            {
                continue;
            }
        }
    }

    public virtual bool AllowSave()
    {
        return bAllowSave;
    }

    public virtual bool AllowRegistration()
    {
        // Sub-objects are excluded so that only top-level prefabs get indices.
        return !bIsSubObject;
    }

    public virtual bool AllowDestroy()
    {
        // An object excluded from saving is also left in place when a save loads.
        return bAllowSave;
    }
    #endregion
}
