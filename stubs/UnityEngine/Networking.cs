// Stand-in of the Unity engine: UNet networking.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }

        public void Write(byte value) { writer.Write(value); }
        public void Write(bool value) { writer.Write(value); }
        public void Write(short value) { writer.Write(value); }
        public void Write(ushort value) { writer.Write(value); }
        public void Write(int value) { writer.Write(value); }
        public void Write(uint value) { writer.Write(value); }
        public void Write(float value) { writer.Write(value); }
        /// <summary>
        /// Null is written as an empty string, as in UNet, but the length prefix here is
        /// BinaryWriter's 7-bit byte count where UNet writes a ushort. UNet's limit on string
        /// length is not checked here.
        /// </summary>
        public void Write(string value) { writer.Write(value ?? ""); }
        public void Write(Vector3 value) { writer.Write(value.x); writer.Write(value.y); writer.Write(value.z); }
        /// <summary>
        /// Packs with .NET's 7-bit encoding instead of UNet's own packed format, so the bytes match
        /// UNet's only for values below 128: for 200, UNet writes the single byte 200, while this
        /// writes 0xC8 0x01.
        /// </summary>
        public void WritePackedUInt32(uint value) { writer.Write7BitEncodedInt((int)value); }

        public byte[] ToArray()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public byte ReadByte() { return reader.ReadByte(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public short ReadInt16() { return reader.ReadInt16(); }
        public ushort ReadUInt16() { return reader.ReadUInt16(); }
        public int ReadInt32() { return reader.ReadInt32(); }
        public uint ReadUInt32() { return reader.ReadUInt32(); }
        public float ReadSingle() { return reader.ReadSingle(); }
        public string ReadString() { return reader.ReadString(); }
        public Vector3 ReadVector3() { return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }
        public uint ReadPackedUInt32() { return (uint)reader.Read7BitEncodedInt(); }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }

        public uint Value { get; }

        public override string ToString() { return Value.ToString(); }
    }

    // One end of a link. A TCP link's frames are [ushort payload length][short msgType][payload];
    // the host's local client and its server are a pair of peers that hand messages to each other.
    public class NetworkConnection
    {
        public int connectionId;
        public bool isReady;
        public string address;
        internal readonly ConcurrentQueue<(short type, byte[] data)> inbox = new ConcurrentQueue<(short, byte[])>();
        internal NetworkConnection peer;
        internal TcpClient tcp;
        internal NetworkStream stream;
        internal volatile bool open, closed;
        internal bool announced;

        public virtual bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            return Send(msgType, writer.ToArray());
        }

        internal bool Send(short msgType, byte[] data)
        {
            if (closed) return false;
            if (peer != null)
            {
                peer.inbox.Enqueue((msgType, data));
                return true;
            }
            if (!open) return false;
            if (data.Length > ushort.MaxValue)
            {
                Debug.LogError("Message " + msgType + " is too long to send: " + data.Length + " bytes");
                return false;
            }
            var frame = new byte[data.Length + 4];
            BinaryPrimitives.WriteUInt16LittleEndian(frame, (ushort)data.Length);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(2), msgType);
            data.CopyTo(frame, 4);
            try
            {
                stream.Write(frame);
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        internal void Read()
        {
            var header = new byte[4];
            try
            {
                while (true)
                {
                    stream.ReadExactly(header);
                    var data = new byte[BinaryPrimitives.ReadUInt16LittleEndian(header)];
                    stream.ReadExactly(data);
                    inbox.Enqueue((BinaryPrimitives.ReadInt16LittleEndian(header.AsSpan(2)), data));
                }
            }
            catch (Exception) { }
            closed = true;
        }

        internal void Close()
        {
            closed = true;
            tcp?.Close();
            if (peer != null) peer.closed = true;
        }

        public override string ToString() { return "connection " + connectionId + " (" + address + ")"; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal uint dirtyBits;

        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public NetworkInstanceId netId { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }

        public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }

        public virtual void OnStartLocalPlayer() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        // The weaver (stubs/Weaver) starts every [Command] and [ClientRpc] method with
        // "if (NetworkBehaviour.SendCommand/SendRpc(this, name, arguments)) return;".
        static (NetworkBehaviour target, string method) received;

        // A Command runs on the server; called on a client it is sent to the server's copy of the object.
        public static bool SendCommand(NetworkBehaviour target, string method, object[] args)
        {
            if (target.isServer) return false;
            if (target.connectionToServer == null) Debug.LogError("Command " + method + " called with no client running");
            else target.connectionToServer.Send(NetworkServer.CommandMsg, Call(target, method, args));
            return true;
        }

        // A ClientRpc called on the server is sent to each remote client's copy and runs on the host's own.
        public static bool SendRpc(NetworkBehaviour target, string method, object[] args)
        {
            if (received == (target, method))
            {
                received = default;
                return false;
            }
            if (!target.isServer)
            {
                Debug.LogError("ClientRpc " + method + " called on a client");
                return true;
            }
            NetworkServer.SendToRemotes(NetworkServer.RpcMsg, Call(target, method, args));
            return !target.isClient;
        }

        static byte[] Call(NetworkBehaviour target, string method, object[] args)
        {
            var writer = new NetworkWriter();
            writer.WritePackedUInt32(target.netId.Value);
            writer.WritePackedUInt32((uint)Array.IndexOf(target.GetComponents<NetworkBehaviour>(), target));
            writer.Write(method);
            // Arguments are written only as short, Vector3 or an Int32 from Convert.ToInt32, and
            // Run reads any other parameter type back through Enum.ToObject. UNet's weaver
            // serializes many more argument types, such as strings and floats.
            foreach (object arg in args)
            {
                if (arg is short value) writer.Write(value);
                else if (arg is Vector3 vector) writer.Write(vector);
                else writer.Write(Convert.ToInt32(arg));
            }
            return writer.ToArray();
        }

        // Runs a call that Call wrote (after its netId) on the receiver's copy of the object.
        internal static void Run(GameObject go, NetworkReader reader)
        {
            NetworkBehaviour target = go.GetComponents<NetworkBehaviour>()[reader.ReadPackedUInt32()];
            MethodInfo method = target.GetType().GetMethod(reader.ReadString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] args = Array.ConvertAll(method.GetParameters(), p => p.ParameterType == typeof(short) ? reader.ReadInt16()
                : p.ParameterType == typeof(Vector3) ? reader.ReadVector3() : Enum.ToObject(p.ParameterType, reader.ReadInt32()));
            received = (target, method.Name);
            method.Invoke(target, args);
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage() { }
        public IntegerMessage(int v) { value = v; }

        public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)value); }
        public override void Deserialize(NetworkReader reader) { value = (int)reader.ReadPackedUInt32(); }
    }

    public class EmptyMessage : MessageBase { }
}
