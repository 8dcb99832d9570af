/*
 * A button that moves to the next of its target transforms on each character use, wrapping at the
 * end. FixedUpdate pushes a rigidbody toward the current target with forces.
 */
using UnityEngine;

public class MoverButton : UsableObject
{
    [SerializeField]
    private float Speed = 1;
    [SerializeField]
    private bool bActive = true;
    [SerializeField]
    private Rigidbody TargetObject;

    [SerializeField]private Transform[] TargetTransforms;
    [SerializeField]private int TargetIndex = 0;

    private Vector3 TargetVelocity;
    private Vector3 force;

    // Use this for initialization
    void Start ()
    {
	
	}

	public override void Use (Character user)
    {
        base.Use(user);
        MoveToNextTarget();
    }

    public void FixedUpdate()
    {
        if (bActive)
        {
            TargetVelocity = TargetTransforms[TargetIndex].position - TargetObject.position;
            // Far away, the desired speed is capped at 1. Within 0.4 units it equals the distance,
            // so 0.2 units away gives 0.2.
            if (TargetVelocity.magnitude > .4f)
                TargetVelocity.Normalize();
            force = (TargetVelocity - TargetObject.velocity) * Speed;
            TargetObject.AddForce(force / Time.fixedDeltaTime);
        }
    }

    public void MoveToNextTarget()
    {
        TargetIndex++;
        // This wraps past the last target, so with 3 targets, index 2 goes to 0.
        TargetIndex %= TargetTransforms.Length;
    }
}
