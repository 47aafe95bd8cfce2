// Stand-in for Unity's UNet high-level networking (UnityEngine.Networking): NetworkBehaviour.
// There is no network session here: whoever spawns the player objects sets isLocalPlayer.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>Whether this object is the local client's player; set by whoever spawns it.</summary>
        public bool isLocalPlayer { get; set; }
    }
}
