using UnityEngine;
using ComponentAI;

public class GrabTrigger : MonoBehaviour
{
    [SerializeField]
    private CAICharacter ParentChar = null;

    void OnTriggerStay(Collider other)
    {
        // Grabbing is retried every physics step while the target's collider stays inside.
        var Dmg = other.GetComponent<IDamageable<int>>();
        if(Dmg != null && ParentChar.GetTargetCharacter() == Dmg.GetParentCharacter())
        {
            ParentChar.TryGrab();
        }
    }
}
