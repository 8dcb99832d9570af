/*
 * A hinged door held kinematic while locked. Only a cutter tool unlocks it, which frees its
 * rigidbody, hides and shows the set objects, frees a loose part and plays a sound. Start applies
 * bLocked once.
 */
using UnityEngine;

public class PhysicsDoor : UsableObject
{
    [SerializeField]
    protected SmartAudio UseSound;

    [SerializeField]
    private Rigidbody rBody;
    [SerializeField]
    private bool bLocked;

    [SerializeField]
    private GameObject ActivateOnUnlock;
    [SerializeField]
    private GameObject HideOnUnlock;
    [SerializeField]
    private Rigidbody LooseOnUnlock;


    private void Start()
    {
        SetLocked(bLocked);
    }
 

    protected override void OnValidate()
    {
        // The rigidbody is taken from the hinge joint's connected body, and it becomes null when
        // there is no hinge.
        rBody = GetComponent<HingeJoint>()?.connectedBody;
    }

    public override void Use (ToolPickup tool)
    {
        if (!bLocked)
            return;

        if(tool.ToolType.Equals(TOOLTYPE.CUTTER))
        {
            SetLocked(false);
            UseSound.Spawn(transform.position, transform);
        }
    }


    public override bool IsUsable()
    {
        return false;
    }

    public void SetLocked(bool val)
    {
        bLocked = val;
        rBody.isKinematic = val;

        if(!val)
        {
            if (HideOnUnlock)
                HideOnUnlock.SetActive(false);
            if (ActivateOnUnlock)
                ActivateOnUnlock?.SetActive(true);
            if (LooseOnUnlock)
                LooseOnUnlock.isKinematic = false;
        }
    }
}
