/*
 * Each physics step pushes this object's Rigidbody along the two input axes on the horizontal
 * plane, scaled by speed.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    public float speed;
    private Rigidbody rb;

    void Start() {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate() {
        float moveHorizontal = Input.GetAxis("MoveHorizontal");
        float moveVertical = Input.GetAxis("MoveVertical");

        Vector3 movement = new Vector3(moveHorizontal, 0f, moveVertical);

        rb.AddForce(movement * speed);
    }
}
