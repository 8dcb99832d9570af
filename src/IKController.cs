/*
 * LockLeg locks the LegIK at the given index and spawns a footstep sound at that leg's position.
 * UnlockLeg has no effect, and OnAnimatorIK draws a debug ray at the first leg's tip.
 */
using UnityEngine;

public class IKController : MonoBehaviour
{
    [SerializeField]
    private LegIK[] legIKs;
    [SerializeField]
    SmartAudio Footsteps;

    /// <summary>
    /// idx must be a valid index into legIKs.
    /// </summary>
    public void LockLeg(int idx)
    {
        legIKs[idx].SetLocked(true);

        Footsteps.Spawn(legIKs[idx].transform.position);
    }
    public void UnlockLeg(int idx)
    {

    }
    void OnAnimatorIK(int layerIndex)
    {
        Debug.DrawRay(legIKs[0].Tip.position, Vector3.up, Color.red);
    }




}
