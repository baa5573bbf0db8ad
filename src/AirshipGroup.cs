/*
 * Joins airship parts under one Rigidbody on a new GameObject, whose mass tracks the sum of the
 * parts' masses but never drops below 1. CreateGroup places the group under the floating origin at
 * the first part's pose and adds that part; AddPart reparents a part, destroys its own Rigidbody
 * and switches gravity off for floating or gravity-core parts. RemovePart only subtracts mass and
 * leaves the part's parent and AirshipGroup reference as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirshipGroup : MonoBehaviour
{
    public Rigidbody rigidbody;
    public int mass;
    public List<IAirshipPart> parts = new List<IAirshipPart>();
    public bool allowPlacing = true;
    public bool neverUseGravity;

    private void Awake()
    {
        // Keeps an existing Rigidbody unchanged; only a newly added one gets drag 1 and angular
        // drag 2.
        if (!TryGetComponent(out rigidbody))
        {
            rigidbody = gameObject.AddComponent<Rigidbody>();
            rigidbody.drag = 1;
            rigidbody.angularDrag = 2;
        }
    }

    public static AirshipGroup CreateGroup(IAirshipPart part)
    {
        GameObject groupObject = new GameObject("Airship Group");
        groupObject.transform.SetParent(FloatingWorldOrigin.origin);
        groupObject.transform.SetPositionAndRotation(part.transform.position, part.transform.rotation);
        AirshipGroup group = groupObject.AddComponent<AirshipGroup>();
        group.AddPart(part);
        return group;
    }

    public void AddPart(IAirshipPart part)
    {
        part.transform.SetParent(transform);
        if (part.Rigidbody)
        {
            Destroy(part.Rigidbody);
            part.Rigidbody = null;
        }
        if (part is FloatingRigidbody)
        {
            // The flag stays set even after the floating part is removed, so later parts cannot
            // turn gravity back on.
            neverUseGravity = true;
            rigidbody.useGravity = false;
        }
        else if (part is GravityCore && !neverUseGravity)
        {
            rigidbody.useGravity = false;
        }
        part.AirshipGroup = this;
        // A part added twice is reparented again but its mass is counted once.
        if (!parts.Contains(part))
        {
            parts.Add(part);
            mass += part.GetMass();
        }
        rigidbody.mass = Mathf.Max(mass, 1);
    }

    public void RemovePart(IAirshipPart part)
    {
        if (parts.Remove(part))
        {
            mass -= part.GetMass();
        }
        rigidbody.mass = Mathf.Max(mass, 1);
    }
}
