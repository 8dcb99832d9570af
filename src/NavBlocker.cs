/*
 * Turns a NavMeshObstacle on only while a tracked object, such as a door panel, sits at this
 * object's pose. The check repeats every UpdateRate seconds, so while it matches, navigation
 * routes around it, and once it moves away, agents may pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshObstacle))]
public class NavBlocker : MonoBehaviour
{
    [SerializeField]
    private float UpdateRate = 0.5f;
    [SerializeField]
    private float PosThreshold = 1f, RotThreshold = 1f;

    private NavMeshObstacle ref_Obstacle;
    [SerializeField]
    private Transform ref_BlockingObject;

    // Start is called before the first frame update
    void Start()
    {
        ref_Obstacle = GetComponent<NavMeshObstacle>();
        StartCoroutine(CheckBlocked());
    }

    IEnumerator CheckBlocked()
    {
        while(true)
        {
            // The obstacle switches off if either limit is exceeded; a 1.5-unit offset against the
            // default 1 is enough.
            if(Vector3.Distance(transform.position, ref_BlockingObject.position) > PosThreshold
                || Vector3.Angle(transform.forward, ref_BlockingObject.forward) > RotThreshold)
            {
                ref_Obstacle.enabled = false;
            }
            else
            {
                ref_Obstacle.enabled = true;
            }

            yield return new WaitForSeconds(UpdateRate);
        }
    }
}
