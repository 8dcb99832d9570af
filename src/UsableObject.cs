/*
 * The base usable object. The character and tool paths both end in Use(), which fires onUse only
 * while bActivated is set and plays the attached audio source if there is one. Subclasses override
 * these to change behavior.
 */
using UnityEngine;
using UnityEngine.Events;

public class UsableObject : MonoBehaviour, IUsable
{
    #region Fields

    [SerializeField][HideInInspector]
    protected AudioSource m_AudioSource;

    #endregion

    public bool bActivated = true;
    public UnityEvent onUse;


    /// <summary>
    /// The reference is fetched again when editor values change, so it follows the object's current
    /// AudioSource.
    /// </summary>
    virtual protected void OnValidate()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    virtual public void Use(Character user)
    {
        Use();
    }

    virtual public void Use(ToolPickup user)
    {
        Use();
    }

    virtual public void Use()
    {
        if (bActivated)
            onUse.Invoke();

        if (m_AudioSource)
            m_AudioSource.Play();
    }


    #region IUsable 

    public Transform GetTransform()
    {
        return transform;
    }

    virtual public bool IsUsable()
    {
        return true;
    }

    virtual public void SetActivated(bool val)
    {
        bActivated = val;
    }

    #endregion IUsable
}
