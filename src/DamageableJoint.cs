/*
 * Handles damage and ragdoll physics for one limb of a character. A projectile hit is scaled by
 * this limb's multipliers, passed to the parent Character and subtracted from local health. It
 * also gets a random damage effect from the manager and is flagged so a later floor-like collision
 * leaves a blood pool. DamageManager calls UpdateVelocityMeasure every physics step; Ragdollize
 * uses that snapshot to estimate motion, adds a Rigidbody, pushes it, and links it by
 * CharacterJoint to the parent limb, ragdolling that parent first when needed.
 */
using System;
using UnityEngine;

public class DamageableJoint : MonoBehaviour ,IDamageable<int>
{
    //this is the class that handles the damage to the Limbs.
    [SerializeField] public DamageManager parentDamageMangager;
    [SerializeField] public Character r_parentChar;
    [SerializeField] float fDamageMultiplier = 1f;
    [SerializeField] float fDeformMultiplier = 1f;
    [SerializeField] float fBleedMultiplier = 1f;
    [SerializeField] Rigidbody rbody;
    [SerializeField] CharacterJoint cJoint;
    [SerializeField] bool isRagdoll = false;
    [SerializeField] public DamageableJoint parentJoint;
    [SerializeField] public float fmass = -1f;
    [SerializeField] Vector3 vConnectedAnchor;
    /// <summary>
    /// When off, DamageManager treats this limb as the ragdoll root, and it gets no CharacterJoint.
    /// </summary>
    [SerializeField] public bool bJoint = true;
    [SerializeField] Vector3 vAxis = Vector3.right;
    [SerializeField] Vector3 vSwingAxis = Vector3.up;

    [SerializeField] float fLowTwistLimit;
    [SerializeField] float fHighTwistLimit;
    [SerializeField] float fSwing1Limit;
    [SerializeField] float fSwing2Limit = 40f;
    float fHealth = 50f;
    bool bDamaged;
    [SerializeField] SmartAudio[] ImpactSounds;


    /// <summary>
    /// Keeps the latest projectile hit so Ragdollize can apply its force. That force is zeroed each
    /// physics step, so only a hit since the last reset pushes the body.
    /// </summary>
    ProjectileHit hit;

    Vector3 lastPos = Vector3.zero, velocity = Vector3.zero, lastRot = Vector3.zero, angularVelocity= Vector3.zero;
    float fLastDamageEffectSpawn = 0;
    
    public Rigidbody GetRigidbody () {
        return rbody;
    }
    void Start () {
        lastPos = transform.position;
        lastRot = transform.forward;

    }

    public void UpdateVelocityMeasure () {
        
        // The velocity estimate in Ragdollize is the displacement since this snapshot, so it is
        // only sensible if this runs every physics step.
        lastPos = transform.position;
        lastRot = transform.forward;
        hit.fForce = 0;
    }

    public void TakeDamage (int _damage, int _force = 0) {
        
        // Forwards only the scaled damage, with force 0; 10 damage at multiplier 1.5 sends 15.
        r_parentChar.TakeDamage((int)(_damage*fDamageMultiplier),0);

    }
    public void TakeDamage(ProjectileHit _hit){

        hit = _hit;
        // The cast truncates, so 7 at multiplier 1.5 gives 10.5, which becomes 10.
        _hit.iDamage = (int)(_hit.iDamage * fDamageMultiplier);
        _hit.fDeform *= fDeformMultiplier;

        //sanity check
        if(r_parentChar == null){
            Debug.LogError("no ParentChar "+ gameObject);
        }else{
            r_parentChar.TakeDamage(_hit);
        }

        fHealth -= _hit.iDamage;
        if(fHealth < 0)
            fHealth = 0f;

        //check for damage FX
        if(parentDamageMangager)
        if(parentDamageMangager.pr_DamageEffects.Length>0){
            fLastDamageEffectSpawn = Time.time;
            //pick an effect
            int iSelection = (int)(parentDamageMangager.pr_DamageEffects.Length*UnityEngine.Random.value);
            // Random.value can be exactly 1, which would index one past the end; with three
            // effects, 1 gives 3, which is clamped to 2.
            iSelection = Mathf.Clamp(iSelection,0,parentDamageMangager.pr_DamageEffects.Length-1);

            // The effect sits 1 cm off the surface facing into it, gets a random spin about that
            // facing, and is parented to the limb so it moves with it.
            GameObject g = Instantiate(parentDamageMangager.pr_DamageEffects[iSelection],_hit.vImpact+_hit.vNormal*0.01f,Quaternion.LookRotation(-_hit.vNormal));
            g.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(0,360));
            g.transform.SetParent(transform);
            
        }


        //set flag for deferred blood splat
        bDamaged = true;
    }

    public Character GetParentCharacter () {
        return r_parentChar;
    }

  

    public void Ragdollize (Rigidbody _connectedBody) {
        // Runs once per limb: a limb that already has a Rigidbody counts as done. This is what
        // stops the root, since isRagdoll is set only after a CharacterJoint is built.
        if(isRagdoll || rbody){
            return;
        }

        // we might need to disconnect the root from the skeleton -- make it it's own object!
        if(parentJoint == null){

            // A limb without parentJoint detaches to the scene root and adopts the character's
            // transform as its child, so the character follows the falling body.
            transform.SetParent(null);
            r_parentChar.GetTransform().SetParent(transform);

        }
        rbody = gameObject.AddComponent<Rigidbody>();
        // The default fmass of -1 keeps the Rigidbody's own mass.
        if (fmass > 0)
            rbody.mass = fmass;
        rbody.angularDrag = 1.2f;

        //compute velocity spring-like based on position last frame
        velocity = (transform.position - lastPos);
        // The turn from last step's facing to now, each angle wrapped into -180..180.
        Vector3 turn = Quaternion.FromToRotation(lastRot, transform.forward).eulerAngles;
        angularVelocity = new Vector3(Mathf.DeltaAngle(0, turn.x), Mathf.DeltaAngle(0, turn.y), Mathf.DeltaAngle(0, turn.z));

        // The displacement over one fixed step becomes a speed, then is multiplied by mass and 30;
        // moving 0.1 in a 0.02 s step with mass 2 gives a force of 300.
        rbody.AddForce(velocity/Time.fixedDeltaTime*rbody.mass*30f);

        //Authored Force
        if(hit.fForce != 0)
            rbody.AddForceAtPosition(hit.vDirection*hit.fForce,hit.vPoint);

        // The torque reuses the wrapped angles, in degrees, times mass; a reading of 350 on an
        // axis counts as -10.
        rbody.AddTorque(angularVelocity*rbody.mass);

        //add a comp
        if(ImpactSounds.Length >0){
            SmartRigidbody s = gameObject.AddComponent<SmartRigidbody>();
            s.pr_ImpactSounds = ImpactSounds;
            s.fDamageMultiplier = 0.1f;
            s.fSoundThreshold = 6f;
        }

        //setup the joint connections if this isn't the root parent
        if(bJoint)
        if(parentJoint!= null){
            Rigidbody rb = parentJoint.GetComponent<Rigidbody>();
            // The joint needs the parent's Rigidbody, so an unragdolled parent is converted first;
            // this recurses up the chain.
            if(rb == null){
                parentJoint.Ragdollize(null);
                rb = parentJoint.GetComponent<Rigidbody>();
            }
            

            cJoint = gameObject.AddComponent<CharacterJoint>();
            cJoint.connectedBody = rb;

            cJoint.axis = vAxis;
            cJoint.connectedAnchor = transform.position;
            cJoint.swingAxis = vSwingAxis;

            
            SoftJointLimit lowTwistLimit = default(SoftJointLimit);
            lowTwistLimit.limit = fLowTwistLimit;
            lowTwistLimit.bounciness = 0f;
            lowTwistLimit.contactDistance = 0f;
            cJoint.lowTwistLimit = lowTwistLimit;

            SoftJointLimit highTwistLimit = default(SoftJointLimit);
            highTwistLimit.limit = fHighTwistLimit;
            highTwistLimit.bounciness = 0f;
            highTwistLimit.contactDistance = 0f;
            cJoint.highTwistLimit = highTwistLimit;
            
            SoftJointLimit swing1Limit = default(SoftJointLimit);
            swing1Limit.limit = fSwing1Limit;
            swing1Limit.bounciness = 0f;
            swing1Limit.contactDistance = 0f;
            cJoint.swing1Limit = swing1Limit;

            SoftJointLimit swing2Limit = default(SoftJointLimit);
            swing2Limit.limit = fSwing2Limit;
            swing2Limit.bounciness = 0f;
            swing2Limit.contactDistance = 0f;
            cJoint.swing2Limit = swing2Limit;

            
            cJoint.enablePreprocessing = false;
            isRagdoll = true;


        }
    }

    public Transform GetTransform () {
        return transform;
    }

    public void OnCollisionEnter (Collision collision) {
        // Leaves one blood pool after damage. It spawns at the first contact whose other collider
        // is not flesh and whose normal is within 30 degrees of up; the flag then stays clear
        // until the next hit.
        if (bDamaged && parentDamageMangager && parentDamageMangager.pr_BloodPool) {
            if (collision.contacts.Length != 0) {
                // Reading Collider.material yields an instanced copy whose name ends in "
                // (Instance)", so the comparison uses that form.
                if (collision.contacts[0].otherCollider.material.name != "Flesh (Instance)" && Vector3.Angle(Vector3.up, collision.contacts[0].normal) < 30f) {
                    Instantiate(parentDamageMangager.pr_BloodPool, collision.contacts[0].point, Quaternion.LookRotation(-collision.contacts[0].normal));
                    bDamaged = false;
                }
            }
        }
    }
    /// <summary>
    /// MemberwiseClone is shallow, so arrays and referenced components are shared with the clone.
    /// </summary>
    public object Clone () {
        return this.MemberwiseClone();
    }

    public void CopyVarsToJoint (
        DamageManager  _ParentMesh,
        Character _parentChar,
        DamageableJoint _parentJoint,
        DamageableJoint CopyTo,
        Vector3 Scale
        ) {

        
        
        
        // The Rigidbody, joint, health and damage state are not copied. The connected anchor is
        // scaled per axis, so (1,2,0) with Scale (2,2,2) becomes (2,4,0).
        CopyTo.SetupVars(
            _ParentMesh,
            _parentChar,
            fDamageMultiplier, 
            fDeformMultiplier,
            fBleedMultiplier,
            isRagdoll,
            fmass, _parentJoint,
            bJoint,
            vAxis,
            Vector3.Scale(vConnectedAnchor,Scale),
            vSwingAxis,
            fLowTwistLimit,
            fHighTwistLimit,
            fSwing1Limit,
            fSwing2Limit,
            ImpactSounds
            );
    }

    public void SetupVars (
        DamageManager _ParentDamageManager,
        Character parentChar, float damageMult,
        float deformMult, 
        float bleedMult, 
        bool _isRagdoll, float mass, 
        DamageableJoint parentJoint,
        bool _bJoint,
        Vector3 axis,
        Vector3 connectedAnc,
        Vector3 SwingAx,
        float lowTwist,
        float highTwist,
        float swing1,
        float swing2,
        SmartAudio[] _impactSounds
        ) {
        parentDamageMangager = _ParentDamageManager;
        r_parentChar = parentChar;
        fDamageMultiplier = damageMult;
        fDeformMultiplier = deformMult;
        fBleedMultiplier = bleedMult;
        // The ragdoll flag is copied as well, so copying from an already ragdolled limb makes the
        // target's Ragdollize return at once.
        isRagdoll = _isRagdoll;
        fmass = mass;
        
        this.parentJoint = parentJoint;

        bJoint = _bJoint;
        vAxis = axis;
        vConnectedAnchor = connectedAnc;
        vSwingAxis = SwingAx;
        fLowTwistLimit = lowTwist;
        fHighTwistLimit = highTwist;
        fSwing1Limit = swing1;
        fSwing2Limit = swing2;

        ImpactSounds = _impactSounds;


    }
}
