/*
 * Tests whether a point lies within 5 units of the NavMesh under filter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

public class AnimAgent : MonoBehaviour {

    public NavMeshQueryFilter filter;

    private Vector3 Destination;

    void Start()
    {
    }

    void Update()
    {
    }


    public bool SetDestination(Vector3 target) {

        NavMeshHit hit;
        if (NavMesh.SamplePosition(target, out hit, 5f, filter))
        {
            // Returns true when a point is found, but Destination is never set.
            return true;
        }

        return false;
    }
}
