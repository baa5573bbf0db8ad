/*
 * Each public method instantiates one part prefab at spawnPosition; the wood cube and wood engine
 * also get an upward push of spawnUpForce on their Rigidbody, so their prefabs need that
 * component.
 */
using UnityEngine;


public class SpawnShipParts : Inspectable
{
    public Transform spawnPosition;
    public float spawnUpForce;

    [Space(20)]
    public GameObject woodCube;
    public GameObject woodEngine;
    public GameObject gravityCore;
    public GameObject harpoon;
    public GameObject respawnStation;
    public GameObject spyglass;
    public GameObject wing;

    public void SpawnWoodCube()
    {
        // Integer Random.Range(0, 4) returns 0 to 3, so each axis gets 0, 90, 180 or 270 degrees.
        GameObject newCube = Instantiate(woodCube, spawnPosition.position, Quaternion.Euler(new Vector3(UnityEngine.Random.Range(0, 4),
            UnityEngine.Random.Range(0, 4), UnityEngine.Random.Range(0, 4)) * 90f));
        // The default ForceMode.Force is applied in a single call, acting as one physics step's
        // push.
        newCube.GetComponent<Rigidbody>().AddForce(Vector3.up * spawnUpForce);
    }

    public void SpawnWoodEngine()
    {
        GameObject newEngine = Instantiate(woodEngine, spawnPosition.position, Quaternion.identity);
        newEngine.GetComponent<Rigidbody>().AddForce(Vector3.up * spawnUpForce);
    }

    public void SpawnGravityCore()
    {
        Instantiate(gravityCore, spawnPosition.position, Quaternion.identity);
    }

    public void SpawnHarpoon()
    {
        Instantiate(harpoon, spawnPosition.position, Quaternion.identity);
    }

    public void SpawnRespawnStation()
    {
        Instantiate(respawnStation, spawnPosition.position, Quaternion.identity);
    }

    public void SpawnSpyglass()
    {
        Instantiate(spyglass, spawnPosition.position, Quaternion.identity);
    }

    public void SpawnWing()
    {
        Instantiate(wing, spawnPosition.position, Quaternion.identity);
    }
}
