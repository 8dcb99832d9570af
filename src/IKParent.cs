/*
 * At Start, if no child is linked, adds an IKSegment to each transform in IKChain. Each new
 * segment is linked as the child of the previous one, with this component as parent and this
 * transform as target. Update is overridden empty, so this root does no per-frame work.
 */
using UnityEngine;

public class IKParent : IKSegment
{
    [SerializeField]
    Transform[] IKChain;
    protected override void Start()
    {
        if (child == null)
            GenerateIKChain();


    }
    protected override void Update()
    {

    }
    public void GenerateIKChain()
    {
        IKSegment current = this;
        for (int i = 0; i < IKChain.Length; i++)
        {

            IKSegment currentSegment = IKChain[i].gameObject.AddComponent<IKSegment>();
            currentSegment.parent = this;
            currentSegment.target = transform;
            current.child = currentSegment;
            current = currentSegment;
        }
        // The last segment becomes its own child, so no segment in the chain has a null child.
        current.child = current;
    }
}
