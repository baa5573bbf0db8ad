/*
 * Lets a plain physics object take part in airship groups without the pick-up behaviour. Its
 * hidden mass and drag values are copied onto the assigned Rigidbody by SetRigidbodyValues, and
 * while grouped, GetRigidbody returns the group's body instead.
 */
using UnityEngine;

public class FloatingRigidbody : MonoBehaviour, IAirshipPart
{
    public AirshipGroup AirshipGroup { get; set; }
    public Rigidbody Rigidbody { get; set; }
    [HideInInspector] public int mass;
    [HideInInspector] public float drag;
    [HideInInspector] public float angularDrag;
    public int GetMass()
    {
        return mass;
    }
    public void SetRigidbodyValues()
    {
        Rigidbody.mass = mass;
        Rigidbody.drag = drag;
        Rigidbody.angularDrag = angularDrag;
    }

    public Rigidbody GetRigidbody()
    {
        if (!AirshipGroup)
        {
            return Rigidbody;
        }
        return AirshipGroup.rigidbody;
    }

    Transform IAirshipPart.transform => transform;
}
