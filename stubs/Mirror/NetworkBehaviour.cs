// Stand-in for Mirror's NetworkBehaviour: no networking, one local player that the host names before it wakes.
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public static GameObject localPlayer;

        public bool isLocalPlayer => ReferenceEquals(gameObject, localPlayer);
    }
}
