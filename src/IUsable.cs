using UnityEngine;

/// <summary>
/// Something the player can use by looking at it, or that a tool can be used on; found with
/// GetComponent&lt;IUsable&gt;() on the collider that was hit.
/// </summary>
public interface IUsable
{
    void Use(Character user);

    void Use(ToolPickup tool);

    Transform GetTransform();

    /// <summary>
    /// False while the object cannot be used right now.
    /// </summary>
    bool IsUsable();
}
