/*
 * Fires OnLookAt when the player, standing inside this trigger, points the camera within Threshold
 * degrees of LookAtTarget.
 */
using UnityEngine;
using UnityEngine.Events;

public class LookAtTrigger : MonoBehaviour
{
    public Transform LookAtTarget;
    public float Threshold = 20;

    public bool once = true;
    private bool PlayerInSideTrigger = false;
    public UnityEvent OnLookAt;
    private bool bAlreadyTriggered = false;

    private void FixedUpdate()
    {
        // When once is false, the event fires on every physics step that the condition holds.
        if (PlayerInSideTrigger 
            && GameManager.GetPlayer()!=null
            && !bAlreadyTriggered
            && Vector3.Angle(GameManager.GetPlayer().ref_camera.transform.forward, LookAtTarget.position - GameManager.GetPlayer().ref_camera.transform.position) < Threshold)
        {
         
            OnLookAt.Invoke();
            if (once)
            {
                // Disabling the component stops FixedUpdate, so the event cannot fire again.
                enabled = false;
                bAlreadyTriggered = true;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            PlayerInSideTrigger = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            PlayerInSideTrigger = false;
        }
    }
}
