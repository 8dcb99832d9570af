using UnityEngine;
using ComponentAI;

public class GrabTrigger : MonoBehaviour
{
    [SerializeField]
    private CAICharacter ParentChar = null;

    void OnTriggerStay(Collider other)
    {
        // Looked up on this trigger's own GameObject; grabbing is retried every physics step while
        // a collider stays inside.
        var Dmg = GetComponent<IDamageable<int>>();
        if(Dmg != null && ParentChar.GetTargetCharacter() == (CAICharacter)Dmg)
        {
            ParentChar.TryGrab();
        }
    }
}
