/*
 * Over its first five physics steps, casts a short ray down from one unit ahead of the object,
 * tilted at random, and places a decal wherever it hits.
 */
using UnityEngine;

public class DecalSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject pr_Decal;


    private float radius = 5;

    private Vector3 SpawnPos;

    private int decalCount = 5;

    void Start()
    {

    }

    void FixedUpdate()
    {
        if (decalCount > 0)
        {
            SpawnPos = transform.position + transform.forward;
            RaycastHit hit;
            // Random x and z values from 0 to 1, times radius, tilt the ray only toward positive x
            // and z; the ray reaches 2 units.
            if (Physics.Raycast(new Ray(SpawnPos, -Vector3.up + new Vector3(Random.value, 0, Random.value) * radius), out hit, 2))
            {
                // Rotated to face into the surface along the reversed normal.
                Object.Instantiate(pr_Decal, hit.point, Quaternion.LookRotation(-hit.normal));

            }
            decalCount--;
        }
    }
}
