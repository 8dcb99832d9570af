/*
 * Gives an object health that drains from damage and from hard collisions; when it runs out, the
 * object is unparented and turned into a free physics body.
 */
using UnityEngine;
public class DetachableObject : DestructibleObject, IDamageable<int>
{
    [SerializeField]
    int iHealth = 30;
    [SerializeField]
    float fFreezeTime = 20;
    [SerializeField]
    float mass = 1;

    [SerializeField]
    float Drag = 0;
    [SerializeField]
    float AngularDrag = 0.05f;

    [SerializeField]
    float CollisionDamageThreshold = 0;
    [SerializeField]
    float CollisionDamageMultiplier = 1;

    float fFreezeTimer = 0;

    void Start()
    {

    }

    public override void TakeDamage(int _damage, int _force = 0)
    {
        fFreezeTimer = fFreezeTime;
        // Once health is at or below zero, further damage is ignored, so detaching happens only
        // once.
        if (iHealth <= 0) { return; }
        iHealth -= _damage;

        if (iHealth <= 0)
        {
            transform.SetParent(null);
            Rigidbody rBody = gameObject.GetComponent<Rigidbody>();
            if (!rBody)
            {
                rBody = gameObject.AddComponent<Rigidbody>();
            }

            // An existing Rigidbody is reused; either way it gets this object's mass and drag and
            // stops being kinematic.
            rBody.mass = mass;
     
            rBody.drag = Drag;
            rBody.angularDrag = AngularDrag;
            rBody.isKinematic = false;

        }

    }

    public void TakeDamage(int _damage, Vector3 _impact, Vector3 _direction)
    {
        TakeDamage(_damage);

    }

    private void OnCollisionEnter(Collision collision)
    {
       
        float _magnitude = collision.relativeVelocity.magnitude;
        print(_magnitude);
        if (_magnitude > CollisionDamageThreshold)
        {
            // Damage is the relative speed times the multiplier, truncated: speed 5.7 with
            // multiplier 2 deals 11.
            TakeDamage((int)(_magnitude * CollisionDamageMultiplier));
        }
    }


}
