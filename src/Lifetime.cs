/*
 * Destroys its object fLifetime seconds after Start, checked on each physics step.
 */
using UnityEngine;

public class Lifetime : MonoBehaviour
{
    
    [SerializeField]
    public float fLifetime = 3;

    void Start()
    {
        fLifetime += Time.time;
    }

    void FixedUpdate()
    {
        if (fLifetime < Time.time)
        {
            Destroy(gameObject);
        }
    }
}
