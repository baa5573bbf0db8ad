/*
 * Turns a mounted part, such as a gun or spyglass, to follow mouse input while a player inspects
 * it. BeginInteract stores the player and sets the inspecting flag. While the flag is set, Update
 * calls RotateGun each frame: it builds yaw and pitch offsets, points the camera focus at once,
 * and eases the two rotator transforms after it so the mount trails the view. ResetRotation later
 * eases the mount back to its stored default. BeginInteract also stops any reset that is still running
 * when a new inspection begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotatingInspectable : AirshipPart, IInspectable
{
	protected PlayerInteract focusedPlayerInteract;
	protected bool inspecting;

	[Space(20)]
	public float rotateSpeed = 5f;
	public float sensitivityMultiplier = 1f;
	public float minYAngle = -65f, maxYAngle = 50f;
	public bool constrainYAngle = true;
	public float minXAngle = -100f, maxXAngle = 100f;

	[Space(20)]
	public Transform cameraFocus;
	public Transform horizontalRotator;
	public Transform verticalRotator;

	private Vector3 defaultRotation;
	private Vector3 defaultPosition;
	/// <summary>
	/// Accumulated yaw (x) and pitch (y) offsets in degrees from the focus point's default angles.
	/// They persist between inspections until ResetRotation zeroes them.
	/// </summary>
	private float x, y;

	const float resetRotateSpeed = 2f;
	IEnumerator resetRotationCoroutine;

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor, filling in default
	/// prompt texts and their line counts.
	/// </summary>
	void Reset()
	{
		interactionTextLeft = "Pick Up\nMount";
		interactionTextRight = " <i>0<#A37DE7>1</color>2</i>\n E";

		interactionTextLeftCollected = "Place\nRotate\nMove\nCrosshair";
		interactionTextRightCollected = " <i>0<#A37DE7>1</color>2</i>\n R + <i>012</i>\n <i>01<#A37DE7>2</color></i>";

		interactionTextLines = 2;
		interactionTextLinesCollected = 3;
	}

	protected override void Awake()
	{
		base.Awake();

		defaultRotation = cameraFocus.localEulerAngles;
		// The focus position is stored in the vertical rotator's local space, so later frames can
		// place the camera at the same spot relative to the moving barrel.
		defaultPosition = verticalRotator.InverseTransformPoint(cameraFocus.position);

	}

	public virtual void BeginInteract(PlayerInteract playerInteract)
	{
		// A reset still in progress would otherwise keep driving the rotators against the player's
		// input.
		if (resetRotationCoroutine != null)
		{
			StopCoroutine(resetRotationCoroutine);
			resetRotationCoroutine = null;
		}

		focusedPlayerInteract = playerInteract;
		playerInteract.playerLook.FocusOnObject(cameraFocus);

		// This counter goes up here and down in EndInteract, so each begin must be matched by one
		// end.
		focusedPlayerInteract.InteractionLockRequests++;
		playerInteract.crosshair.gameObject.SetActive(false);
		inspecting = true;

	}

	public virtual void EndInteract(PlayerInteract playerInteract)
	{
		inspecting = false;

		focusedPlayerInteract.crosshair.gameObject.SetActive(true);
		focusedPlayerInteract.playerLook.EndFocusOnObject();

		focusedPlayerInteract.InteractionLockRequests--;
	}

	protected override void Update()
	{
		base.Update();

		if (inspecting)
		{
			RotateGun();
		}
	}

	protected virtual void RotateGun()
	{
		x += PlayerLook.ClampAngle(focusedPlayerInteract.playerLook.input.MouseDelta.x * focusedPlayerInteract.playerLook.lookSensitivity * sensitivityMultiplier);
		y -= PlayerLook.ClampAngle(focusedPlayerInteract.playerLook.input.MouseDelta.y * focusedPlayerInteract.playerLook.lookSensitivity * sensitivityMultiplier);

		// Pitch is always clamped; with the defaults it stays between -65 and 50 degrees.
		if (y > maxYAngle)
			y = maxYAngle;
		else if (y < minYAngle)
			y = minYAngle;

		// The flag named for Y gates the clamp on x (yaw), for example between -100 and 100.
		if (constrainYAngle)
		{
			if (x > maxXAngle)
				x = maxXAngle;
			else if (x < minXAngle)
				x = minXAngle;
		}

		// The focus snaps to the new angle immediately, while the rotators below only move part of
		// the way toward it each frame.
		cameraFocus.localRotation = Quaternion.Euler(defaultRotation.x + y, defaultRotation.y + x, 0);

		// The yaw target is taken relative to this part's own rotation, so the mount follows the
		// ship as it turns. Lerping by rotateSpeed times deltaTime closes about 8% of the gap per
		// frame at 60 fps with the default speed of 5.
		horizontalRotator.rotation = Quaternion.Lerp(horizontalRotator.rotation, transform.rotation * Quaternion.Euler(0f, cameraFocus.localEulerAngles.y, 0f), rotateSpeed * Time.deltaTime);
		verticalRotator.localRotation = Quaternion.Lerp(verticalRotator.localRotation, Quaternion.Euler(cameraFocus.localEulerAngles.x, 0f, 0f), rotateSpeed * Time.deltaTime);
		// The camera is moved back to its stored offset on the vertical rotator so it rides along
		// with the barrel's pivot.
		cameraFocus.position = verticalRotator.TransformPoint(defaultPosition);
	}

	public void ResetRotation()
	{
		resetRotationCoroutine = ResetRotationCoroutine();
		StartCoroutine(resetRotationCoroutine);
	}

	private IEnumerator ResetRotationCoroutine()
	{
		// The offsets are zeroed and the focus is snapped first, so the loop below only has to
		// ease the rotators toward that default.
		x = 0;
		y = 0;

		Quaternion horizontalRotation = horizontalRotator.rotation;
		Quaternion verticalRotation = verticalRotator.localRotation;

		cameraFocus.localRotation = Quaternion.Euler(defaultRotation.x + y, defaultRotation.y + x, 0);
		cameraFocus.position = verticalRotator.TransformPoint(defaultPosition);

		float time = 0;
		// time rises by resetRotateSpeed per second, so the reset takes about 0.5 s. The rotators
		// blend from their starting poses using an ease-out cubic curve.
		while (time < 1f)
		{
			time += resetRotateSpeed * Time.deltaTime;

			horizontalRotator.rotation = Quaternion.Lerp(horizontalRotation, transform.rotation * Quaternion.Euler(0f, cameraFocus.localEulerAngles.y, 0f), 
				EaseFunctions.EaseOutCubic(time));
			verticalRotator.localRotation = Quaternion.Lerp(verticalRotation, Quaternion.Euler(cameraFocus.localEulerAngles.x, 0f, 0f), 
				EaseFunctions.EaseOutCubic(time));

			yield return null;
		}

		resetRotationCoroutine = null;
	}
}
