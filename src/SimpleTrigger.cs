/*
 * Deals fixed damage to the character owning a damageable collider that enters the trigger.
 */
using UnityEngine;

public class SimpleTrigger : MonoBehaviour
{
    [SerializeField]
    private int damage = 20;

    [SerializeField]
    private Character parent;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        print("Enter " + other);

        IDamageable<int> damageable = other.GetComponent<IDamageable<int>>();

        // Colliders without a damageable component or owning character are ignored, and the
        // trigger's own parent is not damaged.
        if (damageable != null && damageable.GetParentCharacter() != null && damageable.GetParentCharacter() != parent)
        {
            print(damageable.GetParentCharacter());

            damageable.GetParentCharacter().TakeDamage(damage);
        }
    }
}
