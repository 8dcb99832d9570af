/*
 * Drives a weapon holder's pose and the camera zoom. Recoil adds kicks to linear and angular
 * spring velocities, which LateUpdate applies and damps while easing the local pose toward
 * TargetPos and TargetRot. Select, aim and reload states choose TargetPos, and aiming also sets
 * the field of view the camera eases toward. Recoil also shakes the camera and drives the
 * Animator's Shoot trigger and a smoothed Modifier float from the gun's AnimStability. Start must
 * run before Configure, because zoomFoV is derived from stdFoV, which stays 80 until Start reads
 * it from the camera.
 */
using UnityEngine;

public class RecoilSpring : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] public CameraShake rCamera;
    private Quaternion TargetRot;
    private float targetFoV;
    public Gun rGun;
    [SerializeField]
    Vector3 TargetPos;
    [SerializeField]
    Vector3 vAimPosition;
    [SerializeField]
    Vector3 vReloadPosition;
    [SerializeField]
    Vector3 StartPos = Vector3.zero;
    /// <summary>
    /// When deselected, the holder slides down one unit.
    /// </summary>
    Vector3 DeselectPos = -Vector3.up;
    [HideInInspector]
    public Vector3 offset = Vector3.zero;
    [HideInInspector]
    public bool bAiming = false;
    [HideInInspector]
    public bool bReloading = false;
    public bool bSelected = false;

    Vector3 Spring_AngularVel = Vector3.zero;
    Vector3 Spring_Vel = Vector3.zero;

    [SerializeField]
    float animStrength = 1.0f;
    [SerializeField]
    float Pos_RecoverySpeed = 5;
    [SerializeField]
    float Rot_RecoverySpeed = 5;
    [SerializeField]
    float VelDamp = 0.9f;
    [SerializeField]
    float RotDamp = 0.9f;
    [SerializeField]
    float zoomSpeed = 1.0f;
    [SerializeField]
    float zoomFoV = 20.0f;
    float stdFoV = 80;

    [SerializeField] Camera cam;

    public Character parent;

    float ShootModifierTarget;
    float ShootModifierSmooth;
    float SmoothModifierDistance;

    // Start is called before the first frame update
    void Start()
    {
        TargetPos = StartPos;
        TargetRot = transform.localRotation;
        if (cam == null)
        {
            cam = Camera.main;
        }
        stdFoV = cam.fieldOfView;
        targetFoV = stdFoV;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if(Spring_Vel != Vector3.zero)
        {
            transform.position += Spring_Vel * Time.deltaTime;
        }

        if (Spring_AngularVel != Vector3.zero)
        {
            transform.Rotate(Spring_AngularVel * Time.deltaTime);
        }

        // Damping depends on frame time: with VelDamp 0.9 at 60 fps, each frame removes 1.5% of
        // the velocity.
        Spring_Vel -= Spring_Vel * VelDamp * Time.deltaTime;
        Spring_AngularVel -= Spring_AngularVel * RotDamp * Time.deltaTime;

        // Lerps from the current pose, so the spring offset added above shows and recovers.
        transform.localPosition = Vector3.Lerp(transform.localPosition, TargetPos, Pos_RecoverySpeed * Time.deltaTime);
        transform.localRotation = Quaternion.Lerp(transform.localRotation, TargetRot, Rot_RecoverySpeed * Time.deltaTime);

        // Extra world offset is added after the lerp, which the next frame starts from, so it
        // builds up over frames.
        transform.position += offset;

        float distFoV = fovDistance();
        if (distFoV >= 0.001f)
        {
            // The step toward targetFoV is clamped to the remaining gap so it cannot overshoot;
            // gaps under 0.001 are left alone.
            cam.fieldOfView += Mathf.Clamp((targetFoV - cam.fieldOfView) * Time.deltaTime * zoomSpeed, -distFoV, distFoV);
        }

        // Modifier eases toward its target at twice the gap per second, and the Animator is
        // updated only while the gap exceeds 0.01.
        SmoothModifierDistance = ShootModifierTarget - ShootModifierSmooth;
        if (System.Math.Abs(SmoothModifierDistance) > 0.01f)
        {
            ShootModifierSmooth += Mathf.Clamp(SmoothModifierDistance * 2.0f * Time.deltaTime, -Mathf.Abs(SmoothModifierDistance), Mathf.Abs(SmoothModifierDistance));
            animator.SetFloat("Modifier", ShootModifierSmooth);
        }
    }

    private float fovDistance()
    {
        return Mathf.Abs(targetFoV - cam.fieldOfView);
    }
    public void Recoil(Vector3 _Dir, Vector3 _Rot, Vector2 ScreenShake)
    {
        Spring_Vel += _Dir;
        Spring_AngularVel += _Rot;
        rCamera.StartShake(ScreenShake.x * 0.05f, ScreenShake.y * 15.0f);
        if (animator != null)
        {
            if (rGun)
            {
                // Harder kicks raise the target: AnimStability 1, combined spring speed 100 and
                // animStrength 1 give 1.1.
                ShootModifierTarget = rGun.AnimStability + (Spring_AngularVel + Spring_Vel).magnitude * animStrength * 0.001f;

                animator.SetFloat("Random", Random.value);
                animator.SetTrigger("Shoot");
                if (rGun.requireCycle)
                {
                    animator.SetTrigger("CycleGun");
                }
            }
        }
    }

    public void SetSelected(bool _val)
    {
        // Repeating the current state does nothing, so selecting again does not snap the holder
        // back down.
        if(bSelected == _val) {  return; }

        bSelected = _val;
        if(!bSelected)
        {
            TargetPos = DeselectPos;
        }
        if (bSelected)
        {
            TargetPos = StartPos;
            // On select, the holder starts at the deselect pose and eases up to StartPos.
            transform.localPosition = DeselectPos;
        }
    }

    public bool ToggleAiming()
    {
        SetAiming(!bAiming);
        return bAiming;
    }

    public void SetAiming(bool val)
    {
        bAiming = val;
        animator.SetBool("Aiming", bAiming);
        if (bAiming)
        {
            TargetPos = vAimPosition;
            targetFoV = zoomFoV;
        }
        else
        {
            TargetPos = StartPos;
            targetFoV = stdFoV;
        }
    }

    public void SetReloading(bool val)
    {
        bReloading = val;
        animator.SetBool("Reloading", val);
        if (bReloading)
        {
            TargetPos = vReloadPosition;
        }
        else
        {
            // Leaving a reload returns to the aim pose if still aiming.
            if (bAiming)
            {
                TargetPos = vAimPosition; 
            }
            else
            {
                TargetPos = StartPos;
            }
        }
    }

    public void Configure(Gun _gun)
    {
        vAimPosition = _gun.GetAimPosition(Camera.main.transform);
        // ZoomScale 4 with a standard field of view of 80 gives an aimed field of view of 20.
        zoomFoV = stdFoV / _gun.ZoomScale;
    }

    /// <summary>
    /// Sets the current, target and standard field of view at once, so there is no easing and
    /// un-aiming later returns to this value. zoomFoV keeps whatever the last Configure derived.
    /// </summary>
    public void SetFOV(float val)
    {
        targetFoV = val;
        cam.fieldOfView = val;
        stdFoV = val;
    }
}
