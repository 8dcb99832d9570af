/*
 * Eases this object toward the target's position and rotation every frame.
 */
using UnityEngine;

public class LerpFollower : MonoBehaviour
{
 
    public Transform Target;
    public float MoveSpeed= 1;
    public float RotateSpeed =1;




    // Update is called once per frame
    void Update()
    {
        // Covers MoveSpeed times deltaTime of the remaining gap: speed 1 at 0.02 s moves it 2%.
        transform.position = Vector3.Lerp(transform.position, Target.position, MoveSpeed* Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, Target.rotation, RotateSpeed * Time.deltaTime);
    }
}
