/*
 * Watches the player's height relative to the floating world origin. Once it drops below
 * deathHeight, time is frozen, the death canvas is shown and the cursor is freed. The dead flag
 * stops repeated triggering until a respawn method moves the player, restores time and relocks the
 * cursor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerDeath : MonoBehaviour
{
    public Transform player;
    private PlayerInteract playerInteract;
    public float deathHeight;

    private bool dead;
    public GameObject deathCanvas;
    public GameObject respawnStationButton;
    public Vector3 startRespawnPoint;

    public GameObject partSpawner;

    private void Awake()
    {
        playerInteract = player.GetComponent<PlayerInteract>();
    }

    void Update()
    {
        if (dead) return;
        
        // Measured against FloatingWorldOrigin.origin, so the death height moves with origin
        // shifts.
        if (player.position.y - FloatingWorldOrigin.origin.position.y < deathHeight)
        {
            InitiateDeath();
        }
        
    }

    public void InitiateDeath()
    {
        dead = true;
        Time.timeScale = 0;
        deathCanvas.SetActive(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // The station option is shown only when a respawn station is set, using Unity's
        // object-to-bool conversion.
        respawnStationButton.SetActive(playerInteract.respawnStation);
    }

    public void RespawnAtRespawnStation()
    {
        // The station's local respawnPoint is converted to world space and then assigned as the
        // player's local position.
        player.localPosition = playerInteract.respawnStation.transform.TransformPoint(playerInteract.respawnStation.respawnPoint);
        Time.timeScale = 1;
        dead = false;
        deathCanvas.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void RespawnAtStart()
    {
        player.localPosition = startRespawnPoint;
        Time.timeScale = 1;
        dead = false;
        deathCanvas.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Every respawn at the start spawns a new partSpawner 5 units above the start point.
        Instantiate(partSpawner, startRespawnPoint + Vector3.up * 5, Quaternion.identity);
    }
}
