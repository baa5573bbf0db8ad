/*
 * Tethers the player to a raycast hit point and keeps them within rope length using impulses. A
 * secondary-interact press asks PlayerInteract for a raycast, and StartGrapple stores the hit in
 * the target's local space and enables the component. Update changes the length, FixedUpdate
 * applies the pull and simulates the rope, and LateUpdate draws it. Clearing hookedObject makes
 * the next FixedUpdate call EndGrapple.
 */
using UnityEngine;

public class GrapplingHook : MonoBehaviour
{
    PlayerInteract playerInteract;
    PlayerMovement playerMovement;
    Transform hookedObject;
    Vector3 localHitPosition;
    float ropeLength;
    public float breakVelocity, retractSpeed;
    public VertletRope rope;
    private Rigidbody attachedRigidbody;
    public float minGrappleLength;
    public float elasticity;
    public float boostForce;
    public float boostUpForce;
    private void Awake()
    {
        playerInteract = GetComponent<PlayerInteract>();
        playerMovement = GetComponent<PlayerMovement>();
        playerInteract.input.SecondaryInteractPressed += () => playerInteract.RequestRaycast(StartGrapple);
        playerInteract.input.SecondaryInteractReleased += EndGrapple;
        playerInteract.input.JumpPressed += Boost;
        playerInteract.onInspect += EndGrapple;
        rope.Setup();
        hookedObject = null;
        // Update, FixedUpdate and LateUpdate run only while grappling; the input events subscribed
        // above still fire while disabled.
        enabled = false;
    }
    public Vector3 HookPosition
    {
        get
        {
            // The hit point is kept in the hooked object's local space, so the hook follows that
            // object as it moves; subtracting the origin puts it in the player's localPosition
            // space.
            return (hookedObject.TransformPoint(localHitPosition) - FloatingWorldOrigin.origin.position);
        }
    }
    public void StartGrapple(bool successful, RaycastHit hit)
    {
        if (successful)
        {
            hookedObject = hit.transform;
            attachedRigidbody = hit.rigidbody;
            localHitPosition = hookedObject.InverseTransformPoint(hit.point);
            ropeLength = Vector3.Distance(HookPosition, transform.localPosition);
            rope.SetSegmentLength(ropeLength);
            rope.lineRenderer.enabled = true;
            enabled = true;
        }
    }
    public void EndGrapple()
    {
        // The enabled guard makes repeat calls from release, inspect and FixedUpdate do nothing.
        if (enabled)
        {
            BreakTether();
            enabled = false;
            rope.lineRenderer.enabled = false;
        }
    }
    private void LateUpdate()
    {
        if (!hookedObject) return;
        // This is the fraction of the fixed step elapsed since physics last ran. For example,
        // 0.005 s into a 0.02 s step gives 0.25, so each drawn end moves a quarter of the way.
        float interpolation = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
        rope.startPosition = Vector3.Lerp(rope.startPosition, transform.localPosition, interpolation);
        rope.endPosition = Vector3.Lerp(rope.endPosition, HookPosition, interpolation);
        rope.DrawRope();
    }
    private void Update()
    {
        // The cooldown only counts down while grappling, because Update does not run when the
        // component is disabled.
        if (boostCooldownCounter > 0)
        {
            boostCooldownCounter -= Time.deltaTime;
        }
        // Primary shortens the rope by retractSpeed per second down to minGrappleLength, and wins
        // if both are held; secondary lengthens it with no cap here.
        if (playerInteract.input.PrimaryAction)
        {
            ropeLength -= (retractSpeed * Time.deltaTime);
            if (ropeLength < minGrappleLength)
            {
                ropeLength = minGrappleLength;
            }
            rope.SetSegmentLength(ropeLength);
        }
        else if (playerInteract.input.SecondaryAction)
        {
            ropeLength += (retractSpeed * Time.deltaTime);
            rope.SetSegmentLength(ropeLength);
        }
    }
    private void FixedUpdate()
    {
        if (!hookedObject)
        {
            EndGrapple();
            return;
        }
        Vector3 playerFuturePos = transform.localPosition + (playerMovement.Rigidbody.velocity * Time.fixedDeltaTime);
        Vector3 hookPos = HookPosition;
        float distToHook = Vector3.Distance(playerFuturePos, hookPos);
        if (distToHook > ropeLength)
        {
            // This is the point at ropeLength from the hook toward the predicted position, minus
            // where velocity alone would carry the player: the extra displacement needed this
            // step.
            Vector3 playerForce = (playerFuturePos - hookPos).normalized * ropeLength + hookPos - transform.localPosition - (playerMovement.Rigidbody.velocity * Time.fixedDeltaTime);
            // Example: an overshoot of 0.5 with elasticity 0.5 applies a quarter of the
            // correction, and at most the full correction is applied.
            float elasticityStrength = (distToHook - ropeLength) * elasticity;
            if (elasticityStrength > 1)
            {
                elasticityStrength = 1;
            }
            // Dividing by the step turns the displacement into a velocity change, and multiplying
            // by mass makes that an impulse; the hooked rigidbody receives the opposite impulse.
            Vector3 force = playerMovement.Rigidbody.mass * (playerForce / Time.fixedDeltaTime) * elasticityStrength;
            playerMovement.Rigidbody.AddForce(force, ForceMode.Impulse);
            if (attachedRigidbody)
            {
                attachedRigidbody.AddForce(-force, ForceMode.Impulse);
            }
        }
        rope.startPosition = transform.localPosition;
        rope.endPosition = HookPosition;
        rope.Simulate();
    }
    public void BreakTether()
    {
        hookedObject = null;
    }
    public float boostCooldownTime;
    float boostCooldownCounter;
    public void Boost()
    {
        if (enabled && !playerMovement.Grounded && boostCooldownCounter <= 0)
        {
            Vector3 boost = playerInteract.playerLook.transform.forward * boostForce;
            // The vertical part is replaced by boostUpForce, not added to.
            boost.y = boostUpForce;
            playerMovement.Rigidbody.AddForce(boost, ForceMode.Impulse);
            boostCooldownCounter = boostCooldownTime;
        }
    }
}
