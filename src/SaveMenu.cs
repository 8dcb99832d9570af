using UnityEngine;

/// <summary>
/// The save menu; CanvasManager finds it among the menus.
/// </summary>
public class SaveMenu : MonoBehaviour
{
}
