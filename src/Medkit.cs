/*
 * A one-shot pickup that heals a character by Heal, skips characters already at full health, then
 * plays its sound and destroys itself.
 */
using UnityEngine;

public class Medkit : SaveableObject, IUsable
{
    public int Heal;
    public AudioClip pickupSound;

    bool bUsed = false;

    public void Use(Character user)
    {
        if (bUsed)
            return;

        if (user.IsFullHealth())
            return;


        print("useMedkit " + user);

        // Negative damage heals.
        user.TakeDamage(-Heal, 0);

        bUsed = true;
        Spawner.SpawnAudio(pickupSound);
        Destroy(this.gameObject);
        Destroy(this);
    }

    public void Use(ToolPickup tool)
    {
        // nothing
    }

    public Transform GetTransform()
    {
        // This returns null once the medkit is used, before the delayed Destroy takes effect.
        if (bUsed)
            return null;

        return transform;
    }

    public bool IsUsable()
    {
        return true;
    }
}
