/*
 * Tool built on Gun that never uses ammo. When hasFire is set, each fire sphere-casts a ball of
 * radius 1 up to 3 units ahead of forwardPointer, calls Use on every IUsable component found on a
 * hit collider's object, then plays the usual fire effects.
 */
using UnityEngine;

public class ToolPickup : Gun
{
    public bool hasFire = true;

    //determines if tool requires Interface to function
    public TOOLTYPE ToolType;

    [SerializeField]
    Transform forwardPointer;

    public override void Fire()
    {
        if (!hasFire) { return; }
        RaycastHit[] castHits = Physics.SphereCastAll(new Ray(forwardPointer.position, forwardPointer.forward), 1.0f, 3.0f);

        foreach (RaycastHit hit in castHits)
        {
            IUsable usable = hit.collider.transform.GetComponent<IUsable>();
            if (usable != null)
            {
                usable.Use(this);
            }
        }

        FireEffects();
    }

    protected override bool UseAmmo(int amount = 1)
    {
        return true;
    }
}
