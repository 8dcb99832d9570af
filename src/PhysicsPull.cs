/*
 * Lets the character drag physics objects in front of the camera. Init supplies the camera and the
 * character's rigidbody. Grab raycasts from the camera within Range and refuses bodies that have
 * an IUsable component. It places an empty anchor child at the hit point and starts the Pull
 * coroutine. Each physics step, Pull pushes the anchor toward the spot currentDistance ahead of
 * the camera and pushes the character the opposite way. Release stops the coroutine and destroys
 * the anchor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhysicsPull : MonoBehaviour
{
    public float Range = 2.5f;
    public float Strength = 150;
    public Transform Camera;
    public Rigidbody CharacterRbody;
    private Rigidbody Target;
    private Transform TargetPoint;
    private bool isGrabbing = false;
    private float currentDistance = 0;

    public void Init(Transform _Camera, Rigidbody parent)
    {
        Camera = _Camera;
        CharacterRbody = parent;
    }
    public bool Grab()
    {
        RaycastHit hit;
        if (Physics.Raycast(new Ray(Camera.position, Camera.forward), out hit, Range))
        {
            // Target is assigned even when the grab is then refused, but isGrabbing stays false in
            // that case.
            Target = hit.collider.attachedRigidbody;
            if (Target)
            {
                if (Target.GetComponent<IUsable>() != null)
                {
                    return false;
                }
                isGrabbing = true;
                // The grab distance is kept, so the object is held at that distance along the
                // camera's forward axis.
                currentDistance = hit.distance;
                // The anchor is parented to the target, so it follows the exact grabbed spot as
                // the body moves and rotates.
                TargetPoint = new GameObject().transform;
                TargetPoint.position = hit.point;
                TargetPoint.SetParent(Target.transform);
                StartCoroutine(Pull());
                return true;
            }
        }
        return false;
    }
    public bool Release()
    {
        // Returns false when nothing is held.
        if (!isGrabbing) return false;
        StopAllCoroutines();
        Destroy(TargetPoint.gameObject);
        isGrabbing = false;
        return true;
    }

    IEnumerator Pull()
    {
        while (isGrabbing)
        {


            // Vector from the anchor to the hold point in front of the camera.
            Vector3 ForceOffset = Camera.position + Camera.forward * currentDistance - TargetPoint.position;

            Debug.DrawRay(TargetPoint.position, ForceOffset.normalized * Mathf.Clamp(ForceOffset.magnitude, 0, 0.5f));

            //clamp max pull
            Vector3 newForce = ForceOffset.normalized * Mathf.Clamp(ForceOffset.magnitude, 0, 0.5f) * Strength;


            // The pull is capped at 0.5 times Strength, then divided by the timestep. Example: a 2
            // m offset clamps to 0.5, times 150 gives 75, and with fixedDeltaTime 0.02 that
            // becomes 3750.
            Target.AddForceAtPosition(newForce / Time.fixedDeltaTime, TargetPoint.position);

            Vector3 CharacterToPointDistance = CharacterRbody.position - TargetPoint.position;



            // When the target lags at least 0.5 m and the character is at least half of Range from
            // the anchor, the reaction is replaced. The new value is the character's velocity
            // along the offset, times its mass, divided by the timestep.
            if (ForceOffset.magnitude >= 0.5f && CharacterToPointDistance.magnitude >= Range / 2)
            {
                //picked up heavy object

                newForce = Vector3.Project(CharacterRbody.velocity, ForceOffset);
                //kick forward when lifting
                newForce = newForce * CharacterRbody.mass / Time.fixedDeltaTime;
            }

            CharacterRbody.AddForce(-newForce);
            // Waiting for FixedUpdate applies the forces once per physics step.
            yield return new WaitForFixedUpdate();
        }
    }
}
