using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tracks a set of breaker boxes and fires first-ready and all-ready effects from their Activated
/// flags.
/// </summary>
public class BreakerBoxGroup : SaveableObject { //ParentGroup
    public BreakerBox[] Group;

    public UnityEvent OnAllReady;
    public UnityEvent OnFirstReady;
    public bool bFirstReady;
    public GameObject[] ActivateOnAllReady;
    public GameObject[] DeactivateOnAllReady;
    public GameObject[] ActivateOnFirstReady;
    public UnityEvent OnUseAny;


    public override void Awake()
    {
        base.Awake();
        // Sets the lights from the starting flags without firing OnUseAny.
        CheckReady(false);
    }
    /// <summary>
    /// Check if all individual Breaker Boxes are ready - if so activate stuff
    /// </summary>
    public void CheckReady(bool UserTriggerd = true)
    {
        if (UserTriggerd)
            OnUseAny.Invoke();

        bool bAllReady = true;
        // This local shadows the field; the field below remembers whether first-ready already
        // fired.
        bool bFirstReady = false;


        // Loop through the breaker boxes
        for (int i = 0; i < Group.Length; i++)
        {
            if (Group[i].Activated)
            {
                if (Group[i].ReadyLight)
                    Group[i].ReadyLight.material = Group[i].GreenLightMaterial;

                bFirstReady = true;

                // stop propagating column, if column is not usable
                if (!Group[i].IsUsable())
                    break;

                // get Row and set each light to green
                foreach (BreakerBox box in Group)
                {
                    box.ProgressLights[i].material = box.GreenLightMaterial;
                } 
            }
            // Breankerbox is not ready
            else
            {
                if (Group[i].ReadyLight)
                    Group[i].ReadyLight.material = Group[i].RedLightMaterial;

                // stop propagating column, if column is not usable
                if (!Group[i].IsUsable())
                    break;

                bAllReady = false;

                // get Row and set each light to red
                foreach (BreakerBox Breaker in Group)
                {
                    Breaker.ProgressLights[i].material = Breaker.RedLightMaterial;
                }
            }
        }


        // First-ready effects run once per object, but the field is not saved, so a reload can
        // fire them again.
        if(!this.bFirstReady && bFirstReady && OnFirstReady != null)
        {
            OnFirstReady.Invoke();

            print(this.gameObject.name + ": Trigger FirstReady");
            this.bFirstReady = true;
            // activate First Ready Things
            foreach(GameObject GO in ActivateOnFirstReady)
            {
                GO.SetActive(true);
            }
        }

        // if all set, call all ready events
        if (bAllReady)
        {

            if(OnAllReady != null)
            {
                OnAllReady.Invoke();
            }

            /// activate gameObjects that will happen on all Ready
            foreach(GameObject activateGO in ActivateOnAllReady)
            {
                activateGO.SetActive(true);
            }
            /// deactivate gameObjects that will happen on all Ready
            foreach (GameObject deactivateGO in DeactivateOnAllReady)
            {
                deactivateGO.SetActive(false);
            }

        }
    }

    public override string Serialize()
    {
        SaveObjData obj = SerializeTransformAndRigidbody(PrefabIdx);

        // One flag per box, in Group order; reordering Group breaks older saves.
        State state = new State(Group.Length);
        for (int i = 0; i < Group.Length; i++)
        {
            state.BActivated[i] = Group[i].Activated;

        }
        obj.CustomData = JsonUtility.ToJson(state);
        return JsonUtility.ToJson(obj,false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);

        State state = JsonUtility.FromJson<State>(saveData.CustomData);
        // Missing custom data leaves the current flags and still refreshes the lights.
        if(state == null || state.BActivated == null)
        {
            print(gameObject.name + " Could not Deserialize, no Custom Data found");
        }
        else
        {
            for (int i = 0; i < Group.Length; i++)
            {
                // Assumes the saved array is at least as long as Group.
                Group[i].Activated = state.BActivated[i];
                if(Group[i].Activated && Group[i].onUse != null)
                    Group[i].onUse.Invoke();
            }
        }
        CheckReady(false);
    }
}

#region PrivateClasses
class State
{
    public bool[] BActivated;
    public State (int Length)
    {
        BActivated = new bool[Length];
    }
}
#endregion
