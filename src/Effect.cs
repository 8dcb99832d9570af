/*
 * Orients a spawned surface effect, removes it when the surface is too steep, sinks it by
 * groundDistance along its forward axis and can grow it over time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Effect : MonoBehaviour
{

    [SerializeField]
    private float fGrowSpeed;
    [SerializeField]
    private float groundDistance;
    [SerializeField]
    private bool bRotate = true;


    [SerializeField]
    private float maxAngle = 999;
    [SerializeField]
    private float fLifetime = 9999;

   

    // Use this for initialization
    void Start()
    {
        if (bRotate) { transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0, 360)); }


        // Compares world up with the effect's back direction; above maxAngle the object is
        // destroyed, though Destroy only takes effect at the end of the frame.
        if (Vector3.Angle(Vector3.up, -transform.forward) > maxAngle)
        {
            Destroy(gameObject);
        }
        transform.position -= transform.forward * groundDistance;

        if (fGrowSpeed != 0)
        {
            StartCoroutine(Grow());
        }
    }

    IEnumerator Grow()
    {
        while (fGrowSpeed != 0 && transform.localScale.x < 1)
        {
            // Growth is proportional to the current size and leaves z alone: x 0.5, fixed step
            // 0.02 and speed 5 add 0.05.
            transform.localScale += new Vector3(transform.localScale.x, transform.localScale.y)* Time.fixedDeltaTime* fGrowSpeed;
            yield return new WaitForFixedUpdate();
        }
    }

    public void StopGrowing()
    {
        fGrowSpeed = 0;
    }
}
