using UnityEngine;

public class SmoothJoint : MonoBehaviour
{
    public float MoveStrength =1f;
    public float RotateStrength = 1f;
    Rigidbody rbody;
    public Rigidbody Parent;
    Vector3 Offset;
    // Start is called before the first frame update
    void Start()
    {
        rbody = GetComponent<Rigidbody>();
        // The offset is fixed at start, so later separation is measured against this initial gap.
        Offset = Parent.transform.position - transform.position;
    }

    // FixedUpdate is called once per physics step, the step the force is scaled for
    void FixedUpdate()
    {
        transform.rotation = Quaternion.Lerp(transform.rotation, Parent.transform.rotation, RotateStrength * Time.deltaTime);
        rbody.AddForce(CalculateForce(rbody));
    }

    /// <summary>
    /// Returns the velocity component along the offset-corrected separation, as a force that
    /// cancels it in one fixed step.
    /// </summary>
    private Vector3 CalculateForce(Rigidbody _rbody)
    {
        Vector3 proj = Vector3.Project(_rbody.velocity, transform.position - Parent.transform.position + Offset);
        
        return -proj * _rbody.mass / Time.fixedDeltaTime;
    }
}
