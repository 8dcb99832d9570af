/*
 * Keeps AnimJoint at the offset from PhysicsJoint measured at Start. It reapplies that offset in
 * LateUpdate, which runs after animation each frame.
 */
using UnityEngine;

public class ViewModelPhyiscs : MonoBehaviour
{
    [SerializeField] Transform AnimJoint;
    [SerializeField] Transform PhysicsJoint;
    private Vector3 offset;

    private void Start()
    {
        offset = AnimJoint.position - PhysicsJoint.position;
    }

    private void LateUpdate()
    {
        AnimJoint.position = PhysicsJoint.position + offset;

    }

}
