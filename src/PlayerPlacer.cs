/*
 * An edit-mode component with no members; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class PlayerPlacer : MonoBehaviour
{
}
