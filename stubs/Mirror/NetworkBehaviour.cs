// Stand-in for Mirror's NetworkBehaviour: no networking, one local player that the host marks once it has woken, as Mirror's spawn does.
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public static GameObject localPlayer;

        public bool isLocalPlayer => ReferenceEquals(gameObject, localPlayer);

        public virtual void OnStartLocalPlayer() { }

        // the host's spawn of its player: marked local after Awake and OnEnable, then each behaviour told
        public static void StartLocalPlayer(GameObject player)
        {
            localPlayer = player;
            foreach (var behaviour in player.GetComponents<NetworkBehaviour>()) behaviour.OnStartLocalPlayer();
        }
    }
}
