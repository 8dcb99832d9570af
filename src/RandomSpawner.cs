using UnityEngine;
using System.Collections.Generic;

public class RandomSpawner : MonoBehaviour {
    [SerializeField]
    List<GameObject> SpawnableObjects;
    [SerializeField]
    float amount;

    [SerializeField]
    Vector3 center;

    [SerializeField]
    float radius;

    // Use this for initialization
    void Start () {
        SpawnOnNavMesh();
    }

    void SpawnOnNavMesh()
    {
        // amount is a float, so a fractional value rounds up the number of spawns.
        for (int i = 0; i < amount; i++)
        {
            Vector3 randomDirection = Random.insideUnitSphere * radius;
            UnityEngine.AI.NavMeshHit hit = new UnityEngine.AI.NavMeshHit();

            int _randomSelection = Random.Range(0, SpawnableObjects.Count);
            
                    // Samples the NavMesh within radius of a random point using area mask 1. If
                    // nothing is found, nothing is spawned for this point.
                    if (!UnityEngine.AI.NavMesh.SamplePosition(center+ randomDirection, out hit, radius, 1))
                        continue;

          Instantiate(SpawnableObjects[_randomSelection], hit.position, Quaternion.identity);

           
        }
    }
}
