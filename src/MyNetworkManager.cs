/*
 * Runs an online match for the host and its clients through UNET messages. CreateHost stores the
 * host settings, starts hosting and switches to the lobby scene. OnStartServer and OnStartClient
 * register the handlers that pass on chat, lobby readiness, player names, the competition setup
 * and the storm areas. Client handlers copy the rules into playerManager and raise events for the
 * UI. The server answers joins, round checks and area requests only to the connection that asked.
 * PlayerList and ServerPlayer scan the scene for player objects on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's network manager, loaded from the MyNetworkManager prefab: hosting, the lobby's
/// messages and the start of an online round.
/// </summary>
public class MyNetworkManager : NetworkManager
{
    public const string LOBBY_SCENE = "OnlineLobby";

    /// <summary>
    /// Holds the fishFights and battleMode rules. A host fills them from Configure in SetRules; a
    /// client overwrites them from each CompetitionSetup or RequestStartGame message.
    /// </summary>
    public PlayerManager playerManager = new PlayerManager();
    /// <summary>
    /// Set by CreateHost. ChangeCompetitionSettings and RefreshBroadcast later write the new
    /// settings and the player count back into it.
    /// </summary>
    public HostData host;
    /// <summary>
    /// Used on both sides: the server reads the areas from it and the client writes the server's
    /// answer into it, so it must be assigned before BattleAreas messages arrive.
    /// </summary>
    public BattleArea battleArea;

    public event Action<CompetitionSetupMessage> onCompetitionSetup;
    public event Action<OnlinePlayerManager> onPlayerJoined;
    public event Action<OnlinePlayerManager> onPlayerLeft;
    /// <summary>
    /// Carries the player's network id and its ready flag.
    /// </summary>
    public event Action<uint, bool> onLobbyStateChange;
    public event Action<ChatMessage> onChatMessage;

    public bool ShowNotifications { get; set; }

    /// <summary>
    /// The players of this side: the server's objects on a host, the copies on a client.
    /// </summary>
    public OnlinePlayerManager[] PlayerList => Array.FindAll(FindObjectsOfType<OnlinePlayerManager>(), player => player.isServer == NetworkServer.active);

    public void CreateHost(HostData host)
    {
        this.host = host;
        this.host.ip = Configure.Instance.PublicIP;
        this.host.port = networkPort;
        // matchSize mirrors the player limit. It is reset here and in ChangeCompetitionSettings so
        // the two stay in step.
        matchSize = (uint)host.maxPlayers;
        // The rules are copied before hosting starts, so the first CompetitionMessage sent to a
        // joining client already carries them.
        SetRules();
        StartHost();
        // ReplaceScene clears the screen stack and loads the lobby as a single scene.
        ScreenManager.Instance.ReplaceScene(LOBBY_SCENE);
    }

    public void ChangeCompetitionSettings(string map, int dayTimeIndex, int typeIndex, int seasonIndex, int boutTimeMinutes, int maxPlayers, string password)
    {
        host.map = map;
        // Day time, season and bout length are stored as strings, while gameMode and maxPlayers
        // stay ints. A 10-minute bout is stored as "10".
        host.dayTime = dayTimeIndex.ToString();
        host.gameMode = typeIndex;
        host.season = seasonIndex.ToString();
        host.time = boutTimeMinutes.ToString();
        host.maxPlayers = maxPlayers;
        host.password = password;
        matchSize = (uint)maxPlayers;
        SetRules();
        // CompetitionMessage reads the map, time, type, season and length from
        // Game.CurrentCompetition, so from this call only maxPlayers and the rules reach the
        // clients.
        NetworkServer.SendToAll(MessageID.CompetitionSetup, CompetitionMessage());
    }

    public void RefreshBroadcast()
    {
        // Counts this side's player objects at the moment of the call.
        host.players = PlayerList.Length;
    }

    public void SendChatMessage(string text, ChatMessageType type)
    {
        var msg = new ChatMessage { sender = UserPlayerConfigure.UserName, message = text, type = type };
        // The host sends straight to everyone. A client sends to the server, whose Chat handler
        // sends it on to all, so the sender gets its own line back either way.
        if (NetworkServer.active)
        {
            NetworkServer.SendToAll(MessageID.Chat, msg);
        }
        else
        {
            client.Send(MessageID.Chat, msg);
        }
    }

    public void PlayerJoined(OnlinePlayerManager player)
    {
        // The event is null while nobody has subscribed, so it is raised only when handlers exist.
        if (onPlayerJoined != null)
        {
            onPlayerJoined(player);
        }
    }

    public void PlayerLeft(OnlinePlayerManager player)
    {
        if (onPlayerLeft != null)
        {
            onPlayerLeft(player);
        }
    }

    public override void OnStartServer()
    {
        NetworkServer.RegisterHandler(MessageID.LobbyReady, Server_LobbyReady);
        // The server reads each chat message and sends it on unchanged to every connection,
        // including the host's own client.
        NetworkServer.RegisterHandler(MessageID.Chat, netMsg => NetworkServer.SendToAll(MessageID.Chat, netMsg.ReadMessage<ChatMessage>()));
        NetworkServer.RegisterHandler(MessageID.PlayerPrefab, Server_PlayerPrefab);
        NetworkServer.RegisterHandler(MessageID.JoinedLobby, Server_JoinedLobby);
        NetworkServer.RegisterHandler(MessageID.CheckRoundStarted, Server_CheckRoundStarted);
        NetworkServer.RegisterHandler(MessageID.BattleAreas, Server_BattleAreas);
    }

    public override void OnStartClient(NetworkClient client)
    {
        // A host also runs these through its local client, so host and clients update their UI the
        // same way.
        client.RegisterHandler(MessageID.CompetitionSetup, Client_CompetitionSetup);
        client.RegisterHandler(MessageID.LobbyReady, Client_LobbyReady);
        client.RegisterHandler(MessageID.Chat, Client_Chat);
        client.RegisterHandler(MessageID.RequestStartGame, Client_RequestStartGame);
        client.RegisterHandler(MessageID.BattleAreas, Client_BattleAreas);
    }

    void SetRules()
    {
        playerManager.fishFights = Configure.Instance.FishFights;
        playerManager.battleMode = Configure.Instance.BattleMode;
    }

    CompetitionSetupMessage CompetitionMessage()
    {
        Competition competition = Game.CurrentCompetition;
        return new CompetitionSetupMessage
        {
            level = competition.mapInfo.mapId,
            timeOfDay = competition.timeOfDay,
            competitionType = competition.competitionType,
            season = competition.season,
            competitionTime = competition.competitionTime,
            hasStarted = LevelScene.HasStarted,
            maxPlayers = host.maxPlayers,
            fishFights = playerManager.fishFights,
            battleMode = playerManager.battleMode
        };
    }

    OnlinePlayerManager ServerPlayer(Predicate<OnlinePlayerManager> match)
    {
        // Array.Find returns null when no player matches.
        return Array.Find(PlayerList, match);
    }

    void Server_LobbyReady(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<LobbyReadyMessage>();
        // Finds the player named by the netId in the message, sets its flag and marks it dirty so
        // the change syncs. The broadcast then updates every lobby.
        OnlinePlayerManager player = ServerPlayer(p => p.netId.Value == msg.playerNetID);
        player.LobbyReady = msg.ready;
        // SetDirtyBit marks the object's state as changed so it is sent in the next network
        // update.
        player.SetDirtyBit(1);
        NetworkServer.SendToAll(MessageID.LobbyReady, msg);
    }

    void Server_PlayerPrefab(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<PlayerPrefabMessage>();
        // The player is matched by the sending connection, not by an id in the message.
        OnlinePlayerManager player = ServerPlayer(p => p.connectionToClient == netMsg.conn);
        player.Name = msg.name;
        player.SetDirtyBit(1);
    }

    /// <summary>
    /// A client that has joined the lobby gets the competition and who is ready.
    /// </summary>
    void Server_JoinedLobby(NetworkMessage netMsg)
    {
        // Sent only to the joining connection: first the setup, then one LobbyReady per current
        // player, so its lobby starts matching everyone else's.
        NetworkServer.SendToClient(netMsg.conn.connectionId, MessageID.CompetitionSetup, CompetitionMessage());
        foreach (OnlinePlayerManager player in PlayerList)
        {
            NetworkServer.SendToClient(netMsg.conn.connectionId, MessageID.LobbyReady, new LobbyReadyMessage { playerNetID = player.netId.Value, ready = player.LobbyReady });
        }
    }

    /// <summary>
    /// A client still in the lobby when the round has started is sent into it.
    /// </summary>
    void Server_CheckRoundStarted(NetworkMessage netMsg)
    {
        // While the round has not started, the server sends no reply.
        if (LevelScene.HasStarted)
        {
            // The reply reuses the setup message, which Client_RequestStartGame turns into a
            // Competition and a level load.
            NetworkServer.SendToClient(netMsg.conn.connectionId, MessageID.RequestStartGame, CompetitionMessage());
        }
    }

    void Client_CompetitionSetup(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<CompetitionSetupMessage>();
        // The rules are copied before the event is raised, so subscribers already see
        // playerManager updated.
        playerManager.fishFights = msg.fishFights;
        playerManager.battleMode = msg.battleMode;
        if (onCompetitionSetup != null)
        {
            onCompetitionSetup(msg);
        }
    }

    void Client_LobbyReady(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<LobbyReadyMessage>();
        if (onLobbyStateChange != null)
        {
            onLobbyStateChange(msg.playerNetID, msg.ready);
        }
    }

    void Client_Chat(NetworkMessage netMsg)
    {
        if (onChatMessage != null)
        {
            onChatMessage(netMsg.ReadMessage<ChatMessage>());
        }
    }

    /// <summary>
    /// The host starts the round: load its level with its competition.
    /// </summary>
    void Client_RequestStartGame(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<CompetitionSetupMessage>();
        // Rebuilds the competition from the message. The level id is also the scene name passed to
        // ReplaceScene below.
        Game.CurrentCompetition = new Competition(msg.level, msg.timeOfDay, msg.competitionType, msg.season, msg.competitionTime);
        Configure.Instance.ActiveLevel = msg.level;
        playerManager.fishFights = msg.fishFights;
        playerManager.battleMode = msg.battleMode;
        // The loading screen is shown here because ReplaceScene loads without one.
        LoadingScene.Load();
        ScreenManager.Instance.ReplaceScene(msg.level);
    }

    /// <summary>
    /// A client asks the server for the storm's areas; the answer goes to the client's BattleArea.
    /// </summary>
    public void RequestBattleAreas()
    {
        // The request carries no data; the server answers only to this connection.
        client.Send(MessageID.BattleAreas, new NetworkSystem.EmptyMessage());
    }

    void Server_BattleAreas(NetworkMessage netMsg)
    {
        // The areas are read on every request, so the reply describes the storm at that moment.
        List<BattleAreaPosition> areas = battleArea.fishingAreas;
        // Centers and radii travel as two parallel arrays in the same order, so index i of each
        // describes the same area. The state enum is sent as a byte.
        NetworkServer.SendToClient(netMsg.conn.connectionId, MessageID.BattleAreas, new BattleAreaMessage
        {
            areas_center = areas.ConvertAll(area => area.transform.position).ToArray(),
            areas_radius = areas.ConvertAll(area => area.radius).ToArray(),
            currentState = (byte)battleArea.state,
            currentAreaIndex = battleArea.currentAreaIndex,
            currentMoveTime = battleArea.moveTimer
        });
    }

    void Client_BattleAreas(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<BattleAreaMessage>();
        // The byte is cast back to the state enum. The current index and move timer are applied
        // too, so this client's storm matches the server's at the time of the answer.
        battleArea.SetAreas(msg.currentAreaIndex, (BattleArea.StormState)msg.currentState, msg.currentMoveTime, msg.areas_center, msg.areas_radius);
    }
}
