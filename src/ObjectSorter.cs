/*
 * An edit-mode component with a name filter, a target parent and flags, but no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectSorter : MonoBehaviour
{

    [SerializeField] private string NameContains;
    [SerializeField] private Transform ParentTo;
    private bool activated;

    [SerializeField] private bool toSelf = true;


}
