/*
 * Turns its GameObject off once a set number of seconds has passed since Awake; a negative value
 * disables this component so the object stays active.
 */
using UnityEngine;

public class ActiveTime : MonoBehaviour
{
    [SerializeField]
    private float fActiveTime = -1;

    private float fAwakeTime;



    private void Awake()
    {
        if (fActiveTime < 0)
            this.enabled = false;
        fAwakeTime = Time.time;

    }

    // Update is called once per frame
    void Update()
    {
        if (fAwakeTime + fActiveTime < Time.time)
            gameObject.SetActive(false);
    }
}
