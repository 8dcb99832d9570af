/*
 * A static single instance that drives a map camera. ActivateCamera sets the target and
 * orthographic size, enables the camera and starts a loop. Every fUpdateRate seconds, the loop
 * places the camera Distance above the target's parent, points it straight down with the target's
 * forward as screen up, and moves the icon onto the target. DeactivateCamera stops the loop and
 * disables the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NavigatorMapManager : MonoBehaviour
{

    public Transform Target;
    public float Distance = 1000;
	public Camera ref_mapCamera;
	public Transform ref_TargetIcon;
	public static NavigatorMapManager instance;
	public float OrthographicSize = 1000;

	[SerializeField]public float fUpdateRate;

	void Start()
	{
	    // The instance is set in Start, so static calls made before then return without effect.
	    instance = this;
    }

	IEnumerator UpdateCameraPosition()
	{
		while(ref_mapCamera.enabled)
		{
			ref_mapCamera.transform.position = Target.transform.parent.position + Vector3.up * Distance;

            
            ref_mapCamera.transform.rotation = Quaternion.LookRotation(Vector3.down, Target.forward);
            
            
			ref_TargetIcon.transform.position = Target.transform.position;
			yield return new WaitForSeconds(fUpdateRate);
		}
	}

    public static void ActivateCamera(Transform _target, float _scale)
    {
		if (!instance)
			return;

        instance.Target = _target;
        SetScale(_scale);
		instance.ref_mapCamera.enabled = true;
		instance.StartCoroutine(instance.UpdateCameraPosition());
    }

    public static void DeactivateCamera()
    {
		if (!instance)
			return;

		instance.StopAllCoroutines();
		if(instance.ref_mapCamera)
        	instance.ref_mapCamera.enabled = false;
    }

    public static void SetScale(float _scale)
    {
		if (!instance)
			return;
        instance.ref_mapCamera.orthographicSize = _scale;
    }
}
