/*
 * An item a character uses to pick it up, playing its pickup sound; a FirstPersonCharacter user is
 * handed the item through its PickUp method. While picked up, the item is left out of saves.
 */
using UnityEngine;

public class PickUpable : SaveableObject, IUsable
{
    [SerializeField]
    [HideInInspector]
    private Rigidbody rBody;

    [SerializeField]
    protected bool toInventory;

    [SerializeField]
    protected AudioClip pickupSound;

    [SerializeField]
    [HideInInspector]
    protected AudioSource m_AudioSource;

    [SerializeField]
    public bool isPickedUp = false;

    public bool Holsterable = true;
    public bool bIsUsable = true;
    public virtual void Use(Character user)
    {
        m_AudioSource.clip = pickupSound;
        m_AudioSource.Play();
        if (user is FirstPersonCharacter)
        {
            ((FirstPersonCharacter)user).PickUp(this, false, 0.5f);
        }
    }

    /// <summary>
    /// Caches the rigidbody and audio source in the editor, and both Use methods need that
    /// AudioSource on the same object.
    /// </summary>
    public override void OnValidate()
    {
        base.OnValidate();
        rBody = GetComponent<Rigidbody>();
        m_AudioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A ToolPickup user gets only the sound.
    /// </summary>
    public void Use(ToolPickup user)
    {
        m_AudioSource.clip = pickupSound;
        m_AudioSource.Play();
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public virtual bool IsUsable()
    {
        return bIsUsable;
    }

    public override bool AllowSave()
    {
        if (isPickedUp == true)
        {
            return false;
        }
        return true;
    }
}
