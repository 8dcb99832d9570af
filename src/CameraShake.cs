/*
 * Shakes the camera about its starting local position with three sine waves along its own up,
 * right and forward axes. StartShake sets the amplitude and frequency, either from the step
 * settings or from its arguments. LateUpdate then lets both values fade out frame by frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	[SerializeField] float fShakeDistanceFalloff = 1f;
	[SerializeField] float fShakeSpeedFalloff = 20f;
	[SerializeField] float fStepHeight;
	[SerializeField] float fStepSpeed;
	float fShakeSpeed = 50f;
	FirstPersonCharacter Player;
	private Rigidbody rbody;
	Vector3 vStartPos;
	float fShakeDistance;
	float fRandom;
	float fRandom2;

    // Start is called before the first frame update
    void Start () {
        // Start needs a FirstPersonCharacter on this object or a parent; if none is found, the
        // next line throws.
        Player = GetComponentInParent<FirstPersonCharacter> () ;
        rbody = Player.GetComponent<Rigidbody> ();
        vStartPos = transform.localPosition;
        // Phase offsets of 0 to 5 seconds keep the right and forward waves out of step with the up
        // wave.
        fRandom = Random.value * 5f;
        fRandom2 = Random.value * 5f;
    }

    void LateUpdate () {
        /// Drag the shake distance and speed to zero.
        if(fShakeDistance > 0.01f)
            fShakeDistance -= fShakeDistance * fShakeDistanceFalloff * Time.deltaTime;
        else
            fShakeDistance = 0f;

        // Decay is exponential per frame: with fShakeSpeedFalloff 20 and a 0.02 s frame, speed
        // keeps 0.6 of itself, and below 0.01 it snaps to zero.
        if(fShakeSpeed > 0.01f)
            fShakeSpeed -= fShakeSpeed * fShakeSpeedFalloff * Time.deltaTime;
        else
            fShakeSpeed = 0f;

        //offset the camera along up, right and forward by shakedistance * sin(time)
        transform.localPosition = vStartPos +
            transform.up * fShakeDistance * Mathf.Sin(Time.time * fShakeSpeed)
            + transform.right * fShakeDistance * Mathf.Sin((Time.time + fRandom) * fShakeSpeed)
            + transform.forward * fShakeDistance * Mathf.Sin((Time.time + fRandom2) * fShakeSpeed);

    }

    public void StartShake () {
        fShakeDistance = fStepHeight;
        fShakeSpeed = fStepSpeed;
    }

    public void StartShake (float _dist, float _speed) {
        fShakeDistance = _dist;
        fShakeSpeed = _speed;
    }
}
