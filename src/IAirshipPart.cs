/*
 * What AirshipGroup needs to reparent, weigh and strip a part.
 */
using UnityEngine;

public interface IAirshipPart
{
    AirshipGroup AirshipGroup { get; set; }
    Rigidbody Rigidbody { get; set; }
    Transform transform { get; }
    int GetMass();
    void SetRigidbodyValues();
}
