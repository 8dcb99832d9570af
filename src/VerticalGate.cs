/*
 * A gate lifted by physics. Opening starts a coroutine that, after fOpenDelay, disables the nav
 * obstacle and pushes the rigidbody up every fixed step while bOpen holds. Closing stops the
 * coroutine and re-enables the obstacle. A save stores bOpen as text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class VerticalGate : SaveableObject
{
    public bool bOpen;
    public float fSpeed = 5;
    public float fOpenDelay = .6f;

    Coroutine HoldOpenCoroutine;
    public float GrindVolume = 1;
    public AudioSource GrindLoop;
    public UnityEngine.AI.NavMeshObstacle NavObstacle;
    public Rigidbody rbody;


    public override void Awake()
    {
        base.Awake();

        // This runs before rbody is fetched below, but the coroutine first uses rbody after its
        // delay.
        if (bOpen)
            SetOpenGate(bOpen);

        rbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (GrindLoop)
            GrindLoop.volume = rbody.velocity.y * GrindVolume;
    }

    public void ToggleOpen()
    {
        SetOpenGate(!bOpen);
    }

    public void SetOpenGate(bool val)
    {
        bOpen = val;

        if (bOpen)
        {
            HoldOpenCoroutine = StartCoroutine(HoldGateOpen());
            return;
        }

        if (HoldOpenCoroutine != null)
        {
            StopCoroutine(HoldOpenCoroutine);
            NavObstacle.enabled = true;
        }
    }


    IEnumerator HoldGateOpen()
    {
        yield return new WaitForSeconds(fOpenDelay);

        while (bOpen)
        {
            NavObstacle.enabled = false;
            rbody.AddForce(Vector3.up * fSpeed, ForceMode.VelocityChange);
            yield return new WaitForFixedUpdate();
        }
    }



    public override string Serialize()
    {
        SaveObjData obj = this.SerializeTransformAndRigidbody(PrefabIdx);
        obj.CustomData = bOpen.ToString();
        return JsonUtility.ToJson(obj,false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);

        bool newVal = false;
        // A missing or unparsable value leaves newVal false, so the gate loads closed.
        bool.TryParse(saveData.CustomData, out newVal);

        SetOpenGate(newVal);
    }
}
