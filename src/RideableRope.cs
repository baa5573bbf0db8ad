/*
 * Lets a player grab a Verlet rope and slide along it. Initialize adds one box collider per pair
 * of adjacent rope points, and FixedUpdate realigns them every step so raycasts can find the rope.
 * BeginInteract asks for a raycast, and StartGrapple then picks the nearest rope point, locks
 * interaction and subscribes to jump and movement. While attached, the player is held near a point
 * between segmentCurrent and segmentNext, which Update moves along the rope.
 */
using UnityEngine;

public class RideableRope : MonoBehaviour, IInspectable, IInteractInfo {
	private const float lengthMultiplier = 1.8f;
	
	private VertletRope rope;

	[HideInInspector]
	public BoxCollider[] colliders;
	[HideInInspector]
	public bool attached;

	public float width = 0.25f;
	public bool isTrigger = true;
	public new Transform transform;

	public float rideDistance;
	private PlayerInteract playerInteract;

	public float moveSpeed;
	public float moveSpeedAcceleration;
	private float speed;
	private int segmentCurrent;
	private int segmentNext;
	private float segmentInterpolant;
	private int direction;

	
	[Space(20)]
	public string titleText;
	public string leftText;
	public string rightText;
	public int textLines;

	public void Initialize(VertletRope rope) {
		this.rope = rope;

		// One box per gap between points, for example 19 for 20 points.
		colliders = new BoxCollider[rope.segments - 1];

		for (int i = 0; i < colliders.Length; i++) {
			colliders[i] = gameObject.AddComponent<BoxCollider>();
			colliders[i].isTrigger = isTrigger;
		}
	}

	void FixedUpdate() {
		for (int i = 0; i < colliders.Length; i++) {
			// Facing from rope start to end lines up each box's z axis with the rope. Each box is
			// centred on the midpoint of its two points.
			transform.rotation = Quaternion.LookRotation(rope.endPosition - rope.startPosition);
			colliders[i].center = transform.InverseTransformPoint((FloatingWorldOrigin.origin.position + rope.ropeSegments[i].posNow + FloatingWorldOrigin.origin.position + rope.ropeSegments[i + 1].posNow) / 2);
			// Boxes are stretched by 1.8 so neighbouring boxes overlap at bends.
			float segmentLength = Vector3.Distance(rope.ropeSegments[i + 1].posNow, rope.ropeSegments[i].posNow) * lengthMultiplier;
			
			if (segmentLength < 0) {
				segmentLength = -segmentLength;
			}

			colliders[i].size = new Vector3(width, width, segmentLength);
		}

		if (attached) {
			Vector3 deltaPosition = playerInteract.playerMovement.Rigidbody.velocity * Time.fixedDeltaTime;
			Vector3 playerPosition = playerInteract.playerMovement.transform.localPosition + deltaPosition;
			Vector3 closestPoint = Vector3.Lerp(rope.ropeSegments[segmentCurrent].posNow, rope.ropeSegments[segmentNext].posNow, segmentInterpolant);
			float distance = Vector3.Distance(playerPosition, closestPoint);

			if (distance > rideDistance) {
				// Uses the same predictive pull as the harpoon but always at full strength. The
				// impulse moves the player back onto the rideDistance sphere within one step.
				Vector3 ropeForce = (playerPosition - closestPoint).normalized * rideDistance + closestPoint - playerInteract.playerMovement.transform.localPosition - deltaPosition;
				Vector3 force = playerInteract.playerMovement.Rigidbody.mass * (ropeForce / Time.fixedDeltaTime);
				
				playerInteract.playerMovement.Rigidbody.AddForce(force, ForceMode.Impulse);
			}
		}
	}

	void Update() {
		if (attached) {
			if (playerInteract.input.Movement.y != 0 || playerInteract.input.Movement.x != 0) {
				// With acceleration 5 and a 0.02 s frame, speed closes 10% of the gap to its
				// target each frame.
				speed = Mathf.Lerp(speed, moveSpeed, moveSpeedAcceleration * Time.deltaTime);
			} else {
				speed = Mathf.Lerp(speed, 0, moveSpeedAcceleration * Time.deltaTime);
			}
		} else {
			speed = Mathf.Lerp(speed, 0, moveSpeedAcceleration * Time.deltaTime);
		}

		if (direction != 0) {
			MoveAlongRope();
		}
	}

	public void MoveAlongRope() {
		int nextSegment = segmentCurrent + direction;
		// No motion happens when the next point would fall off either end.
		if (nextSegment < 0 || nextSegment >= rope.segments) {
			return;
		}

		// Adds speed * dt / SegmentLength of a segment per frame, for example 0.08 at speed 2,
		// length 0.5 and 0.02 s. The step is negative when direction points away from segmentNext.
		segmentInterpolant += 1f / (nextSegment == segmentNext ? rope.SegmentLength : -rope.SegmentLength) * speed * Time.deltaTime;

		if (segmentInterpolant > 1) {
			segmentInterpolant -= 1;
			segmentCurrent = nextSegment;
			segmentNext = nextSegment + direction;

			if (segmentNext >= rope.segments) {
				segmentNext = rope.segments - 1;
				segmentCurrent = segmentNext - 1;
				segmentInterpolant = 1;
			}
		} else if (segmentInterpolant < 0) {
			// Stepping back shifts the pair down one point. With current 3, next 4 and the
			// interpolant dropping below 0, the pair becomes current 2, next 3, with 1 added to
			// the interpolant.
			segmentInterpolant += 1;
			segmentNext = segmentCurrent;
			segmentCurrent -= 1;

			if (segmentCurrent < 0) {
				segmentCurrent = 0;
				segmentNext = 1;
				segmentInterpolant = 0;
			}
		}
	}

	void SetDirection() {
		Vector3 movement = playerInteract.playerLook.transform.forward * playerInteract.input.Movement.y + playerInteract.playerLook.transform.right * playerInteract.input.Movement.x;

		float newDirection = Vector3.Dot(movement.normalized, (rope.endPosition - rope.startPosition).normalized);
		// Any positive dot gives 1 (toward the rope end) and any negative dot gives -1. No input
		// gives 0 and keeps the previous direction.
		int actualDirection = newDirection > 0f ? Mathf.CeilToInt(newDirection) : Mathf.FloorToInt(newDirection);

		if (actualDirection != 0) {
			direction = actualDirection;
		}
	}

	public int ClosestSegment(Vector3 position) {
		int closest = 0;
		float distance = Vector3.Distance(rope.ropeSegments[0].posNow, position);

		for (int i = 0; i < rope.segments; i++) {
			float d = Vector3.Distance(rope.ropeSegments[i].posNow, position);

			if (d < distance) {
				distance = d;
				closest = i;
			}
		}

		return closest;
	}

	public void JumpOffRope() {
		playerInteract.playerMovement.Rigidbody.AddForce(Vector3.up * playerInteract.playerMovement.jumpSpeed, ForceMode.Impulse);
		playerInteract.currentInspectable = null;
		EndInteract(playerInteract);
	}

	public void BeginInteract(PlayerInteract playerInteract) {
		this.playerInteract = playerInteract;
		playerInteract.RequestRaycast(StartGrapple);
	}

	public void EndInteract(PlayerInteract playerInteract) {
		attached = false;
		// Undoes the lock and the subscriptions that StartGrapple added.
		playerInteract.InteractionLockRequests--;
		playerInteract.input.JumpPressed -= JumpOffRope;
		playerInteract.input.OnMovementChanged -= SetDirection;
	}

	public void StartGrapple(bool successful, RaycastHit hit) {
		if (successful) {
			direction = 0;
			speed = 0;
			// The hit point is in world space, so the origin is subtracted to match the rope point
			// positions.
			segmentCurrent = ClosestSegment(hit.point - FloatingWorldOrigin.origin.position);
			segmentNext = segmentCurrent + 1;

			// At the last point, the pair runs backward to the previous point.
			if (segmentNext >= rope.segments) {
				segmentNext = segmentCurrent - 1;
			}

			attached = true;
			playerInteract.InteractionLockRequests++;
			playerInteract.input.JumpPressed += JumpOffRope;
			playerInteract.input.OnMovementChanged += SetDirection;
		} else {
			playerInteract.currentInspectable = null;
		}
	}

    public string GetTitleText() {
        return titleText;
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
