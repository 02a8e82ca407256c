using UnityEngine;
using UnityEngine.Networking;

namespace IceEngine
{
    /// <summary>
    /// An online player's object: its name and lobby ready state, kept by the server and sent to
    /// every client.
    /// </summary>
    public class OnlinePlayerManager : NetworkBehaviour
    {
        public string Name { get; set; }
        public bool LobbyReady { get; set; }

        static MyNetworkManager Manager => (MyNetworkManager)NetworkManager.singleton;

        /// <summary>
        /// The player's object lives on from the lobby into the level.
        /// </summary>
        void Start()
        {
            DontDestroyOnLoad(gameObject);
            Manager.PlayerJoined(this);
        }

        void OnDestroy()
        {
            Manager.PlayerLeft(this);
        }

        public override void OnStartLocalPlayer()
        {
            connectionToServer.Send(MessageID.PlayerPrefab, new PlayerPrefabMessage
            {
                playerPrefab = Configure.Instance.ActiveCharacter,
                name = UserPlayerConfigure.UserName,
                colorHex = Configure.Instance.CharacterColorHex,
            });
        }

        /// <summary>
        /// Asks the server to mark this player (not) ready in the lobby.
        /// </summary>
        public void SetLobbyReady(bool ready)
        {
            connectionToServer.Send(MessageID.LobbyReady, new LobbyReadyMessage { playerNetID = netId.Value, ready = ready });
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            writer.Write(Name);
            writer.Write(LobbyReady);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            Name = reader.ReadString();
            LobbyReady = reader.ReadBoolean();
        }
    }
}
