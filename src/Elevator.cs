/*
 * Moves a platform in local space toward one of a list of target points, with capped speed, on
 * each physics step. It switches itself off once the platform is within the stopping distance.
 * CycleTargets advances to the next target, wrapping to the first, and turns movement and the
 * looping sound back on; it does nothing while bActivated is false. Saving and loading round-trip
 * the component's serialized fields as JSON inside the shared save record, and the scene
 * references are put back afterwards.
 */
using UnityEngine;

public class Elevator : SaveableObject
{

    [SerializeField] public bool bActivated = true;

    [SerializeField] private Transform Platform;
    
    [SerializeField] private Vector3 [] Targets;
    [SerializeField] private float Speed = 1;
    [SerializeField] private float StoppingDistance = 0.1f;
    [SerializeField] private Vector3 Axis = new Vector3(0, 1, 0);
    
    [SerializeField] private int CurrentTargetIdx = 0;
    /// <summary>
    /// Valid only while CurrentTargetIdx lies inside Targets; CycleTargets keeps it there by
    /// wrapping, and an empty Targets array throws here.
    /// </summary>
    private Vector3 Target => Targets[CurrentTargetIdx];

    /// <summary>
    /// Written in world space at save time and assigned back to the platform after loading.
    /// </summary>
    [SerializeField][HideInInspector]
    private Vector3 currentPosition;

    [SerializeField] private AudioSource SoundLoop;

    private float distance;

    private Vector3 TargetVelocity;

    private Vector3 TargetOffset => Target - Platform.transform.localPosition;

    

    private void FixedUpdate()
    {
        distance = Vector3.Distance(Target, Platform.transform.localPosition);

        if (distance > StoppingDistance)
        {

            // The proportional step is swapped for a fixed-length step whenever that would not
            // overshoot, and ClampMagnitude then keeps it from passing the target. Example: Speed
            // 1, fixedDeltaTime 0.02, distance 3 gives a step of length 0.06, which becomes 0.02.
            TargetVelocity = TargetOffset * Speed * Time.fixedDeltaTime;

            if (TargetVelocity.magnitude < distance)
            {
                TargetVelocity = TargetVelocity.normalized * Speed * Time.fixedDeltaTime;
            }

            TargetVelocity = Vector3.ClampMagnitude(TargetVelocity, distance);

            // Cancels movement on each axis whose Axis component is 0; with the default (0,1,0)
            // only height changes.
            TargetVelocity = Vector3.Scale(TargetVelocity, Axis);

            // The step is skipped if masking by Axis leaves the platform no closer, for example
            // when the target differs only on a blocked axis.
            if (Vector3.Distance(Platform.transform.localPosition + TargetVelocity, Target) < distance)
            {
                // The step is computed from local position and added to it.
                Platform.transform.localPosition += TargetVelocity;
            }
            
            // Volume follows step length, so a 0.02 step gives volume 0.2.
            SoundLoop.volume = TargetVelocity.magnitude * 10;
        }
        else
        {
            SoundLoop.volume = 0;
            SoundLoop.enabled = false;
            // Disabling the component stops FixedUpdate until CycleTargets turns it on again.
            this.enabled = false;
        }

    }

    public void CycleTargets()
    {
        if (!bActivated) return;

        this.enabled = true;
        SoundLoop.enabled = true;
        SoundLoop.loop = true;
        CurrentTargetIdx++;
        if (CurrentTargetIdx >= Targets.Length)
        {
            CurrentTargetIdx = 0;
        }
    }

    public override string Serialize()
    {
        SaveObjData saveData = SerializeTransformAndRigidbody(PrefabIdx);

        // Set before ToJson so that the saved fields hold the platform's current world position.
        currentPosition = Platform.position;

        saveData.CustomData = JsonUtility.ToJson(this);

        return JsonUtility.ToJson(saveData, false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);

        var platform = Platform;
        var soundLoop = SoundLoop;
        var subSaveables = SubSaveableObjects;

        // FromJsonOverwrite replaces every serialized field, so the references saved just before
        // are restored right after it.
        JsonUtility.FromJsonOverwrite(saveData.CustomData, this);

        Platform = platform;
        SoundLoop = soundLoop;
        SubSaveableObjects = subSaveables;

        Platform.position = currentPosition;
    }

    public void SetActivated(bool val)
    {
        bActivated = val;
    }
}
