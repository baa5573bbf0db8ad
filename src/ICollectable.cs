/*
 * An object a player can collect and then try placing.
 */
using UnityEngine;

public interface ICollectable
{
    void Collect(Transform player, PlayerInteract playerInteract);
    bool Place();
}
