/*
 * Randomly activates a set of objects, either all together or each on its own, optionally when it
 * starts.
 */
using UnityEngine;

public class RandomActivator : MonoBehaviour
{
    [SerializeField]
    private GameObject[] toActivate;

    [SerializeField]
    private float chance = 0.5f;

    [SerializeField]
    private bool OnAwake;

    [SerializeField]
    private bool RandomByArrayEntry;

    void Start()
    {
        if (OnAwake)
            RandomActivate();
    }

    public void RandomActivate()
    {
        // All together: the set activates only when a single roll is at least chance, so chance
        // 0.5 gives even odds.
        if (!RandomByArrayEntry && Random.value < chance)
        {
            return;
        }

        foreach(GameObject go in toActivate)
        {
            // Per entry: each object activates when its own roll exceeds chance.
            if (!RandomByArrayEntry || Random.value > chance)
            {
                go.SetActive(true);
            }
        }
    }
}
