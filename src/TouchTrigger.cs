/*
 * Raises onTouch when a rigidbody whose tag passes the exclude and include lists strikes it hard
 * enough, and on any damage taken. A touch within fDoubleTouchThreshold seconds of the last
 * accepted one is dropped.
 */
using UnityEngine;
using UnityEngine.Events;

public class TouchTrigger : MonoBehaviour, IDamageable<int>
{
    //Events
    public UnityEvent onTouch;

    // General 
    public string[] IncludeTags;
    public string[] ExcludeTags;     // exclude has priority and overrules includes
    public float fThreshold;
    public float fDoubleTouchThreshold = .5f;
    private float tlastTouch;


    private void OnTouch()
    {
        // With the default 0.5, a touch at 3.2 s after one at 3.0 s is ignored, because only
        // accepted touches move tlastTouch.
        if (Time.time < tlastTouch + fDoubleTouchThreshold)
            return;

        onTouch.Invoke();
        tlastTouch = Time.time;
    }

    // the logic to determine if the collision should invoke the Touched event.
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude < fThreshold)
            return;

        foreach (string TAG in ExcludeTags)
        {
            // Static colliders have no rigidbody, so they never match an exclude tag.
            if (collision.rigidbody && collision.rigidbody.tag == TAG)
                return;
        }

        bool bIsIncluded = false;

        // With no include tags, even collisions without a rigidbody are accepted.
        if(IncludeTags.Length == 0)
        {
            // if there are no include tags, allow everything
            bIsIncluded = true;
        }

        foreach (string TAG in IncludeTags)
        {
            if (collision.rigidbody && collision.rigidbody.tag == TAG)
                bIsIncluded = true;
        }

        if (bIsIncluded)
            OnTouch();
    }

    #region IDamageable

    public void TakeDamage(int damage, int force)
    {
        OnTouch();
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        OnTouch();
    }

    public Character GetParentCharacter()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    #endregion
}
