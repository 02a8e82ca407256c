// Stand-in of the Unity engine: UNet networking.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        internal static readonly List<NetworkClient> all = new List<NetworkClient>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        readonly Dictionary<uint, GameObject> objects = new Dictionary<uint, GameObject>();
        internal NetworkManager manager;

        public NetworkClient()
        {
            handlers[NetworkServer.SpawnMsg] = Spawn;
            handlers[NetworkServer.StateMsg] = ReadState;
            handlers[NetworkServer.DestroyMsg] = Unspawn;
            handlers[NetworkServer.RpcMsg] = netMsg =>
            {
                if (objects.TryGetValue(netMsg.reader.ReadPackedUInt32(), out GameObject go) && go != null) NetworkBehaviour.Run(go, netMsg.reader);
            };
        }

        public NetworkConnection connection { get; private set; }
        public bool isConnected { get; private set; }

        public void Connect(string address, int port)
        {
            // Connects over a plain TCP socket on its own background thread, where UNet's
            // transport runs over UDP.
            var conn = connection = new NetworkConnection { address = address, tcp = new TcpClient() };
            all.Add(this);
            new Thread(() =>
            {
                try
                {
                    conn.tcp.Connect(address, port);
                    conn.tcp.NoDelay = true;
                    conn.stream = conn.tcp.GetStream();
                    conn.open = true;
                }
                catch (Exception)
                {
                    conn.closed = true;
                    return;
                }
                conn.Read();
            }) { IsBackground = true }.Start();
        }

        internal void ConnectLocal()
        {
            connection = new NetworkConnection { address = "localhost", open = true };
            connection.peer = new NetworkConnection { address = "localhost", open = true, peer = connection };
            NetworkServer.AddConnection(connection.peer);
            all.Add(this);
            isConnected = true;
        }

        public bool Send(short msgType, MessageBase msg) { return isConnected && connection.Send(msgType, msg); }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

        public void Disconnect()
        {
            if (!all.Remove(this)) return;
            isConnected = false;
            connection.Close();
            DestroyObjects();
        }

        void DestroyObjects()
        {
            foreach (GameObject go in objects.Values) Object.Destroy(go);
            objects.Clear();
        }

        internal void Pump()
        {
            NetworkConnection conn = connection;
            bool closed = conn.closed;
            if (conn.open && !conn.announced)
            {
                conn.announced = isConnected = true;
                NetworkServer.Dispatch(handlers, NetworkServer.ConnectMsg, conn, Array.Empty<byte>());
            }
            while (all.Contains(this) && conn.inbox.TryDequeue(out var msg)) NetworkServer.Dispatch(handlers, msg.type, conn, msg.data);
            if (closed && all.Remove(this))
            {
                isConnected = false;
                DestroyObjects();
                NetworkServer.Dispatch(handlers, NetworkServer.DisconnectMsg, conn, Array.Empty<byte>());
            }
        }

        void Spawn(NetworkMessage netMsg)
        {
            uint id = netMsg.reader.ReadPackedUInt32();
            bool owner = netMsg.reader.ReadBoolean();
            NetworkManager source = manager != null ? manager : NetworkManager.singleton;
            if (source == null || source.playerPrefab == null)
            {
                Debug.LogError("NetworkClient has no playerPrefab to spawn object " + id);
                return;
            }
            // Every spawned object is made from playerPrefab; UNet instead looks up the prefab the
            // server names by asset id among the client's registered prefabs.
            GameObject go = Object.Instantiate(source.playerPrefab);
            objects[id] = go;
            NetworkBehaviour[] behaviours = go.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours)
            {
                b.netId = new NetworkInstanceId(id);
                b.isClient = true;
                b.isLocalPlayer = owner;
                b.connectionToServer = connection;
            }
            foreach (NetworkBehaviour b in behaviours) b.OnDeserialize(netMsg.reader, true);
            if (owner)
                foreach (NetworkBehaviour b in behaviours) b.OnStartLocalPlayer();
        }

        void ReadState(NetworkMessage netMsg)
        {
            uint id = netMsg.reader.ReadPackedUInt32();
            int index = (int)netMsg.reader.ReadPackedUInt32();
            if (objects.TryGetValue(id, out GameObject go) && go != null) go.GetComponents<NetworkBehaviour>()[index].OnDeserialize(netMsg.reader, false);
        }

        void Unspawn(NetworkMessage netMsg)
        {
            if (objects.Remove(netMsg.reader.ReadPackedUInt32(), out GameObject go)) Object.Destroy(go);
        }
    }
}
