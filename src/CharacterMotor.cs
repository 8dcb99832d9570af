/*
 * Moves a CharacterController body by integrating its own velocity in FixedUpdate. Each physics
 * step turns the body and camera from the mouse, reads the movement axes, and casts a ray down as
 * far as hoverHeight to find ground. While grounded and not jumping, a clamped spring term steers
 * vertical speed toward hovering; otherwise gravity applies. Drag, grounded-only acceleration and
 * the move follow in that order.
 */
using UnityEngine;

public class CharacterMotor : MonoBehaviour {

    [Header("Movement")] 
    [SerializeField] float MaxSpeed = 20f;
    [SerializeField] float Acceleration = 10f;
    [SerializeField] float drag = 1f;
    [SerializeField] float JumpForce = 5f;
    
    [Header("Grounded")]
    [SerializeField] float gravity = -1;
    [SerializeField] float hoverHeight = 1;
    [SerializeField] float groundDistance = 1f;
    [SerializeField][Range(0.1f,30)] float SpringStrength=10;
    
    [Header("Collision")]
    [SerializeField] float pushPower = 1;

    [SerializeField] Camera cam;

    [Header("Debug Info")]
    [SerializeField] Vector3 Velocity = Vector3.zero;
    [SerializeField] Vector3 InputVector = Vector3.zero;
    [SerializeField] Vector3 WalkVector = Vector3.zero;

    CharacterController controller;
    [SerializeField] bool grounded;
    /// <summary>
    /// Stays true until the downward ray misses, so the hover spring cannot cancel a jump while the
    /// body is still within hoverHeight of the ground.
    /// </summary>
    bool jumping;
    float dt;

   private void Start() {
       controller = GetComponent<CharacterController>();
   }

   void Update(){
        //debug jump
        if(grounded && !jumping &&Input.GetButtonDown("Jump")){
            // GetButtonDown is true only during the frame of the press, so checking it in Update
            // catches presses that no physics step may see.
            Velocity+=Vector3.up*JumpForce;
            jumping = true;
        }
   }

   private void FixedUpdate() {
        dt = Time.fixedDeltaTime;

        CameraInput();
        getInput();
        checkGrounded();

        // control or no control
        if(grounded && !jumping) {
            //has control

            //control vertical velocity with force
            float sproungOffset = hoverHeight - groundDistance;
            // The ray's length caps groundDistance at hoverHeight, so the offset is never
            // negative. With hoverHeight 1, groundDistance 0.8 and Velocity.y 0, this adds 0.4
            // upward; at Velocity.y 3 it adds -5.6, clamped to ±SpringStrength. The change is not
            // scaled by dt.
            Velocity += Vector3.up * Mathf.Clamp((sproungOffset-Velocity.y)*2,-SpringStrength, SpringStrength);

            //jump
            if(Input.GetButtonDown("Jump")){
                Velocity+=Vector3.up*JumpForce;
                jumping = true;
            }
        }else{
            //no control
            Velocity += Vector3.up * gravity * dt;
        }

        //apply drag
        Velocity -= Velocity * drag * dt;

        // accelerate
        Vector3 checkVelo = Velocity + transform.TransformDirection(InputVector)* Acceleration * dt;

        // Input is turned into world space by the body's yaw. The new velocity is kept only on the
        // ground and under MaxSpeed, so input adds nothing while airborne.
        if(grounded && checkVelo.magnitude < MaxSpeed){
            Velocity = checkVelo;
        }

        // WalkVector joins this step's move without being stored in Velocity.
        controller.Move((Velocity+WalkVector)*dt);
   }

   void CameraInput(){
       transform.Rotate(Vector3.up,Input.GetAxisRaw("Mouse X"));
       cam.transform.Rotate(Vector3.right,-Input.GetAxisRaw("Mouse Y"));
   }

   void getInput(){
        InputVector = new Vector3 (Input.GetAxisRaw("MoveHorizontal"),0,Input.GetAxisRaw("MoveVertical")); 
   }

    void checkGrounded(){
        bool bCast;
        RaycastHit hit;
        bCast = Physics.Raycast(new Ray(transform.position,-transform.up),out hit, hoverHeight);
        if(bCast){
            groundDistance =  Vector3.Distance(transform.position,hit.point);
            grounded = true;
            Debug.DrawRay(hit.point,hit.normal*20f,Color.red,10f);
        }else{
            grounded = false;
            jumping = false;
        }
    }

    //use this to limit pushing things
    void OnControllerColliderHit(ControllerColliderHit hit){
        if(Vector3.Project(Velocity,hit.normal).magnitude<-0.3f)
            return;
        // Adds velocity along the contact normal, sized by the velocity's component on that normal
        // times pushPower; with pushPower 1, moving into a wall at 2 units/s adds 2 units/s along
        // its normal.
        Velocity+= hit.normal*Vector3.Project(Velocity,hit.normal).magnitude*pushPower;
    }
}
