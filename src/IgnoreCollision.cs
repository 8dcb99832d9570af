/*
 * Turns off collisions between the two assigned colliders once, at start.
 */
using UnityEngine;
public class IgnoreCollision : MonoBehaviour
{
    public Collider ColliderA;
    public Collider ColliderB;

    void Start()
    {
        Physics.IgnoreCollision(ColliderA, ColliderB, true);
    }
}
