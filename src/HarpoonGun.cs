/*
 * A mounted gun that a player inspects to fire and reel in the Harpoon spear. While inspecting,
 * primary action fires the spear or detaches it, and secondary interact toggles between retracting
 * and releasing. Holding secondary action pulls a loose spear back or changes an attached rope's
 * length. A stowed spear is a kinematic child of verticalRotator at the pose recorded in Awake,
 * and RetrieveGrapple restores that pose.
 */
using UnityEngine;

public class HarpoonGun : RotatingInspectable, IInspectable {
	[Space(20)]
	public GameObject canvas;
	[Space(20)]
	public Harpoon harpoon;
	public float fireForce;
	public float retractForce;
	public float retractSpeed;
	public float reloadRadius;

	[HideInInspector]
	public bool harpoonFired;

	Vector3 defaultHarpoonPosition;
	Quaternion defaultHarpoonRotation;
	bool retracting;

	protected override void Awake() {
		base.Awake();

		defaultHarpoonPosition = harpoon.transform.localPosition;
		defaultHarpoonRotation = harpoon.transform.localRotation;
		// Collisions stay off while the spear is stowed; FireSpear turns them on.
		harpoon.rigidbody.detectCollisions = false;
	}

    public override void OnCollect() {
		if (harpoonFired) {
			RetrieveGrapple();
		}
		ResetRotation();
    }

	public override void BeginInteract(PlayerInteract playerInteract) {
		focusedPlayerInteract = playerInteract;
		base.BeginInteract(playerInteract);
		canvas.SetActive(true);
		playerInteract.input.PrimaryActionPressed += FireSpear;
		playerInteract.input.SecondaryInteractPressed += SwitchRetractRelease;
		// Each inspecting session starts in retract mode.
		retracting = true;
	}

	public override void EndInteract(PlayerInteract playerInteract) {
		base.EndInteract(playerInteract);
		canvas.SetActive(false);
		// Unsubscribing the same handlers keeps repeated sessions from stacking duplicate calls.
		playerInteract.input.PrimaryActionPressed -= FireSpear;
		playerInteract.input.SecondaryInteractPressed -= SwitchRetractRelease;
	}
	
	void FireSpear() {
		if (harpoonFired) {
			// Once fired, pressing again only detaches. The spear is brought back by holding
			// secondary action.
			if (harpoon.attached) {
				harpoon.Detach();
			}
		} else {
			harpoonFired = true;

			harpoon.collider.enabled = true;
            harpoon.SetAwake(true);
			harpoon.transform.SetParent(FloatingWorldOrigin.origin);
			harpoon.rigidbody.isKinematic = false;
			harpoon.rigidbody.detectCollisions = true;
			harpoon.rigidbody.AddForce(verticalRotator.forward * fireForce, ForceMode.Impulse);

			harpoon.distanceText.gameObject.SetActive(true);
 		}
	}

	void SwitchRetractRelease() {
		retracting = !retracting;
	}

	protected override void FixedUpdate() {
		base.FixedUpdate();

		if (inspecting) {
			if (harpoonFired) {
				// Retracting/Extending spear length
				if (focusedPlayerInteract.input.SecondaryAction) {
					Vector3 spearToGun = harpoon.StartPosition - harpoon.EndPosition;

					if (!harpoon.attached) {
						harpoon.rigidbody.AddForceAtPosition(spearToGun.normalized * retractForce, FloatingWorldOrigin.origin.position + harpoon.EndPosition);
					} else {
						if (retracting) {
							// Length stays between 0.1 and rope.maxLength. For example,
							// retractSpeed 5 with a 0.02 s step changes it by 0.1 m per step.
							harpoon.length -= retractSpeed * Time.fixedDeltaTime;
							if (harpoon.length < 0.1f) {
								harpoon.length = 0.1f;
							}
						} else {
							harpoon.length += retractSpeed * Time.fixedDeltaTime;
							if (harpoon.length > harpoon.rope.maxLength) {
								harpoon.length = harpoon.rope.maxLength;
							}
						}
						harpoon.rope.SetSegmentLength(harpoon.length);
					}

					// Stopping spear from firing and resetting its position
					if (!harpoon.attached && spearToGun.magnitude < reloadRadius) {
						RetrieveGrapple();
					}
				}
			}
		}
	}

	void RetrieveGrapple() {
		// Detaching first takes the spear off what it hit before it is put back under
		// verticalRotator.
		if (harpoon.attached) {
			harpoon.Detach();
		}
		harpoon.collider.enabled = false;
		harpoonFired = false;
        harpoon.SetAwake(false);
		harpoon.rigidbody.isKinematic = true;
		harpoon.transform.parent = verticalRotator;
		harpoon.transform.localPosition = defaultHarpoonPosition;
		harpoon.transform.localRotation = defaultHarpoonRotation;
		harpoon.rigidbody.detectCollisions = false;
		harpoon.attachedText.text = "Ready";
		harpoon.distanceText.gameObject.SetActive(false);
	}
}
