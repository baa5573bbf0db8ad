/*
 * Interacting makes this station the player's respawn station and switches off the previous
 * station's marker. Only the active station spins its marker, at rotateSpeed degrees per second.
 */
using UnityEngine;

public class RespawnStation : AirshipPart, IInteractable {
	public GameObject activeRenderer;

	public Vector3 respawnPoint;

	public float rotateSpeed;

	[HideInInspector]
	public bool isActive;

	public void Interact(PlayerInteract playerInteract) {
		if (playerInteract.respawnStation) {
			playerInteract.respawnStation.activeRenderer.SetActive(false);
			playerInteract.respawnStation.isActive = false;
		}
		playerInteract.respawnStation = this;
		playerInteract.respawnStation.isActive = true;
		playerInteract.respawnStation.activeRenderer.SetActive(true);
	}

	protected override void Update() {
		base.Update();

		if (isActive) {
			activeRenderer.transform.Rotate(0, rotateSpeed * Time.deltaTime, 0);
		}
	}
}
