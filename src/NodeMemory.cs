/*
 * Holds what an AI remembers about a node: the node itself, or just a position when no node is
 * known. It keeps the node's last seen position and its need type. It also scores the node for a
 * given character.
 */
using UnityEngine;

public class NodeMemory
{
    public AINode node;
    public bool visible;
    public float strength;

    public Vector3 LastKnownPosition;

    public NodeMemory(AINode _newNode)
    {
        node = _newNode;
        UpdatePosition();
    }

    /// <summary>
    /// A memory made from a position alone has no node, so GetValue can't be used on it.
    /// </summary>
    public NodeMemory(Vector3 _Position)
    {
        node = null;
        LastKnownPosition = _Position;
    }

    public void UpdatePosition()
    {
        // Once the node is gone, the last recorded position is kept.
        if (node)
        {
            LastKnownPosition = node.transform.position;
        }
    }

    public NEEDS GetNeed()
    {
        if (node)
        {
            return node.needType;
        }

        // Position-only memories, and memories whose node was destroyed, count as EXPLORE.
        return NEEDS.EXPLORE;
    }

    public float GetValue(Character character, float _distanceWeight = 1f)
    {
        // Example: SatisfyValue 10, node threat 2 and the character's own node threat 1 give 7; at
        // a distance of 5 and weight 1 the result is 12, or 2 for an EXPLORE node, where the
        // weight's sign is flipped.
        float score = node.SatisfyValue - (node.ThreatValue + character.GetNode().ThreatValue);

        if (node.needType == NEEDS.EXPLORE)
        {
            _distanceWeight *= -1;
        }
        return score + Vector3.Distance(character.GetTransform().position, node.transform.position) * _distanceWeight;
    }

    public override string ToString()
    {
        if (node)
        {
            if (node.character != null)
                return node.character.GetTransform().name;
            else
                return node.gameObject.name;
        }
        else
        {
            return LastKnownPosition.ToString();
        }
    }
}
