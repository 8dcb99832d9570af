using UnityEngine;
using UnityEngine.AI;

public class DecoSpawner : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<GameObject> SpawnableObjects;
    [SerializeField]
    private float amount;
    [SerializeField]
    private Vector3 center;
    [SerializeField]
    private float radius;

    private Terrain terrain;

    // Start is called before the first frame update
    private void Start()
    {
        SpawnOnTerrain();
    }


    // Update is called once per frame
    private void Update()
    {
    }

    private void SpawnOnTerrain()
    {
        // amount is a float, so a fractional value rounds the count up (2.5 spawns 3).
        for(int i = 0; i < amount; i++)
        {
            Vector3 vec = Random.insideUnitSphere * radius;

            NavMeshHit hit = new NavMeshHit();

            // Throws if SpawnableObjects is empty, since Range(0, 0) returns 0.
            int idx = Random.Range(0, SpawnableObjects.Count);

            // A failed sample spawns nothing for this point. Area mask 1 limits the search to the
            // first area.
            if (!NavMesh.SamplePosition(center + vec, out hit, radius, 1))
                continue;

            Instantiate(SpawnableObjects[idx], hit.position, Quaternion.identity);

        }
    }
}
