/*
 * Aims one segment of a chain every frame. The point used is the target transform if one is set,
 * otherwise the point 10 units along the camera ray under the mouse, and Update turns the segment
 * away from it. Follow faces a point and, when there is a child, shifts the segment by that point
 * minus the child offset. FollowR repeats this down the chain, and each child follows its parent's
 * new position.
 */
using UnityEngine;

public class IKSegment : MonoBehaviour
{

    [SerializeField] Camera cam;
    [SerializeField] public IKSegment child;
    [SerializeField] public IKSegment parent;

    [SerializeField] public Transform target;

    /// <summary>
    /// Distance to the child, measured at Start; it stays 0 for a segment without a child.
    /// </summary>
    private float maxLegnth;

    Vector3 DirVector
    {
        get { return child.transform.position - transform.position; }
    }

    protected virtual void Start()
    {
        if (child)
        {
            maxLegnth = DirVector.magnitude;
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (target)
        {
            ReverseFollow(target.position);
            return;
        }

        // Without a target, cam must be assigned.
        ReverseFollow(cam.ScreenPointToRay(Input.mousePosition).GetPoint(10));
    }
    protected virtual void LateUpdate()
    {

    }

    protected virtual void Follow(Vector3 _target)
    {
        // Mirror of the target through this segment's position: at the origin with target (1,0,0),
        // pseudoPos is (-1,0,0).
        Vector3 pseudoPos = transform.position - (_target - transform.position);
        transform.LookAt(_target);

        Debug.DrawLine(transform.position, pseudoPos);

        if (child)
        {
            transform.position = _target - DirVector;
        }
        
    }
    protected virtual void ReverseFollow(Vector3 _target)
    {
        Vector3 pseudoPos = transform.position - (_target - transform.position);
        transform.LookAt(pseudoPos);
    }

    protected virtual void FollowR(Vector3 _target)
    {
        Follow(_target);

        if (child != null)
        {
            child.FollowR(transform.position);
        }
    }
}
