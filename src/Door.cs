/*
 * A door that swings its animated child about the door's up axis when a character uses it. Each
 * use stops any swing in progress, flips the open flag, starts one of the two rotation coroutines
 * and sets the off-mesh link's activated flag to the new value of open. Tools have no effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Door : MonoBehaviour, IUsable
{
    [SerializeField]
    private float fSpeed = 1;

    [SerializeField]
    private bool open = false;
    [SerializeField]
    private Transform animatedObj;
    [SerializeField]
    private OffMeshLink NavLink;


    #region IUsable
    public void Use(Character user)
    {

        StopAllCoroutines();

        if (!open)
        {
            open = true;
            StartCoroutine(Close());
            if (NavLink != null)
                NavLink.activated = true;
        }
        else
        {
            open = false;
            StartCoroutine(Open());
            if (NavLink != null)
                NavLink.activated = false;
        }
    }

    public void Use(ToolPickup user)
    {
        // Nothing
    }

    #endregion

    #region DoorMovement
    IEnumerator Open()
    {
        float fTimer = 0;
        print("open " + animatedObj.eulerAngles.y);

        // This turns at fSpeed degrees per second until the y angle reaches 180. The 15 second cap
        // ends a swing that never gets there.
        while (animatedObj.eulerAngles.y < 180 && fTimer <= 15)
        {
            animatedObj.Rotate(transform.up * fSpeed * Time.deltaTime);
            fTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    IEnumerator Close()
    {
        float fTimer = 0;
        // This swings the other way until y falls to 90, with the same 15 second cap.
        // eulerAngles.y is read in the range 0 to 360.
        while (animatedObj.eulerAngles.y > 90 && fTimer <= 15)
        {
            animatedObj.Rotate(-transform.up * fSpeed * Time.deltaTime);
            fTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }
    #endregion

    public Transform GetTransform()
    {
        return transform;
    }

    public bool IsUsable()
    {
        return true;
    }
}
