/*
 * A trigger volume that invokes a UnityEvent when a collider with an accepted tag enters, up to a
 * set number of times, and saves that remaining count plus its box or sphere collider shape
 * through the save system. Once the count is spent the object destroys itself unless it has
 * children.
 */
using UnityEngine;
using UnityEngine.Events;

public class GenericTrigger : SaveableObject
{
    /// <summary>
    /// Remaining firings; zero or less means the trigger does not fire.
    /// </summary>
    public int RepeatLimit = 1;

    public UnityEvent onEnter;

    private struct State {
        public int RepeatLimit;
        public Vector3 center;
        public Vector3 size;
        public float radius;
    }

    public string[] IncludeTags;
    public string[] ExcludeTags;

    private void OnEnter() {
        if (RepeatLimit <= 0) {
            return;
        }

        onEnter.Invoke();
        RepeatLimit--;

        // Child objects keep the trigger alive after its last firing.
        if (RepeatLimit <= 0 && transform.childCount == 0) {
            Destroy(gameObject);
        }
    }
    private void OnTriggerEnter(Collider other) {
        // Exclusion wins over inclusion, and an empty IncludeTags list accepts every tag not
        // excluded.
        foreach (string tag in ExcludeTags) {
            if (other.gameObject.tag == tag) {
                return;
            }
        }

        bool shouldEnter = false;

        if (IncludeTags.Length == 0) {
            shouldEnter = true;
        }

        foreach (string tag in IncludeTags) {
            if (other.gameObject.tag == tag) {
                shouldEnter = true;
            }
        }

        if (shouldEnter) {
            OnEnter();
        }
    }



    public override string Serialize() {
        // The collider data is stored as nested JSON in CustomData; fields for the other shape
        // stay zero, and other collider types store only the count.
        GenericTrigger.State data = default(GenericTrigger.State);
        data.RepeatLimit = RepeatLimit;
        Collider triggerCollider = GetComponent<Collider>();

        if(triggerCollider is BoxCollider){
            data.center = ((BoxCollider)triggerCollider).center;
            data.size = ((BoxCollider)triggerCollider).size;
        }

        if (triggerCollider is SphereCollider) {
            data.radius = ((SphereCollider)triggerCollider).radius;

        }
        SaveObjData returnState = SerializeTransformAndRigidbody(this.PrefabIdx);

        returnState.CustomData = JsonUtility.ToJson(data);

        return JsonUtility.ToJson(returnState);

    }

    public override void Deserialize(SaveObjData saveData) {
        GenericTrigger.State loadData = JsonUtility.FromJson<GenericTrigger.State>(saveData.CustomData);
        RepeatLimit = loadData.RepeatLimit;

        Collider triggerCollider = GetComponent<Collider>();

        if (triggerCollider is BoxCollider) {
            ((BoxCollider)triggerCollider).center = loadData.center;
            ((BoxCollider)triggerCollider).size = loadData.size;
        }

        if (triggerCollider is SphereCollider)
        {
            ((SphereCollider)triggerCollider).radius = loadData.radius;

        }


        // The base restore runs after the trigger's own state is applied.
        base.Deserialize(saveData);
    }
}
