/*
 * Seats a character in a car. Use disables the character's controls, turns on the car controller
 * and audio, and starts a coroutine that parents the character to the seat point and glides them
 * into place each frame. Pressing Use while seated calls Exit, which stops the car and clears
 * inUse. The same coroutine then glides the character to the exit point, unparents them and gives
 * back control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CarSeat : MonoBehaviour, IUsable
{

    [SerializeField]
    private float LerpSpeed = 1;
    [SerializeField]
    private bool bIsUsable = true;

    private Character User;
    private bool inUse = false;

    [SerializeField]
    private Transform SeatPoint;
    [SerializeField]
    private Transform ExitPoint;

    [SerializeField]
    private CarUserControl CarControl;
    [SerializeField]
    private CarAudio CarAudio;


    private void Start()
    {
        // make sure sound is off
        if (CarAudio)
            CarAudio.SetSoundPlaying(false);
    }

    private void Update()
    {
        // Exits the seat
        if (inUse && Input.GetButtonDown("Use"))
        {
            Exit();
        }
    }

    /// <summary>
    /// One coroutine covers the whole ride, and the inUse flag moves it from the seat phase to the
    /// exit phase.
    /// </summary>
    IEnumerator GetInSeat()
    {
        User.GetTransform().SetParent(SeatPoint);

        while (inUse)
        {
            User.GetTransform().position = Vector3.Lerp(User.GetTransform().position, SeatPoint.position, LerpSpeed * Time.deltaTime);
            User.GetTransform().rotation = Quaternion.Lerp(User.GetTransform().rotation, SeatPoint.rotation, LerpSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // Only the exit point's yaw is kept, so the character ends upright even if the exit point
        // is tilted.
        Quaternion targetRot = Quaternion.Euler(0, ExitPoint.eulerAngles.y, 0);

        // The lerp slows as it nears the exit point, so the 0.1 unit threshold is what ends this
        // phase.
        while (!inUse && Vector3.Distance(User.GetTransform().position, ExitPoint.position) > .1f)
        {
            User.GetTransform().position = Vector3.Lerp(User.GetTransform().position, ExitPoint.position, LerpSpeed * Time.deltaTime);
            User.GetTransform().rotation = Quaternion.Lerp(User.GetTransform().rotation, targetRot, LerpSpeed * 2f * Time.deltaTime);
            
            yield return new WaitForEndOfFrame();
        }

        User.GetTransform().SetParent(null);
        User.SetControlDisabled(false);
        User = null;
    }


    #region IUsable
    public void Use(Character _user)
    {
        User = _user;
        User.SetControlDisabled(true);

        inUse = true;

        if (CarControl)
        {
            CarControl.enabled = true;
        }

        if (CarAudio)
        {
            CarAudio.SetSoundPlaying(true);
        }


        // Entering again replaces the glide to the exit point.
        StopAllCoroutines();
        StartCoroutine(GetInSeat());
    }

    public void Use(ToolPickup tool)
    {

    }

    /// <summary>
    /// Exit only changes state, and the running GetInSeat coroutine carries out the move out and
    /// the return of control.
    /// </summary>
    public void Exit()
    {
        if (CarControl)
        {
            CarControl.enabled = false;
            CarControl.StopCar();
        }

        if (CarAudio)
            CarAudio.SetSoundPlaying(false);

        inUse = false;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public bool IsUsable()
    {
        return bIsUsable;
    }


    #endregion


}
