/*
 * Autosaves when a collider tagged "Player" enters the trigger. It stores its own collider shape —
 * box center and size, or sphere radius — as JSON in CustomData next to the base transform data,
 * and Deserialize writes the shape back. A once-only trigger excludes itself from saving and
 * removes this component before the save runs.
 */
using UnityEngine;

public class SaveTrigger : SaveableObject
{
    private class State
    {
        public Vector3 center;
        public Vector3 Size;
        public float radius;
    }
    public bool once;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            print("Autosave");
            if (once)
            {
                // Destroy takes effect at the end of the frame. Without clearing bAllowSave first,
                // the trigger would still be written into this autosave.
                bAllowSave = false;
                Destroy(this);
            }
            
            SaveManager.Save("Autosave");
        }
    }

    public override string Serialize()
    {
        SaveObjData data = SerializeTransformAndRigidbody(PrefabIdx);
        Collider col = GetComponent<Collider>();
        State state = new State();
       
        // Only box and sphere shapes are stored. Other colliders get a State with default zero
        // values.
        if (col is BoxCollider)
        {
            BoxCollider box = col as BoxCollider;
            state.center = box.center;
            state.Size = box.size;
        }
        if (col is SphereCollider)
        {
            SphereCollider sCol = col as SphereCollider;
            state.radius = sCol.radius;
        }
        data.CustomData = JsonUtility.ToJson(state);
        return JsonUtility.ToJson(data,false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);
        State state = JsonUtility.FromJson<State>(saveData.CustomData);
        // A missing State is logged, and the collider keeps its prefab shape.
        if (state == null)
        {
            Debug.LogError("LoadError " + gameObject + "Idx: " + saveData.PrefabIdx + " has no CustomData");
            return;
        }
        
        Collider col = GetComponent<Collider>();
        // Box and sphere values go back only onto the same collider type they came from.
        if (col is BoxCollider)
        {
            BoxCollider box = col as BoxCollider;
            box.size = state.Size;
            box.center = state.center;
        }
        if (col is SphereCollider)
        {
            SphereCollider sCol = col as SphereCollider;
            sCol.radius = state.radius;
        }
        
    }
}
