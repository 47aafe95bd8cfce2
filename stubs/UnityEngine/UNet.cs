// Stand-in for Unity's UNet high-level networking (UnityEngine.Networking): NetworkBehaviour and
// the NetworkWriter / NetworkReader its state is serialized with. There is no network session
// here: whoever spawns the player objects sets isLocalPlayer.
using System.IO;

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

    /// <summary>Little-endian, as UNet's writer.</summary>
    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public void Write(int value) { writer.Write(value); }
        public void Write(bool value) { writer.Write(value); }
        public byte[] ToArray() { return stream.ToArray(); }
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public int ReadInt32() { return reader.ReadInt32(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
    }
}
