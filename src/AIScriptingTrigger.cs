/*
 * Checks at a fixed interval for AI nodes within Radius of this object and passes each one to
 * ProcessNode, which sends the matching CAICharacters to CommandAICharacter. Subclasses override
 * CommandAICharacter to give the actual order. The coroutine started in Awake waits CheckRate
 * seconds before the first scan and between scans, for as long as the object runs.
 */
using ComponentAI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIScriptingTrigger : MonoBehaviour
{
    public float CheckRate = 1f;
    public float Radius = 20;
    public int TriggerLimit = -1;
    public int Faction = -1;

    private void Awake()
    {
        StartCoroutine(CheckTrigger());
    }

    /// <summary>
    /// Hook for subclasses; the base version gives no order.
    /// </summary>
    protected virtual void CommandAICharacter(CAICharacter character)
    {
    }

    private IEnumerator CheckTrigger()
    {
        yield return new WaitForSeconds(CheckRate);

        while (true)
        {
            // The whole node list is rescanned each time, so a character that stays in range can
            // be commanded again on later scans.
            var Nodes = AIManager.getInstance().FindNodesInRange(transform.position, Radius);
            foreach (AINode node in Nodes)
            {
                ProcessNode(node);
            }

            yield return new WaitForSeconds(CheckRate);
        }
    }

    private void ProcessNode(AINode node)
    {
        // Nodes with no character, or with a character that is not a CAICharacter, are skipped.
        if(node.character && node.character is CAICharacter)
        {
            if(TriggerLimit > 0)
            {
                // A Faction of -1 matches every faction.
                if(Faction == -1 || node.character.GetFaction() == Faction)
                {
                    CommandAICharacter((CAICharacter)node.character);
                    // Only a commanded character uses up the limit.
                    TriggerLimit--;
                }
            }
        }
    }

    /// <summary>
    /// Draws the trigger radius in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, Radius);
    }
}
