/*
 * A trigger volume that parents entering root rigidbodies to itself, so they move with it. On exit
 * it unparents them, but only if it is still their parent.
 */
using UnityEngine;

public class ParentingTrigger : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
		
	}

	// Update is called once per frame
	void Update ()
    {
		
	}

    private void OnTriggerEnter(Collider other)
    {
        if(other.attachedRigidbody != null && other.attachedRigidbody.transform.parent == null)
        {
            other.attachedRigidbody.transform.SetParent(transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody != null && other.attachedRigidbody.transform.parent == transform)
        {
            other.attachedRigidbody.transform.SetParent(null);
        }
    }
}
