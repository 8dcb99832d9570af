/*
 * Senses AI nodes around an eye point and remembers the ones it has seen. The Scan coroutine
 * collects nodes within radius into nodesInArea and CharactersInArea and calls CheckNode.
 * CheckNode adds a NodeMemory and fires OnDiscoverNode on first sight, or updates an existing
 * memory. SortNodes runs alongside, filling ClosestNodesByType from the latest scan and choosing
 * the nearest ally and enemy from memory. SearchForNeed and GetBest score candidates for callers.
 * Both coroutines wait before their first pass, by which time Start has created the lists they
 * use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AIPerception : MonoBehaviour
{

    Collider[] overlaps;
    public Transform EyeLine;

    public float scanRate = 0.5f;
    public float radius = 20;

    public float fieldOfView = 80;

    [SerializeField] List<AINode> nodesInArea;
    [SerializeField] List<AINode> CharactersInArea;

    [SerializeField]
    AINode[] ClosestNodesByType = new AINode[8];

    [SerializeField]
    public NodeMemory ClosestAlly;

    [SerializeField]
    public NodeMemory ClosestEnemy;

    /// <summary>
    /// Newest first, since AddMemory inserts at index 0.
    /// </summary>
    List<NodeMemory> NodeMemories;

    int faction {
        get {
            return selfCharacter.GetFaction();
        }
    }

    [SerializeField, HideInInspector] NodeMemDelegate OnDiscoverNode;
    [SerializeField, HideInInspector] Character selfCharacter;

    void Start()
    {
        nodesInArea = new List<AINode>();
        CharactersInArea = new List<AINode>();
        NodeMemories = new List<NodeMemory>();

        if (!selfCharacter) { selfCharacter = GetComponent<Character>(); }
    }

    void OnEnable()
    {
        StartCoroutine(Scan());
        StartCoroutine(SortNodes());
    }

    void OnValidate() {
        if (!EyeLine) {
            // In the editor, looks for a child named "EyeLine" when none is assigned.
            EyeLine = HitboxCopier.SearchForGO(transform, "EyeLine");
        }
    }

    public void Setup(NodeMemDelegate _OnDiscoverNode) {
        OnDiscoverNode = _OnDiscoverNode;
    }

    public AINode GetClosestNode(NEEDS need) {

        return ClosestNodesByType[(int)need];
    }


    IEnumerator Scan() {

        // A random delay of 0..scanRate seconds spreads the first scans of agents enabled on the
        // same frame.
        yield return new WaitForSeconds(scanRate * UnityEngine.Random.value);

        while (true)
        {
            overlaps = Physics.OverlapSphere(EyeLine.position, radius, AIUtil.AINodesLayerMask);
            nodesInArea.Clear();
            CharactersInArea.Clear();

            for (int i = 0; i < overlaps.Length; i++)
            {
                AINode node = overlaps[i].GetComponent<AINode>();

                if (node)
                {
                    if (node.character != null) {
                        // Skips this agent's own character node.
                        if (node.character.GetTransform() == transform) {
                            continue;
                        }

                        // Character nodes go into both lists, so they are also candidates for the
                        // per-need search.
                        CharactersInArea.Add(node);
                    }

                    nodesInArea.Add(node);
                    CheckNode(node);
                }
            }

            yield return new WaitForSeconds(scanRate);
        }
    }

    AINode FindClosestNodeOfType(NEEDS need)
    {
        AINode closestNode = null;
        // Starting at radius ignores nodes farther than the scan range, measured from EyeLine.
        float closestDistance = radius;
        float distance;

        foreach (AINode node in nodesInArea)
        {
            if (node && node.needType == need)
            {
                distance = Vector3.Distance(node.transform.position, EyeLine.position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestNode = node;
                }
            }
        }

        return closestNode;
    }

    public NodeMemory FindClosestCharacter(int faction, bool notInFaction = false) {

        NodeMemory closestCharacter = null;
        float closestDistance = radius;
        if (NodeMemories == null) {
            return null;
        }

        //when notInFaction is true its enemies (different faction), otherwise allies (same faction)

        float distance;
        foreach (NodeMemory mem in NodeMemories) {
            if (mem.node == null || mem.node.character == null) {
                continue;
            }

            // When notInFaction and the same-faction test are equal, the character is skipped:
            // with notInFaction true, same-faction allies are skipped; with false, other factions
            // are skipped.
            if (notInFaction == (mem.node.character.GetFaction() == faction)) {
                continue;
            }

 
            distance = Vector3.Distance(mem.node.character.GetTransform().position, EyeLine.position);
            if (distance < closestDistance) {
                closestDistance = distance;
                closestCharacter = mem;
            }

        }

        return closestCharacter;
    }

    IEnumerator SortNodes()
    {
        while (true)
        {
            yield return new WaitForSeconds(scanRate * 0.6f);

            // One need type is searched per frame, spreading the work over eight frames.
            for (int i = 0; i < ClosestNodesByType.Length; i++)
            {
                AINode node = FindClosestNodeOfType((NEEDS)i);
                if (node) { ClosestNodesByType[i] = node; } 

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(scanRate * 0.6f);

            ClosestAlly = FindClosestCharacter(faction, false);

            yield return new WaitForEndOfFrame();

            ClosestEnemy = FindClosestCharacter(faction, true);

        }
        
        
    }

    public virtual bool CheckFieldOfView(Vector3 _target) {

        // The angle is measured from forward, so fieldOfView is a half-angle: 80 gives a
        // 160-degree cone.
        return Vector3.Angle(EyeLine.forward, _target - EyeLine.position) < fieldOfView;
    }

    public virtual bool CheckSightline(Transform _target) {

		if (_target == null) {
			return false;
		}

        bool bValid = false;

        if (CheckFieldOfView(_target.position)) {
            Debug.DrawRay(EyeLine.position, EyeLine.forward, Color.red, 2);

            RaycastHit hit;
            // The ray stops at the first SightMask collider within radius; the target counts as
            // seen only if that collider's transform is the target itself.
            if (Physics.Raycast(new Ray(EyeLine.position, _target.position - EyeLine.position), out hit, radius, GameManager.getInstance().SightMask))
            {
                if (hit.collider.transform == _target) {
                    bValid = true;
                    Debug.DrawLine(EyeLine.position, hit.point);
                }
                else {
                    Debug.DrawLine(EyeLine.position, _target.position, Color.red);
                }
            }
        }

        return bValid;
    }

    NodeMemory AddMemory(AINode node) {

        NodeMemory _mem = new NodeMemory(node);
        // Memory strength starts from the node's SatisfyValue at the moment of discovery.
        _mem.strength = node.SatisfyValue;

        NodeMemories.Insert(0, _mem);
        return _mem;
    }

    public void CheckNode(AINode node) {

        if(CheckSightline(node.transform)) {
            NodeMemory _mem = GetNodeInMemory(node);

            if (_mem == null) {
                _mem = AddMemory(node);
                // The discovery callback fires only on first sight; later sightings only refresh
                // the memory.
                OnDiscoverNode?.Invoke(_mem);
            } else {
                _mem.UpdatePosition();
            }
        }
    }

    public NodeMemory GetNodeInMemory(AINode node) {

        foreach (NodeMemory mem in NodeMemories) {
            
            if (node == mem.node) {
                return mem;
            }
        }
        return null;
    }
 
    public NodeMemory SearchForNeed(NEEDS need, float _distanceWeight = 1) {

        NodeMemory _best = null;
        // Starting at 0 means only positive scores can win; null is returned when none does.
        float _bestvalue = 0;
        if (NodeMemories == null) {
            return null;
        }

        float _value;
        foreach (NodeMemory mem in NodeMemories) {
            if (mem.node == null) {
                continue;
            }

            if (mem.node.needType == need) {
                _value = mem.GetValue(selfCharacter, _distanceWeight);

                if (_value > _bestvalue) {
                    _bestvalue = _value;
                    _best = mem;
                }
            }
        }

        return _best;
    }

    /// <summary>
    /// Distance lowers the score. With weight 1, a node 2 away with SatisfyValue 10 scores 8 and
    /// beats one 10 away with SatisfyValue 15, which scores 5.
    /// </summary>
    public AINode GetBest(List<AINode> nodes, float distanceWeight = 1){

        AINode _best = null;
        float _bestvalue = 0;

        float _value = 0;
        foreach (AINode node in nodes) {
            // Distance here is taken from this transform, not from EyeLine as in the other
            // searches.
            _value = node.SatisfyValue - Vector3.Distance(transform.position, node.transform.position) * distanceWeight;
            if (_value > _bestvalue) {
                _bestvalue = _value;
                _best = node;
            }
        }

        return _best;

    }

}
