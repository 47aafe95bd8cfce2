// Stand-in for Unity's UNet high-level networking (UnityEngine.Networking): NetworkBehaviour and
// the (empty) NetworkWriter / NetworkReader of its serialization hooks. There is no network
// session here: whoever spawns the player objects sets isLocalPlayer.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>Whether this object is the local client's player; set by whoever spawns it.</summary>
        public bool isLocalPlayer { get; set; }

        /// <summary>Writes the state to send; true if anything was written.</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkWriter { }

    public class NetworkReader { }
}
