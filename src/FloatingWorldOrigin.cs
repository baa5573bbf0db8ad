/*
 * Keeps the host player near the world origin by shifting this object 999 units back toward zero
 * on x or z whenever the player goes past plus or minus 999. The shift is recorded in originDelta
 * and announced through OnOriginMoved. The height axis is never shifted.
 */
using System;
using UnityEngine;

public class FloatingWorldOrigin : MonoBehaviour
{
	private const int maxDistance = 999;

	public Transform hostPlayer;

	/// <summary>
	/// The static field is set in Awake, so when several instances exist, the last one to wake is
	/// the one stored.
	/// </summary>
	public static Transform origin;
	public static Action OnOriginMoved;
	public static Vector3 originDelta;

	private void Awake()
	{
		origin = transform;
	}

	private void Update()
	{
		// Reset every frame, so listeners see a non-zero delta only during the frame of a shift.
		originDelta = Vector3.zero;
		Vector3 playerPosition = hostPlayer.position;
		Vector3 myPosition = transform.position;
		//Move beyond threshold check
		if (playerPosition.x > maxDistance)
		{
			// A player at x = 1000 moves this object's x down by 999; an x of exactly 999 does not
			// trigger a shift.
			myPosition.x -= maxDistance;
			originDelta.x -= maxDistance;
		}
		else if (playerPosition.x < -maxDistance)
		{
			myPosition.x += maxDistance;
			originDelta.x += maxDistance;
		}

		if (playerPosition.z > maxDistance)
		{
			myPosition.z -= maxDistance;
			originDelta.z -= maxDistance;
		}
		else if (playerPosition.z < -maxDistance)
		{
			myPosition.z += maxDistance;
			originDelta.z += maxDistance;
		}

		//Shift origins
		if (myPosition != transform.position)
		{
			transform.position = myPosition;
			OnOriginMoved?.Invoke();
		}
	}
}
