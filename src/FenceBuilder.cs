/*
 * An edit-mode component with no members; it adds no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FenceBuilder : MonoBehaviour
{

}
