/*
 * Holds a target as a fixed position, a transform or a node. GetTargetPos follows a live transform
 * when there is one.
 */
using UnityEngine;

public class AITarget {

	private Vector3 postion;
	public Transform targetObject;
	public AINode node;
	/// <summary>
	/// None of the constructors set targetCharacter.
	/// </summary>
	public Character targetCharacter;

    private AITarget(Vector3 _pos) {
        postion = _pos;
        targetObject = null;
        node = null;
    }

    private AITarget(Transform _transform) {
        postion = _transform.position;
        targetObject = _transform;
        node = null;
    }

    private AITarget(AINode _node) {
        postion = _node.transform.position;
        targetObject = _node.transform;
        node = _node;
    }

    public Vector3 GetTargetPos() {
        
        // A destroyed transform tests false, so the position stored at creation is used instead.
        if(targetObject) {
            return targetObject.position;
        }

        return postion;
    }
}
