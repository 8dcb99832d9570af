/*
 * A breaker box that, when used by a character, a tool or directly, latches Activated on once,
 * fires onUse and asks its ParentGroup to recheck the group's lights and ready events. Later uses
 * do nothing more.
 */
using UnityEngine;

public class BreakerBox : UsableObject
{
    // public
    public bool Activated = false;
    public bool isProgressIndicator = false;
    public BreakerBoxGroup ParentGroup;
    public Renderer ReadyLight;
    public Renderer[] ProgressLights;
    public Material RedLightMaterial;
    public Material GreenLightMaterial;


    override protected void OnValidate()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    public override void Use(Character user)
    {
        // This sits before the Activated check, so the character overload plays the sound on every
        // use, even after the box has latched.
        if (m_AudioSource)
            m_AudioSource.Play();

        if (Activated)
            return;

        onUse.Invoke();

        Activated = true;

        if (ParentGroup)
            ParentGroup.CheckReady();
    }

    public override void Use(ToolPickup user)
    {
        if (Activated)
            return;

        onUse.Invoke();
        Activated = true;

        if (ParentGroup)
            ParentGroup.CheckReady();
    }

    public override void Use()
    {
        if (Activated)
            return;

        onUse.Invoke();

        Activated = true;

        if (ParentGroup)
            ParentGroup.CheckReady();
    }

    public override bool IsUsable()
    {
        // When a box reports unusable, the group's light loop stops at its column and lights no
        // columns past it.
        return !isProgressIndicator;
    }
}
