/*
 * Base character type that the AI system tracks through an AINode. Start creates that node if none
 * is serialized and registers the character with AIManager. Most virtual members return
 * placeholder values or log an error, and subclasses supply the real behaviour. Grab state is kept
 * in two flags that subclasses can extend. The base class also has two line-of-reach checks, one
 * against the NavMesh and one against physics colliders.
 */
using ComponentAI;
using UnityEngine;
using UnityEngine.AI;

public class Character : SaveableObject, IDamageable<int>
{
    /// <summary>
    /// ~0 sets every bit, so by default colliders on all layers block a melee line.
    /// </summary>
    public static int MeleeLayerMask = ~0;

    [SerializeField, HideInInspector]
    protected AINode rAINode;

    protected bool bGrabbed;
    protected bool bGrab;

    public bool bAllowCulling;

    public virtual void Start()
    {
        // A node already assigned, for example from serialization, is kept; only a missing one is
        // spawned at the center-of-mass transform.
        if (rAINode == null)
        {
            rAINode = AINode.SpawnNew(1f, GetCenterOfMass(), this);
            rAINode.transform.localPosition = Vector3.zero;
            if (!rAINode.gameObject.activeInHierarchy)
            {
                Debug.LogError("rAINode is not active (Center of Mass needs to be Active)");
            }
        }
        // Registration happens on every Start, whether the node was spawned here or already
        // assigned.
        AIManager.getInstance().RegisterNewCharacter(this);
    }

    public virtual bool IsFullHealth()
    {
        return false;
    }

    public virtual float GetHealth()
    {
        Debug.LogError("NotImplemented");
        return 100;
    }

    public AINode GetNode()
    {
        return rAINode;
    }

    public virtual Transform GetTransform()
    {
        return transform;
    }

    public virtual Transform GetCenterOfMass()
    {
        return transform;
    }

    public virtual Transform GetHead()
    {
        return transform;
    }

    public virtual bool CheckSightline(Transform _target)
    {
        Debug.LogError("not implemented");
        return false;
    }
    public virtual int GetFaction()
    {
        return 0;
    }

    public virtual void HearSound(Vector3 _source, float _range, SOUNDTYPE _type)
    {
    }

    public virtual bool IsAlive()
    {
        return true;
    }

    public virtual bool AllowGrabInterrupt()
    {
        return false;
    }

    public virtual void SetControlDisabled(bool _val)
    {
        Debug.LogError("not implemented");
    }

    public virtual void DiscoverNode(AINode _node)
    {
        Debug.LogError("not implemented");
    }

    /// <summary>
    /// The base only records the flag and reports failure by returning false.
    /// </summary>
    public virtual bool SetGrabmode(bool _active, Character _Target = null)
    {
        bGrab = _active;

        return false;
    }

    public virtual Transform SetGrabbedmode(bool _active, GRABTYPE GrabType = GRABTYPE.KNOCKOVER)
    {
        bGrabbed = _active;

        return transform;
    }

    /// <summary>
    /// True while this character is either grabbing or being grabbed.
    /// </summary>
    public virtual bool GetGrabSyncState()
    {
        return bGrab || bGrabbed;
    }

    public virtual void GetUseObject()
    {
        Debug.LogError("not implemented");
    }

    public virtual Transform GetUseHand()
    {
        return transform;
    }

    public virtual PickUpable GetEquippedObject()
    {
        return null;
    }

    public virtual void TakeDamage(int _damage, int _force = 0)
    {
    }

    public virtual void TakeDamage(ProjectileHit _hit)
    {

    }

    public virtual void Die()
    {
        // From here on the node reports HUNGER, so NodeMemory.GetNeed returns HUNGER for this
        // character.
        rAINode.needType = NEEDS.HUNGER;
    }

    [HideInInspector]
    public enum GRABTYPE
    {
        KNOCKOVER,
        STANDING,
        PICKUP
    }

    public virtual Character GetParentCharacter()
    {
        return null;
    }

    public virtual Rigidbody GetRigidbody()
    {
        return null;
    }

    public virtual void Move(Vector3 Velocity)
    {
        transform.position += Velocity;
    }

    public virtual bool CheckMeleeReachable(Vector3 start, AINode end)
    {
        // NavMesh.Raycast returns true when the line runs into a navmesh boundary, so a hit means
        // the target node can't be reached in a straight line.
        if(NavMesh.Raycast(transform.position, end.transform.position, out NavMeshHit hit, NavMesh.AllAreas))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public virtual bool CheckMeleeReachable(Vector3 start, Vector3 end)
    {
        // Any collider on MeleeLayerMask between start and end blocks reach; the ray is cast only
        // as far as end.
        if(Physics.Raycast(start, end-start, (end-start).magnitude, MeleeLayerMask))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Only living characters are saved; the base IsAlive always returns true.
    /// </summary>
    public override bool AllowSave()
    {
        return IsAlive();
    }
}
