/*
 * Hands the camera to a fixed focus point while an object is inspected, and frees the cursor for
 * that time. BeginInteract and EndInteract must come in pairs so that the interaction lock count
 * returns to its starting value.
 */
using UnityEngine;

public class Inspectable : MonoBehaviour, IInspectable
{
	public Transform cameraFocus;

	public void BeginInteract(PlayerInteract playerInteract)
	{
		playerInteract.playerLook.FocusOnObject(cameraFocus);

		playerInteract.InteractionLockRequests++;
		playerInteract.crosshair.gameObject.SetActive(false);
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void EndInteract(PlayerInteract playerInteract)
	{
		playerInteract.playerLook.EndFocusOnObject();

		playerInteract.InteractionLockRequests--;
		playerInteract.crosshair.gameObject.SetActive(true);
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}
}
