/*
 * Each physics step publishes windDirection scaled by windForce in the static wind vector.
 */
using UnityEngine;

public class Wind : MonoBehaviour
{
    public static Vector3 wind;

    public Vector3 windDirection;
    public float windForce;

    private void FixedUpdate()
    {
        wind = windDirection * windForce;
    }
}
