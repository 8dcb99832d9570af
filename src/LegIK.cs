using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;

[RequireComponent(typeof(TwoBoneIKConstraint))]
public class LegIK : MonoBehaviour
{
    public bool bLocked = false;
    public bool bAutoUnlock = true;
    public bool bAnimEventDriven = false;
    public float smoothing = 1f;

    [SerializeField]
    public Transform Target;
    [SerializeField]
    private Transform Root;
    [SerializeField]
    public Transform Tip;
    private float targetWeight = 0;
    private float LegLength = 3.0f;

    private Vector3 TargetPoint = Vector3.zero;
    private TwoBoneIKConstraint legIK;

    // Start is called before the first frame update
    void Start()
    {
        legIK = GetComponent<TwoBoneIKConstraint>();
        // Applies the inspector lock state so weight and target match from the first frame.
        SetLocked(bLocked);
        CalculateLegLength();
        if (bAutoUnlock || bAnimEventDriven)
        {
            //doesn't need to be perframe
            StartCoroutine(SlowUpdate());
        }

    }

    void Update()
    {


        // A global Space key toggles every leg's lock.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetLocked(!bLocked);
        }



        //locked to ground
        if (bLocked)
        {
            // While locked the target is forced back to the stored ground point each frame.
            Target.position = TargetPoint;
            Debug.DrawLine(legIK.data.target.position, legIK.data.root.position);
        }

        //Blend in/out
        legIK.weight += (targetWeight - legIK.weight) * smoothing * Time.deltaTime;

    }

    System.Collections.IEnumerator SlowUpdate()
    {
        while (true)
        {
            if (bAutoUnlock)
                AutoUnlock();
            if (bAnimEventDriven && !bLocked)
            {
                //lock on leg place event, only lock when collision
                if (CheckForCollision() != Vector3.zero) SetLocked(true);
            }

            //since we are atteempting to do a raycast, only slowupdate
            yield return new WaitForSeconds(0.1f);
        }


    }

    private void CalculateLegLength()
    {
        Transform current = Root;
        LegLength = 0;
        // Sums bone lengths from Root down first children until Tip is reached; assumes the chain
        // reaches Tip.
        do
        {
            LegLength += Vector3.Distance(current.position, current.GetChild(0).position);
            current = current.GetChild(0);
        }
        while (current != Tip);
    }
    private Vector3 CheckForCollision()
    {

        UnityEngine.AI.NavMeshHit hit;


        if (UnityEngine.AI.NavMesh.SamplePosition(Tip.position, out hit, 4, UnityEngine.AI.NavMesh.AllAreas))
        {
            // Reports ground only when the sampled point is more than 0.1 ahead in world z of the
            // tip.
            if ((hit.position - Tip.position).z > 0.1f) return hit.position;
        }
        return Vector3.zero;

    }

    //foot moves up, raycasts down to raise/lower foot plant
    //IKRIG will hold it in place
    private bool UpdateIKTarget()
    {
        float raycastDistance = 2f;
        // Starts 2 units above the tip so ground just above the foot is still found.
        Ray legTipDown = new Ray(Tip.position + Vector3.up * raycastDistance, -Vector3.up);
        Debug.DrawRay(legTipDown.origin, legTipDown.direction);
        RaycastHit hit;
        if (Physics.Raycast(legTipDown, out hit))
        {
            SetTargetPoint(hit.point);
            return true;
        }
        return false;
    }
    private void SetTargetPoint(Vector3 point)
    {
        //avoid changing up down for locked targets
        Vector3 pos = Target.position;
        pos.y = point.y;
        Target.position = pos;
        TargetPoint = point;
    }
    //Manual Control
    private void AutoUnlock()
    {
        // A leg stretched to its full length releases its lock.
        if (Vector3.Distance(Root.position, Tip.position) >= LegLength)
        {
            SetLocked(false);
        }

    }
    public void OnAnimLockEvent(bool val)
    {
        // Animation events are ignored unless this leg is event-driven.
        if (bAnimEventDriven)
        {
            SetLocked(val);
        }
    }
    public void SetLocked(bool val)
    {
        bLocked = val;
        if (bLocked)
        {
            UpdateIKTarget();
            targetWeight = 1.0f;
        }
        else
        {
            targetWeight = 0f;
        }
    }


}
