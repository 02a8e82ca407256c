using UnityEngine;
using UnityEngine.Networking;

namespace IceEngine
{
    /// <summary>
    /// An online player's object: its name, lobby ready state and where its character stands in
    /// the level, kept by the server and sent to every client.
    /// </summary>
    public class OnlinePlayerManager : NetworkBehaviour
    {
        public string Name { get; set; }
        public bool LobbyReady { get; set; }

        Vector3 position;
        Player character;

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
            if (character)
            {
                Destroy(character.gameObject);
            }
        }

        /// <summary>
        /// In the level, the owner's machine sends where the user's player stands; this side's
        /// other players get a character, named after them, that stands there.
        /// </summary>
        void Update()
        {
            LevelScene level = Configure.Instance.CurrentLevel;
            if (!level || !level.LocalPlayer)
            {
                return;
            }
            if (isLocalPlayer)
            {
                Vector3 at = level.LocalPlayer.transform.position;
                if (at != position)
                {
                    position = at;
                    Cmd_SetPosition(at);
                }
            }
            else if (isServer == NetworkServer.active && !string.IsNullOrEmpty(Name))
            {
                if (!character)
                {
                    character = level.CreateOnlinePlayer(Name);
                }
                character.transform.position = position;
            }
        }

        [Command]
        void Cmd_SetPosition(Vector3 position)
        {
            this.position = position;
            SetDirtyBit(1);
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
            writer.Write(position);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            Name = reader.ReadString();
            LobbyReady = reader.ReadBoolean();
            position = reader.ReadVector3();
        }
    }
}
