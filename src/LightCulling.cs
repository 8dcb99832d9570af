/*
 * Keeps a light switched off except while an object tagged Player is inside a sphere trigger
 * around it.
 */
using UnityEngine;

public class LightCulling : MonoBehaviour
{
    [SerializeField]
    public SphereCollider TriggerCollider;
    [SerializeField]
    public Light theLight;


    private void OnValidate()
    {
        if (!theLight)
        {
            theLight=GetComponent<Light>();
        }
        if (!TriggerCollider)
        {
            TriggerCollider = GetComponent<SphereCollider>();
            if (!TriggerCollider)
            {
                // The radius is set to twice the light's range only when no collider was assigned;
                // an assigned one keeps its own settings.
                TriggerCollider = gameObject.AddComponent<SphereCollider>();
            }

            TriggerCollider.radius = theLight.range*2;
            TriggerCollider.isTrigger = true;
        }
    }
    private void Awake()
    {
        // The light stays off until the player enters, whatever its state in the scene.
        theLight.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            theLight.enabled = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            theLight.enabled = false;
        }
    }
}
