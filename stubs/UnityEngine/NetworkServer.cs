// Stand-in of the Unity engine: UNet networking.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// The system message types are negative, so user types from 0 up never clash with them;
        /// UNet instead reserves its system types up to MsgType.Highest.
        /// </summary>
        internal const short ConnectMsg = -1, DisconnectMsg = -2, AddPlayerMsg = -3, SpawnMsg = -4, StateMsg = -5, DestroyMsg = -6, CommandMsg = -7, RpcMsg = -8;
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static readonly ConcurrentQueue<NetworkConnection> accepted = new ConcurrentQueue<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<uint, (GameObject go, NetworkConnection owner)> spawned = new Dictionary<uint, (GameObject, NetworkConnection)>();
        static TcpListener listener;
        static int lastConnectionId;
        static uint lastNetId;

        public static bool active { get; private set; }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return conns.AsReadOnly(); } }

        public static bool Listen(int port)
        {
            try
            {
                // Listens over TCP, where UNet's transport runs over UDP.
                listener = TcpListener.Create(port);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer cannot listen on port " + port + ": " + e.Message);
                return false;
            }
            TcpListener current = listener;
            new Thread(() => Accept(current)) { IsBackground = true }.Start();
            lastConnectionId = 0;
            lastNetId = 0;
            handlers[CommandMsg] = netMsg =>
            {
                if (spawned.TryGetValue(netMsg.reader.ReadPackedUInt32(), out var player) && player.go != null) NetworkBehaviour.Run(player.go, netMsg.reader);
            };
            active = true;
            return true;
        }

        static void Accept(TcpListener from)
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = from.AcceptTcpClient();
                    tcp.NoDelay = true;
                    var conn = new NetworkConnection { tcp = tcp, stream = tcp.GetStream(), open = true, address = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString() };
                    new Thread(conn.Read) { IsBackground = true }.Start();
                    accepted.Enqueue(conn);
                }
            }
            catch (Exception) { }
        }

        internal static void AddConnection(NetworkConnection conn)
        {
            if (conn.peer != null) conns.Insert(0, conn);
            else
            {
                conn.connectionId = ++lastConnectionId;
                conns.Add(conn);
            }
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool sent = true;
            foreach (NetworkConnection conn in conns) sent &= conn.Send(msgType, msg);
            return sent;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = conns.Find(c => c.connectionId == connectionId);
            if (conn == null) Debug.LogError("NetworkServer.SendToClient: there is no connection " + connectionId);
            else conn.Send(msgType, msg);
        }

        public static void Shutdown()
        {
            active = false;
            listener?.Stop();
            listener = null;
            foreach (NetworkConnection conn in conns) conn.Close();
            conns.Clear();
            handlers.Clear();
            foreach (var player in spawned.Values) Object.Destroy(player.go);
            spawned.Clear();
        }

        // The server's player for a connection: one object, spawned on every remote client; the host's
        // local client shares the server's objects.
        internal static void SpawnPlayer(GameObject prefab, NetworkConnection owner)
        {
            if (prefab == null)
            {
                Debug.LogError("NetworkManager has no playerPrefab");
                return;
            }
            GameObject go = Object.Instantiate(prefab);
            uint id = ++lastNetId;
            bool host = conns.Count > 0 && conns[0].peer != null;
            NetworkBehaviour[] behaviours = go.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours)
            {
                b.netId = new NetworkInstanceId(id);
                b.isServer = true;
                b.isClient = host;
                b.isLocalPlayer = owner.peer != null;
                b.connectionToClient = owner;
                b.connectionToServer = host ? conns[0].peer : null;
            }
            spawned[id] = (go, owner);
            foreach (NetworkConnection conn in conns)
                if (conn.peer == null && conn.announced) conn.Send(SpawnMsg, SpawnData(id, go, conn == owner));
            if (owner.peer != null)
                foreach (NetworkBehaviour b in behaviours) b.OnStartLocalPlayer();
        }

        static byte[] SpawnData(uint id, GameObject go, bool owner)
        {
            var writer = new NetworkWriter();
            writer.WritePackedUInt32(id);
            writer.Write(owner);
            foreach (NetworkBehaviour b in go.GetComponents<NetworkBehaviour>()) b.OnSerialize(writer, true);
            return writer.ToArray();
        }

        internal static void SendToRemotes(short msgType, byte[] data)
        {
            foreach (NetworkConnection conn in conns) if (conn.peer == null) conn.Send(msgType, data);
        }

        static void DestroyPlayers(NetworkConnection owner)
        {
            foreach (var pair in new List<KeyValuePair<uint, (GameObject go, NetworkConnection owner)>>(spawned))
            {
                if (pair.Value.owner != owner) continue;
                spawned.Remove(pair.Key);
                Object.Destroy(pair.Value.go);
                var writer = new NetworkWriter();
                writer.WritePackedUInt32(pair.Key);
                SendToRemotes(DestroyMsg, writer.ToArray());
            }
        }

        static void SendState()
        {
            foreach (var pair in spawned)
            {
                if (pair.Value.go == null) continue;
                NetworkBehaviour[] behaviours = pair.Value.go.GetComponents<NetworkBehaviour>();
                for (int i = 0; i < behaviours.Length; i++)
                {
                    if (behaviours[i].dirtyBits == 0) continue;
                    var writer = new NetworkWriter();
                    writer.WritePackedUInt32(pair.Key);
                    writer.WritePackedUInt32((uint)i);
                    if (behaviours[i].OnSerialize(writer, false)) SendToRemotes(StateMsg, writer.ToArray());
                    behaviours[i].dirtyBits = 0;
                }
            }
        }

        static void Try(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Dispatch(Dictionary<short, NetworkMessageDelegate> table, short msgType, NetworkConnection conn, byte[] data)
        {
            if (table.TryGetValue(msgType, out NetworkMessageDelegate handler))
                Try(() => handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(data) }));
        }

        // Called by the frame loop before Update: connects (a new remote client gets the objects spawned so
        // far), messages and disconnects of the server and of every client, then the state that SetDirtyBit marked.
        internal static void Pump()
        {
            while (accepted.TryDequeue(out NetworkConnection conn))
            {
                if (active) AddConnection(conn);
                else conn.Close();
            }
            foreach (NetworkConnection conn in conns.ToArray())
            {
                if (!conns.Contains(conn)) continue;
                bool closed = conn.closed;
                if (!conn.announced)
                {
                    conn.announced = true;
                    if (conn.peer == null)
                        foreach (var pair in spawned)
                            if (pair.Value.go != null) Try(() => conn.Send(SpawnMsg, SpawnData(pair.Key, pair.Value.go, false)));
                    Dispatch(handlers, ConnectMsg, conn, Array.Empty<byte>());
                }
                while (conns.Contains(conn) && conn.inbox.TryDequeue(out var msg)) Dispatch(handlers, msg.type, conn, msg.data);
                if (closed && conns.Remove(conn))
                {
                    // The connection's players are destroyed before the disconnect handler runs,
                    // whatever OnServerDisconnect does; in UNet the base OnServerDisconnect calls
                    // DestroyPlayersForConnection, so an override can keep them.
                    DestroyPlayers(conn);
                    Dispatch(handlers, DisconnectMsg, conn, Array.Empty<byte>());
                }
            }
            foreach (NetworkClient client in NetworkClient.all.ToArray()) client.Pump();
            // State goes out on every pump, so a behaviour that stays dirty is sent every frame;
            // UNet sends a behaviour's changes no more often than its GetNetworkSendInterval, 0.1
            // s by default.
            if (active) Try(SendState);
        }
    }
}
