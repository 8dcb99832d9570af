/*
 * Activates EnableThisObject when a collider tagged Player enters the trigger. This component
 * never deactivates it.
 */
using UnityEngine;

public class EnablerTrigger : MonoBehaviour
{
    public GameObject EnableThisObject;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            EnableThisObject.SetActive(true);
        }
    }
}
