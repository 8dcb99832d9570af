/*
 * Adds behaviour to an OffMeshLink. When OnUseMeshLink is called, it invokes the OnUse event after
 * fInvokeDelay. A once-only link is switched off on use and can be switched back on after
 * ResetTime. OnValidate caches the OffMeshLink in the editor, and the gizmo draws the link's two
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

[RequireComponent(typeof(OffMeshLink))]
public class CustomNavMeshLink : MonoBehaviour
{
    public OffMeshLinkMoveMethod linkType;
    public float AnimationDuration = 1f;
    public float ResetTime = -1f;
    public bool once;
    public bool Cancel = false;

    public int CustomAnimation = -1;

    [SerializeField] private UnityEvent OnUse;
    public float fInvokeDelay = 0f;

    [SerializeField, HideInInspector] public OffMeshLink meshLink;
    public Transform[] r_LerpTargets;
    public float[] fLerpTargetSpeeds;

    private void OnValidate()
    {
        // Runs in the editor; the reference is serialized, so it is already set at runtime without
        // a lookup.
        meshLink = GetComponent<OffMeshLink>();
    }

    public void OnUseMeshLink()
    {
        // The event coroutine starts before the link is switched off, but OnUse fires only after
        // the delay.
        StartCoroutine(DelayedUse(fInvokeDelay));
        
        if (once)
        {
            meshLink.activated = false;
            // With ResetTime at zero or below (the default is -1), a once-only link stays off
            // after its first use.
            if(ResetTime > 0)
            {
                StartCoroutine(ResetTimer(ResetTime));
            }
        }
    }

    public IEnumerator DelayedUse(float time)
    {
        yield return new WaitForSeconds(time);
        OnUse?.Invoke();
    }

    public IEnumerator ResetTimer(float time)
    {
        yield return new WaitForSeconds(time);
        meshLink.activated = true;
    }

    public void OnDrawGizmos()
    {
        // Drawn only when the link and both of its end transforms are assigned.
        if (meshLink && meshLink.startTransform && meshLink.endTransform)
        {
            Gizmos.DrawCube(meshLink.startTransform.position, Vector3.one * 0.1f);
            Gizmos.DrawCube(meshLink.endTransform.position, Vector3.one * 0.1f);
            Gizmos.DrawLine(meshLink.startTransform.position, meshLink.endTransform.position);
        }
    }
}
