/*
 * A placeable part that the player toggles on and off by interacting. SpinUp moves spinUpTime
 * between 0 and 1 at spinUpSpeed per second and passes it through an ease-in-out curve, so thrust
 * ramps smoothly both up to power and back down to zero, and the propeller turns in proportion.
 * Thrust is applied only while the part is not held, to the group's rigidbody when the part is
 * grouped.
 */
using UnityEngine;

public class Engine : AirshipPart, IInteractable
{
    bool active = false;
    public float power;
    float currentPower = 0;
    public float spinUpSpeed;
    float spinUpTime;

    public Transform propeller;
    public float maxPropellerSpeed;

    public Renderer statusLight;
    public Material onStatusMat, offStatusMat;

    protected override void Update()
    {
        base.Update();
        SpinUp();
        if (active)
            propeller.Rotate(0, 0, maxPropellerSpeed * currentPower * Time.deltaTime);
    }

    public void Interact(PlayerInteract playerInteract)
    {
        active = !active;
    }

    void SpinUp()
    {
        if (active)
        {
            if (spinUpTime < 1)
            {
                spinUpTime += Time.deltaTime * spinUpSpeed;
                if (spinUpTime > 1)
                    spinUpTime = 1;
                currentPower = Mathf.Lerp(0, power, EaseFunctions.EaseInOutQuadratic(spinUpTime));
            }
        }
        else
        {
            if (spinUpTime > 0)
            {
                spinUpTime -= Time.deltaTime * spinUpSpeed;
                if (spinUpTime < 0)
                    spinUpTime = 0;
                currentPower = Mathf.Lerp(0, power, EaseFunctions.EaseInOutQuadratic(spinUpTime));
                // Update only spins the propeller while active, so it is turned here as it winds
                // down.
                propeller.Rotate(0, 0, maxPropellerSpeed * currentPower * Time.deltaTime);
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if(!heldByPlayer)
        {
            if(currentPower > 0 && GetRigidbody())
            {
                // The force acts at the engine's own position, so an off-centre engine also turns
                // the group.
                GetRigidbody().AddForceAtPosition(transform.forward * currentPower, transform.position);
            }
        }
    }
}
