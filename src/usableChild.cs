/*
 * Forwards every use and usability query to the IUsable that Start finds on the assigned parent
 * transform, but reports its own transform.
 */
using UnityEngine;

public class usableChild : MonoBehaviour, IUsable
{
    [SerializeField]
    private Transform parent;
    private IUsable parentInterface;

    public void Start()
    {
        parentInterface = parent.GetComponent<IUsable>();
    }

    public void Use(Character user)
    {
        parentInterface.Use(user);
    }

    public void Use(ToolPickup tool)
    {
        parentInterface.Use(tool);
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public bool IsUsable()
    {
        return parentInterface.IsUsable();
    }
}
