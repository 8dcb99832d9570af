/*
 * A saveable example character whose State is stored as JSON in the save's CustomData and
 * overwritten in place on load. age adds up fixed steps, while relativeAge is the
 * SaveManager.sTime elapsed since StartTime, which Awake sets.
 */
using UnityEngine;
using System;

public class CharacterExample : SaveableObject
{
    public State state = new State();

    [Serializable]
    public class State
    {
        public float age = 0;
        /// <summary>
        /// Calculated using SaveManager.sTime
        /// </summary>
        [Tooltip("Calculated using SaveManager.sTime")]
        public float relativeAge = 0;
        public int Health = 100;

        /// <summary>
        /// Stores time, when character is instantiated
        /// </summary>
        [HideInInspector]
        public float StartTime = -1;
    }


    public override void Awake()
    {
        base.Awake();
        state.StartTime = SaveManager.sTime;
    }

    private void FixedUpdate()
    {
        state.age += Time.fixedDeltaTime;
        state.relativeAge = SaveManager.sTime - state.StartTime;
    }


    public override string Serialize()
    {
        SaveObjData obj = SerializeTransformAndRigidbody(PrefabIdx);
        obj.CustomData = JsonUtility.ToJson(state);

        return JsonUtility.ToJson(obj);
    }

    public override void Deserialize(SaveObjData obj)
    {
        base.Deserialize(obj);
        // Overwriting in place means StartTime comes from the save, replacing the value that Awake
        // took.
        JsonUtility.FromJsonOverwrite(obj.CustomData, state);
    }
}
