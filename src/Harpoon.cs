/*
 * Simulates a spear tied to a harpoon gun by a Verlet rope. While the spear is loose, spear and
 * gun are pulled together by opposite impulses once the spear would pass rope.maxLength. A fast
 * enough hit makes the spear kinematic, parents it to what it hit and fixes the rope length. After
 * that, the gun is pulled toward the anchor and any hit rigidbody back toward the gun. Positions
 * are measured from FloatingWorldOrigin.origin and turned back into world points when forces are
 * applied.
 */
using TMPro;
using UnityEngine;

public class Harpoon : MonoBehaviour, IInteractable, IInteractInfo {
	public static Vector3 gunSpearPosition = new Vector3(0, 0.081f, 0.49f);
	private static Vector3 spearBackPosition = new Vector3(0, 0, -1.62f);

	public Vector3 StartPosition => gun.TransformPoint(gunSpearPosition) - FloatingWorldOrigin.origin.position;
	public Vector3 EndPosition => transform.TransformPoint(spearBackPosition) - FloatingWorldOrigin.origin.position;

	public HarpoonGun harpoonGun;
	public TextMeshProUGUI attachedText;
	public TextMeshProUGUI distanceText;
	public Transform gun;
	public Rigidbody rigidbody;
	public Collider collider;
	public VertletRope rope;
	public RideableRope rideableRope;
	public float elasticity = 0.05f;

	[HideInInspector]
	public float length;
	public float addedLengthOnAttach;
	[HideInInspector]
	public bool attached;
	[HideInInspector]
	public bool attachedToRigidbody;
	[HideInInspector]
	public Rigidbody attachedRigidbody;
	
	[Space(20)]
	public float minAttachVelocity = 16;

	[Space(20)]
	public string leftText;
	[Space(20)]
	public string rightText;
	public int textLines;

	void Awake() {
		rope.Setup();
		rideableRope.Initialize(rope);
		SetAwake(false);
	}

	public void SetAwake(bool awake) {
		if (awake) {
			rope.lineRenderer.enabled = true;
			rope.SetSegmentLength(rope.maxLength);
			attachedRigidbody = rigidbody;
			enabled = true;
			rideableRope.gameObject.SetActive(true);
		} else {
			rope.lineRenderer.enabled = false;
			enabled = false;
			rideableRope.gameObject.SetActive(false);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (!attached) {
			// Slower hits, objects on layer 8 and the gun's own rigidbody leave the spear flying.
			if (collision.relativeVelocity.magnitude > minAttachVelocity) {
				if (collision.gameObject.layer == 8) {
					return;
				}
				if (collision.rigidbody == harpoonGun.GetRigidbody()) {
					return;
				}

				attached = true;

				rigidbody.isKinematic = true;
				collider.isTrigger = true;

				attachedRigidbody = collision.rigidbody;
				// Parents the spear to the hit rigidbody's object if there is one, otherwise to
				// the hit collider's object, so it moves with what it struck.
				transform.SetParent(attachedRigidbody ? collision.rigidbody.transform : collision.transform);

				rope.startPosition = StartPosition;
				rope.endPosition = EndPosition;
				// For example, 10 m between gun and spear with addedLengthOnAttach 2 gives a 12 m
				// rope, which leaves slack before any pull.
				length = Vector3.Distance(StartPosition, EndPosition) + addedLengthOnAttach;
				rope.SetSegmentLength(length);
				// Setting posOld to the new ends keeps the Verlet step from reading the jump to
				// the attach point as velocity.
				rope.ropeSegments[0].posOld = rope.startPosition;
				rope.ropeSegments[rope.segments - 1].posOld = rope.endPosition;

				attachedText.text = "Hook Attached";

				if (attachedRigidbody) {
					attachedToRigidbody = true;
				}
			}
		}
	}

	public void Detach() {
		attached = false;
		attachedToRigidbody = false;
		attachedRigidbody = null;
		transform.SetParent(FloatingWorldOrigin.origin);
		collider.isTrigger = false;
		rigidbody.isKinematic = false;
		attachedText.text = "Hook Detached";
	}

	void LateUpdate() {
		// This is the fraction of the fixed step already elapsed: 0.01 s past it with a 0.02 s
		// step gives 0.5. It eases the drawn ends toward the current points between physics steps.
		float interpolation = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
		rope.startPosition = Vector3.Lerp(rope.startPosition, StartPosition, interpolation);
		rope.endPosition = Vector3.Lerp(rope.endPosition, EndPosition, interpolation);
		rope.DrawRope();
	}

	void FixedUpdate() {
		if (attached) {
			CheckForRigidbodyChange();

			// The gun end is predicted one step ahead. When that prediction lands beyond length,
			// ropeForce is the move that would put it back on a sphere of radius length around the
			// spear.
			Vector3 deltaPosition = harpoonGun.GetRigidbody().velocity * Time.fixedDeltaTime;
			Vector3 ropeStart = StartPosition;
			Vector3 ropeEnd = EndPosition;
			Vector3 deltaStart = ropeStart + deltaPosition;
			float distance = Vector3.Distance(deltaStart, ropeEnd);

			if (distance > length) {
				Vector3 ropeForce = (deltaStart - ropeEnd).normalized * length + ropeEnd - ropeStart - deltaPosition;
				// The multiplier is the overshoot times elasticity, capped at 1. For example, 4 m
				// over at 0.05 gives 0.2, and 20 m or more gives the full correction.
				float forceMultiplier = (distance - length) * elasticity;
				
				if (forceMultiplier > 1) {
					forceMultiplier = 1;
				}

				// An impulse of mass times displacement over the step changes velocity by
				// displacement / step. At multiplier 1 the body therefore covers the correction in
				// one step.
				Vector3 force = harpoonGun.GetRigidbody().mass * (ropeForce / Time.fixedDeltaTime) * forceMultiplier;
					
				harpoonGun.GetRigidbody().AddForceAtPosition(force, FloatingWorldOrigin.origin.position + StartPosition, ForceMode.Impulse);
				
				if (attachedRigidbody) {
					attachedRigidbody.AddForceAtPosition(-force, FloatingWorldOrigin.origin.position + EndPosition, ForceMode.Impulse);
				}
			}

			distanceText.text = "Distance: " + Mathf.RoundToInt(distance) + "m";
		} else {
			// Same scheme with the roles swapped: the loose spear is predicted and held within
			// rope.maxLength of the gun.
			Vector3 deltaPosition = rigidbody.velocity * Time.fixedDeltaTime;
			Vector3 ropeStart = StartPosition;
			Vector3 spearBack = EndPosition;
			Vector3 deltaBack = spearBack + deltaPosition;
			float distance = Vector3.Distance(deltaBack, ropeStart);

			if (distance > rope.maxLength) {
				Vector3 distanceForce = (deltaBack - ropeStart).normalized * rope.maxLength + ropeStart - spearBack - deltaPosition;
				float forceMultiplier = (distance - rope.maxLength) * elasticity;
				
				if (forceMultiplier > 1) {
					forceMultiplier = 1;
				}

				Vector3 force = rigidbody.mass * (distanceForce / Time.fixedDeltaTime) * forceMultiplier;
					
				rigidbody.AddForceAtPosition(force, FloatingWorldOrigin.origin.position + EndPosition, ForceMode.Impulse);
				harpoonGun.GetRigidbody().AddForceAtPosition(-force, FloatingWorldOrigin.origin.position + StartPosition, ForceMode.Impulse);
			}

			distanceText.text = "Distance: " + Mathf.RoundToInt(distance) + "m";
		}

		rope.startPosition = StartPosition;
		rope.endPosition = EndPosition;
		rope.Simulate();
	}

	void CheckForRigidbodyChange() {
		if (attachedToRigidbody) {
			// A destroyed or missing anchor rigidbody reads as false. The spear is then
			// re-anchored to an AirshipGroup above it in the hierarchy, or detaches if there is
			// none.
			if (!attachedRigidbody) {
				AirshipGroup group = rigidbody.GetComponentInParent<AirshipGroup>();

				if (group) {
					attachedRigidbody = group.rigidbody;
					transform.SetParent(group.transform);
				} else {
					Detach();
				}
			}
		}
	}

	public void Interact(PlayerInteract playerInteract) {
		if (attached) {
			Detach();
		}
	}

    public string GetTitleText() {
        return "Harpoon";
    }

    public string GetTextLeft() {
        return leftText;
    }

    public string GetTextRight() {
        return rightText;
    }

    public int GetTextLines() {
        return textLines;
    }
}
