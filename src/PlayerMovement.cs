/*
 * Drives the local player's rigidbody from input. Each physics step first box-casts down to set
 * Grounded and record the body standing underneath, then works out the velocity that body passes
 * on, then turns input into a clamped velocity change. Update turns the body toward targetRotation
 * separately and adds the supporting body's yaw so the player spins with it. Jump is attached to
 * the input manager's JumpPressed event in OnStartLocalPlayer, and each Unity callback returns early on instances that
 * are not the local player. Any interaction lock request reported by PlayerInteract zeroes
 * movement input and blocks jumping.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;

public class PlayerMovement : NetworkBehaviour {
   /// <summary>
   /// True while either input axis is nonzero; when airborne, GetMoveDirection only applies control
   /// while this holds.
   /// </summary>
   public bool Moving => y != 0 || x != 0;

   private InputManager inputManager;
   private PlayerInteract playerInteract;
   [HideInInspector]
   public new Transform transform;

   [SerializeField] private float walkSpeed = 135;
   [SerializeField] private float sprintSpeed = 300;
   private float speed;
   public float jumpSpeed = 7;
   public float additionalGravity = 0.3f;

   public Rigidbody Rigidbody { get; private set; }
   public bool Grounded { get; private set; }
   [HideInInspector]
   public bool sprinting;
   [Space(20)]
   [SerializeField] private float walkAcceleration = 6;
   [SerializeField] private float airAcceleration = 0.8f;

   [HideInInspector]
   public float x;
   [HideInInspector]
   public float y;

   [SerializeField] private float touchedRigidbodyAirSpeedDecay;
   [Space(20)]
   [SerializeField] private float touchedRigidbodyGroundSpeedDecay = 0.98f;
   [SerializeField] private float stopSlideSpeed = 2;
   public Rigidbody LastConnectedRigidbody { get; private set; }
   
   [Space(20), SerializeField] private LayerMask groundMask;
   /// <summary>
   /// Ground box-cast distance: the collider's half height plus a 0.01 margin.
   /// </summary>
   private float halfHeight;
   private static Vector3 groundCheckExtents = new Vector3(0.1f, 0.1f, 0.1f);
 
   [HideInInspector]
   public float targetRotation;
   [Space(20), SerializeField] private float rotateSpeed = 5;
   [SerializeField] private float slowWalkAngleDeltaThreshold = 25;
   [SerializeField] private float walkSpeedWhileRotating = 0.5f;

   [HideInInspector]
   public Vector3 velocityFromConnectedRigidbody;
   [Space(20)]
   public bool disableMovementOnGrapple;
   public float grapplingMoveSpeed;
   public float grapplingGravity;
   public Vector3 prevMoveDirection;
   public float maxGroundVelocityChange;
   public float maxAirVelocityChange;
   private Vector3 prevVelocity;

   public override void OnStartLocalPlayer() {
      print(1);
      if (!isLocalPlayer) return;
      print(2);
      transform = gameObject.transform;
      inputManager = GetComponent<InputManager>();
      playerInteract = GetComponent<PlayerInteract>();
      Rigidbody = GetComponent<Rigidbody>();
      inputManager.JumpPressed += Jump;

      halfHeight = GetComponent<Collider>().bounds.extents.y + 0.01f;
      // Both registrations happen only for the local player, because of the early return above.
      FindObjectOfType<FloatingWorldOrigin>().hostPlayer = transform;
      FindObjectOfType<ProceduralIslands>().players = new Transform[] {
         transform
      };
   }
   void Update()
   {
      if (!isLocalPlayer) return;
      // Converts the supporting body's yaw rate from radians per second into degrees for this
      // frame, e.g. 0.5 rad/s at 60 fps adds about 0.48 degrees.
      var angularDelta = LastConnectedRigidbody == null ? 0 : (LastConnectedRigidbody.angularVelocity.y * Mathf.Rad2Deg * Time.unscaledDeltaTime);
      // The lerp covers rotateSpeed × deltaTime of the remaining angle each frame, e.g. 5 × 1/60
      // is about 8 percent at 60 fps.
      Rigidbody.MoveRotation(Quaternion.Euler(0, Mathf.LerpAngle(transform.localEulerAngles.y, targetRotation, rotateSpeed * Time.deltaTime) + angularDelta, 0));
   }
   void FixedUpdate() {
      if (!isLocalPlayer) return;
      // Order matters: the velocity and movement steps both read the Grounded value and connected
      // body that GroundCheck sets.
      GroundCheck();
      GetConnectedRigidbodyVelocity();
      GetMoveDirection();
   }
   /// <summary>
   /// Returns the torque that would reach desiredRotation in one physics step. The rotation error
   /// is converted to angle-axis form and then to an angular velocity over fixedDeltaTime, the
   /// current spin is subtracted, and the result is scaled by the inertia tensor in its principal
   /// frame.
   /// </summary>
   public Vector3 ComputeTorque(Quaternion desiredRotation)
   {
      Quaternion q = desiredRotation * Quaternion.Inverse(transform.rotation);

      q.ToAngleAxis(out float angle, out Vector3 axis);
      axis.Normalize();

      Vector3 torque = angle * Mathf.Deg2Rad * axis / Time.fixedDeltaTime;
      torque -= Rigidbody.angularVelocity;

      Vector3 relativeTorque = transform.InverseTransformDirection(torque);
      relativeTorque = Rigidbody.inertiaTensorRotation * relativeTorque;
      relativeTorque.Scale(Rigidbody.inertiaTensor);
      relativeTorque = Quaternion.Inverse(Rigidbody.inertiaTensorRotation) * relativeTorque;
      return transform.TransformDirection(relativeTorque);
   }
   void GroundCheck() {
      // Casts a 0.2-unit cube straight down for halfHeight against groundMask only.
      if (Physics.BoxCast(transform.position, groundCheckExtents, Vector3.down, out var hit, Quaternion.identity, halfHeight, groundMask)) {
         Grounded = true;
         // When the supporting body changes, the old one loses interpolation and the new one gains
         // it, except bodies with an AirshipGroup. A hit on ground without a rigidbody sets
         // LastConnectedRigidbody to null.
         if (hit.rigidbody != LastConnectedRigidbody) {
            if (LastConnectedRigidbody && !LastConnectedRigidbody.GetComponent<AirshipGroup>()) {
               LastConnectedRigidbody.interpolation = RigidbodyInterpolation.None;
            }
            LastConnectedRigidbody = hit.rigidbody;
            if (LastConnectedRigidbody && !LastConnectedRigidbody.GetComponent<AirshipGroup>()) {
               LastConnectedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            }
         }
         return;
      }
      // LastConnectedRigidbody is left unchanged while airborne.
      Grounded = false;
   }
   void GetConnectedRigidbodyVelocity() {
      if (LastConnectedRigidbody == null) {
         // With no body underneath, the carried velocity shrinks each step, e.g. 0.98 × (1 − 0.02)
         // is about 0.96 per step.
         velocityFromConnectedRigidbody *= touchedRigidbodyGroundSpeedDecay * (1 - Time.fixedDeltaTime);
         return;
      }
      if (Grounded) {
         // Grounded: the body's linear velocity plus ω × r at the player's position, with the
         // vertical part dropped.
         velocityFromConnectedRigidbody = LastConnectedRigidbody.velocity + LinearVelocityFromTouchedBodyAngularVelocity();
         velocityFromConnectedRigidbody.y = 0;
      } else {
         // Airborne: horizontal carry is kept and only y is scaled, e.g. by 0.01 at a 0.02 step.
         velocityFromConnectedRigidbody.y *= 0.5f * Time.fixedDeltaTime;
      }
   }
   public Vector3 LinearVelocityFromTouchedBodyAngularVelocity() {
      // v = ω x r
      return Vector3.Cross(LastConnectedRigidbody.angularVelocity, transform.position - LastConnectedRigidbody.worldCenterOfMass);
   }
   void GetMoveDirection() {

      if (playerInteract.InteractionLockRequests == 0) {
         y = inputManager.Movement.y;
         x = inputManager.Movement.x;
         sprinting = inputManager.Sprint;
      } else {
         y = 0;
         x = 0;
         sprinting = false;
      }

      // Airborne with no input, no force is applied, so the player keeps their momentum.
      if (!Grounded && !Moving) return;

      speed = sprinting ? sprintSpeed : walkSpeed;
      // Uses velocity relative to the supporting body's linear velocity only, so standing still on
      // a moving platform counts as zero.
      Vector3 currentVelocity = LastConnectedRigidbody
          ? Rigidbody.velocity - LastConnectedRigidbody.velocity
          : Rigidbody.velocity;
      // Target velocity minus current velocity. Example: walking forward from rest gives a wanted
      // change of 135, which the clamp below cuts to the per-step limit.
      var moveVelocity = (transform.forward * y + transform.right * x).normalized * speed - currentVelocity;

      var maxVelocityChange = Grounded ? maxGroundVelocityChange : maxAirVelocityChange;
      moveVelocity.x = Mathf.Clamp(moveVelocity.x, -maxVelocityChange, maxVelocityChange);
      moveVelocity.z = Mathf.Clamp(moveVelocity.z, -maxVelocityChange, maxVelocityChange);

      // Vertical change is zeroed so gravity and jumps are left alone.
      moveVelocity.y = 0;
      Rigidbody.AddForce(moveVelocity, ForceMode.VelocityChange);
   }
   void Jump() {
      if (Grounded && playerInteract.InteractionLockRequests == 0) {
         // Applied as an impulse, so the upward speed gained is jumpSpeed divided by the body's
         // mass.
         Rigidbody.AddForce(Vector3.up * jumpSpeed, ForceMode.Impulse);
      }
   }
}
