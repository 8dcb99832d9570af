/*
 * Marks a place or character that satisfies a need; AIPerception finds it through its trigger
 * collider on the AI node layer. SpawnNew builds one at runtime. Consume lowers SatisfyValue by
 * ConsumeRate times the multiplier, destroys a node with no character when it is single-use or
 * used up, and returns what the caller should target next.
 */
using UnityEngine;

public class AINode : MonoBehaviour {

    [SerializeField]
    public NEEDS needType = NEEDS.EXPLORE;
    public float SatisfyValue = 20;
    public float ConsumeRate = 20;
    public float ConsumeTime;
    public float Range = 0.5f;
    public float ThreatValue = 0;
    public int CustomAnimationIdx = -1;
    public Character character = null;
    [SerializeField]
    bool bDestroyOnUsed = false;

    public static AINode SpawnNew(Vector3 pos, NEEDS _need, float _range = 1) {

        // Passing a null character keeps needType as _need rather than CHARACTER.
        AINode _output = SpawnNew(_range, null, null, _need);
        _output.transform.position = pos;
        return _output;
    }
    
    public static AINode SpawnNew(float _range, Transform _parent = null, Character _character = null, NEEDS _need = NEEDS.EXPLORE) {

        var _node = new GameObject("AINode");
        var _component = _node.AddComponent<AINode>();
        // The layer must match AIUtil's mask, or Physics.OverlapSphere in AIPerception will not
        // find the node.
        _component.gameObject.layer = AIUtil.AINodesLayerIdx;

        var _sphere = _component.gameObject.AddComponent<SphereCollider>();
        // The collider takes _range, while the Range field drawn by the gizmos keeps its own
        // value.
        _sphere.radius = _range;
        _sphere.isTrigger = true;

        _component.transform.parent = _parent;

        _component.character = _character;
        _component.needType = _need;

        // A character node is always typed CHARACTER, overriding _need.
        if (_character != null) {
            _component.needType = NEEDS.CHARACTER;
        }

        return _component;
    }

    /// <summary>
    /// Returns the node to keep targeting, or null. A node without an owning character is destroyed
    /// when single-use or used up.
    /// </summary>
    public virtual AINode Consume(ComponentAI.CAICharacter character, float multiplier = 1) {

        // Unity's equality makes a destroyed node compare equal to null, so a stale reference
        // returns null here.
        if (this == null) { 
            return null; 
        }

        print($"Consume {needType}");

        // With SatisfyValue 20, ConsumeRate 20 and multiplier 1, the value drops to 0 and a node
        // with no character is destroyed.
        SatisfyValue -= ConsumeRate * multiplier;

        if (!this.character) {

            if (bDestroyOnUsed || SatisfyValue <= 0) {

                if (gameObject) {
                    Destroy(gameObject);
                }
                return null;
            }
        }

        // A character's node is kept and gives no next target; other nodes stay the target.
        return this.character ? null : this;
    }

    void OnDrawGizmos() {

        Gizmos.color = Color.white;
    
        Gizmos.DrawWireSphere(transform.position, Range);

        Gizmos.color = new Color(1, 1, 1, 0.1f);
        Gizmos.DrawSphere(transform.position, Range);


    }
}
