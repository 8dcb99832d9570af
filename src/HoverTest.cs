/*
 * Holds a Rigidbody near height above the surface below it by adjusting its vertical velocity
 * every physics step.
 */
using UnityEngine;

public class HoverTest : MonoBehaviour
{
    private Rigidbody rbody;
    public float height=1.0f;
    public float strength = 2;

    // Start is called before the first frame update
    void Start()
    {
        rbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // The ray is only height long, so lift applies only once the body is below the target
        // height.
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out RaycastHit raycastHit, height))
        {
            Debug.DrawRay(raycastHit.point+Vector3.up*height, Vector3.right*5);
            float heightGap = raycastHit.point.y + height - transform.position.y;
            // Sets vertical speed to heightGap and cancels this step's gravity; for example, a gap
            // of 0.5 with velocity.y -1 adds 1.5.
            rbody.AddForce(Vector3.up * (heightGap - rbody.velocity.y) - Physics.gravity * Time.fixedDeltaTime, ForceMode.VelocityChange);
        }
    }
}
