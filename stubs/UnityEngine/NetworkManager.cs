// Stand-in of the Unity engine: UNet networking.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public uint matchSize = 4;
        public GameObject playerPrefab;

        public NetworkClient client { get; private set; }

        public bool StartServer()
        {
            if (!NetworkServer.Listen(networkPort)) return false;
            NetworkServer.RegisterHandler(NetworkServer.ConnectMsg, netMsg => OnServerConnect(netMsg.conn));
            NetworkServer.RegisterHandler(NetworkServer.DisconnectMsg, netMsg => OnServerDisconnect(netMsg.conn));
            NetworkServer.RegisterHandler(NetworkServer.AddPlayerMsg, netMsg => NetworkServer.SpawnPlayer(playerPrefab, netMsg.conn));
            OnStartServer();
            return true;
        }

        public NetworkClient StartHost()
        {
            if (!StartServer()) return null;
            NewClient().ConnectLocal();
            OnStartClient(client);
            return client;
        }

        public NetworkClient StartClient()
        {
            NewClient().Connect(networkAddress, networkPort);
            OnStartClient(client);
            return client;
        }

        NetworkClient NewClient()
        {
            NetworkClient c = client = new NetworkClient { manager = this };
            c.RegisterHandler(NetworkServer.ConnectMsg, netMsg =>
            {
                // The player is requested here before OnClientConnect runs, so an override cannot
                // stop that request; in UNet the base OnClientConnect sends it, and only when
                // autoCreatePlayer is on.
                c.Send(NetworkServer.AddPlayerMsg, new EmptyMessage());
                OnClientConnect(netMsg.conn);
            });
            c.RegisterHandler(NetworkServer.DisconnectMsg, netMsg => OnClientDisconnect(netMsg.conn));
            return c;
        }

        public void StopHost()
        {
            NetworkServer.Shutdown();
            StopClient();
        }

        public void StopClient()
        {
            client?.Disconnect();
            client = null;
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
    }
}
