/*
 * Owns a character's rig of DamageableJoint limbs and switches it from animation to physics. In
 * the editor, OnValidate collects the joints and points each one back at this manager and the
 * parent Character, taking as root a joint with bJoint off. At runtime, FixedUpdate snapshots
 * every joint each physics step so a later Ragdollize can turn recent motion into force.
 * Ragdollize disables the Animator and ragdolls the root before the rest. The manager opts out of
 * registration and saving.
 */
using UnityEngine;


public class DamageManager : DestructibleObject
 {
    [SerializeField] protected bool isRagdoll = false;
    [SerializeField] protected Animator animator;
    [SerializeField] protected DamageableJoint RagdollRoot;
    protected Material mat;
    [SerializeField] public DamageableJoint[] allJoints;
    protected int iJointIndex = 0;
    [SerializeField] Character parentAI; //special case -- im gonna use this go parent animation manager and damage manager stuff.

    #region Prefabs
    
    public SmartAudio pr_HitFeedback;

    [SerializeField] public GameObject pr_BloodPool;
    [SerializeField] public GameObject[] pr_DamageEffects;
    #endregion
    public override Character GetParentCharacter(){
        return parentAI;
    }
    /// <summary>
    /// Runs in the editor and stops once allJoints holds anything, so the array must be emptied
    /// before the rig can be rebuilt.
    /// </summary>
    public override void OnValidate () {
        if(allJoints != null && allJoints.Length != 0)
            return;

        DamageableJoint[] joints;
        if(GetComponent<Character>() == null)
            joints = transform.parent.GetComponentsInChildren<DamageableJoint>();
        else
            joints = transform.GetComponentsInChildren<DamageableJoint>();
        
        //debug for edit mode only
        for (int i = 0; i < joints.Length; i++)
        {
            // Joints with bJoint off become RagdollRoot; if several do, the last one found wins.
            ConfigureRig(joints[i],!joints[i].bJoint);
        }

        // The stored list also holds the root, whose second Ragdollize call returns at once
        // because it already has a Rigidbody.
        allJoints = joints;
    }

    public void FixedUpdate(){
        //ensure proper measurement of velocity at time of impact
        for (int i = 0; i < allJoints.Length; i++)
        {
            allJoints[i].UpdateVelocityMeasure();
        }
    }

     public DamageableJoint GetRagdollRoot(){
        return RagdollRoot;
    }

    public virtual void TakeDamageDeform(int _damage, float DeformMultipler, Vector3 _impact, Vector3 _direction, float _bleed = 1f,bool _byPlayer = false){
        //note that this is just for the damage hit flesh/player feedback
        if(pr_HitFeedback && _byPlayer){
            
            pr_HitFeedback.Spawn(transform.position);
        }
    }

    public void ConfigureRig (DamageableJoint _dJoint, bool _isRoot) {
        _dJoint.parentDamageMangager = this;
        if(parentAI){
            _dJoint.r_parentChar = parentAI;
        }
        if(_isRoot){
            RagdollRoot = _dJoint;
        }else{
            if(iJointIndex >= allJoints.Length)
                return;
            
            allJoints[iJointIndex] = _dJoint;
            iJointIndex ++;
        }


    }

    /// <summary>
    /// Returns early once isRagdoll is set, so repeat calls do nothing.
    /// </summary>
    public void Ragdollize (){
        if(isRagdoll){
            return;
        }
        animator.enabled = false;
        
        
        RagdollRoot.Ragdollize(null);
        Rigidbody _connectedBody = RagdollRoot.GetRigidbody();

        for (int i = 0; i < allJoints.Length; i++)
        {
            allJoints[i].Ragdollize(_connectedBody);
        }
        isRagdoll = true;
        
        
    }

    void OnDestroy(){
        // The root may have been unparented during Ragdollize, so it is destroyed on its own.
        Destroy(RagdollRoot.gameObject);
    }

    public override bool AllowRegistration () {
        return false;
    }

    public override bool AllowSave () {
        return false;
    }
    
}
