/*
 * Looks for a grabbable ledge with one downward ray against the environment mask, cast from this
 * object or, when grounded, from a separate scan point. A hit counts if its surface tilts less
 * than MaxAngle from straight up and its collider is not tagged Slippery; it is then stored in
 * highestHit for the caller. LedgeDistance reports a height gap only when highestIdx holds an
 * index.
 */
using UnityEngine;

public class LedgeScanner : MonoBehaviour
{
    
    RaycastHit[] hits;
    [SerializeField] float MaxAngle = 20.0f;
    int highestIdx = -1;
    public RaycastHit highestHit;
    public float highestY;

    Vector3 touchPoint;

    [SerializeField]
    Transform GroundedLedgeScanPoint;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        
    }

    public bool FindLedge(float FootPositionY, float maxDistance = 2.5f, bool grounded = false)
    {
        Ray objectRay = new Ray(transform.position, Vector3.down);
        if (grounded) { objectRay.origin = GroundedLedgeScanPoint.position; }

        if (Physics.Raycast(objectRay, out RaycastHit hit, maxDistance, GameManager.getInstance().EnvironmentOnlyLayerMask))
        {
            Debug.DrawLine(objectRay.origin, hit.point, Color.blue, 0.5f);
            // With MaxAngle 20, a 15 degree slope passes and a 25 degree slope fails.
            if (Vector3.Angle(hit.normal, Vector3.up) < MaxAngle && hit.collider.tag != "Slippery")
            {
                Debug.DrawRay(hit.point, hit.normal, Color.green, 1);
                highestHit = hit;
                print("LedgeGrab grounded? : " + grounded.ToString() + "HighestHIT " + highestHit.point);
                return true;
            }
        }
        return false;
    }

    public float LedgeDistance(float footHeight)
    {
        // The result is negative: highestY 1 with foot height 1.5 gives -0.5.
        if(highestIdx != -1 && footHeight > highestY)
        {
            return highestY - footHeight;
        }
        return 0;
    }
}
