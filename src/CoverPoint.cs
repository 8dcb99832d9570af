/*
 * Marks a cover spot, with its mesh hidden at runtime, that reports whether it has a clear line of
 * sight to a target. An occupied point always reports no sightline.
 */
using UnityEngine;

public class CoverPoint : MonoBehaviour
{
    bool occupied;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    public bool CheckSightline(Transform _target)
    {
        if(occupied) {return false;}

        bool target = false;
        // The ray reaches 100 units, and the first thing it hits must be _target itself; anything
        // in between, or a target farther away, gives false.
        if (Physics.Raycast(new Ray(transform.position, _target.position - transform.position), out RaycastHit hit, 100))
        {
            // Shows the tested ray in the Scene view for 5 seconds.
            Debug.DrawLine(transform.position, hit.point, Color.black, 5f);
            if (hit.transform == _target)
            {
                target = true;
            }
        }
        return target;
    }

    public void setOccupied(bool val)
    {
        occupied = val;
    }
}
