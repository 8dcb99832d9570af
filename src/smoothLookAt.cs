using UnityEngine;

/// <summary>
/// Turns this object so its forward points away from Target, along this position minus Target's
/// position. The rotation blends by the frame time times Speed.
/// </summary>
public class smoothLookAt : MonoBehaviour
{

    public Transform Target;
    public float Speed = .3f;
    Quaternion TargetRot;
    void Start()
    {

    }

    void Update()
    {
        TargetRot.SetLookRotation(transform.position - Target.position);
        // Example: Speed 0.3 at 60 fps moves about 0.5% of the way each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, TargetRot, Time.deltaTime * Speed);
    }
}
