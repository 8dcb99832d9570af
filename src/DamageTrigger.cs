/*
 * Deals DamageOnEnter through IDamageable<int> on any collider tagged Player that enters this
 * trigger.
 */
using UnityEngine;

public class DamageTrigger : MonoBehaviour
{
    public int DamageOnEnter = 100;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<IDamageable<int>>().TakeDamage(DamageOnEnter);
        }
    }
}
