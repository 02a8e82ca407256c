/*
 * Drives the online lobby within one process. HostLobby hosts a game from the setup screen and
 * opens the lobby scene. JoinClient starts a second Game whose network manager connects as a
 * client, then puts NetworkManager.singleton back to the host's manager. Run polls both sides
 * together, ticking frames and sleeping briefly so network traffic can arrive. The tests check the
 * lobby's labels, readiness and countdown chat, changing the map and leaving, and they shut their
 * network games down at the end.
 */
using System.Collections.Generic;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    static GameObject playerPrefab;

    /// <summary>
    /// Hosts "Lake party" from the setup screen, with the lobby scene and the player prefab as the
    /// game's data holds them.
    /// </summary>
    static OnlineLobby HostLobby(bool dedicated = false)
    {
        SingleGameSetupScene setup = SetupScreenTests.OpenSetup(true);
        Configure.Instance.Dedicated = dedicated;
        playerPrefab = Program.Prefab("Player", go => go.AddComponent<OnlinePlayerManager>());
        var manager = (MyNetworkManager)NetworkManager.singleton;
        manager.networkPort = Host.FreePort();
        // The prefab is given both to the live manager and to the MyNetworkManager resource, so a
        // manager built later from that resource spawns the same player.
        manager.playerPrefab = Resources.Load<GameObject>("MyNetworkManager").GetComponent<MyNetworkManager>().playerPrefab = playerPrefab;
        GameObject label = Program.Prefab("PlayerLabel", go => Host.Wire(go.AddComponent<LobbyPlayerLabel>()));
        // The lobby is built inactive and is activated only once its label prefab and fields are
        // wired.
        SceneManager.AddScene(MyNetworkManager.LOBBY_SCENE, () =>
        {
            var lobby = new GameObject("lobby");
            lobby.SetActive(false);
            Host.Wire(lobby.AddComponent<OnlineLobby>(), ("playerListPrefab", label));
            lobby.SetActive(true);
        });
        ((InputField)Host.Field(setup, "serverNameInput")).text = "Lake party";
        setup.OnStart();
        // Three frames let hosting start and the lobby scene open before the lobby is read from
        // the screen stack.
        Host.Frames(3);
        return (OnlineLobby)ScreenManager.Instance.PeekScene();
    }

    /// <summary>
    /// A second player boots the game and joins through the network manager that Game creates;
    /// this process goes on seeing the host's side.
    /// </summary>
    internal static MyNetworkManager JoinClient()
    {
        NetworkManager host = NetworkManager.singleton;
        Host.StartGame();
        var client = (MyNetworkManager)NetworkManager.singleton;
        // Starting the second Game replaced the singleton with the client's manager; putting the
        // host's manager back keeps the host's side in view.
        NetworkManager.singleton = host;
        client.networkPort = host.networkPort;
        client.StartClient();
        Run(() => client.client.isConnected);
        return client;
    }

    internal static void Run(System.Func<bool> until)
    {
        // Polls at most 300 times, each time one frame plus 5 ms of real time, then always runs
        // two more frames whether or not the condition came true.
        for (int i = 0; i < 300 && !until(); i++)
        {
            Host.Frames(1);
            System.Threading.Thread.Sleep(5);
        }
        Host.Frames(2);
    }

    static OnlinePlayerManager ClientPlayer()
    {
        // The client's own player: the one that is local on its side and not the server's.
        return System.Array.Find(Object.FindObjectsOfType<OnlinePlayerManager>(), p => !p.isServer && p.isLocalPlayer);
    }

    static LobbyPlayerLabel Label(OnlineLobby lobby, uint netId)
    {
        return System.Array.Find(lobby.GetComponentsInChildren<LobbyPlayerLabel>(), l => l.playerNetID == netId);
    }

    [Fact]
    public void HostingOpensTheLobbyWithTheSettings()
    {
        OnlineLobby lobby = HostLobby();
        var manager = (MyNetworkManager)NetworkManager.singleton;

        Assert.True(NetworkServer.active);
        Assert.True(LobbyManager.Instance.Initiated);
        // A hosted game takes eight players, so the counter shows 1/8 while only the host has
        // joined.
        Assert.Equal(("Lake party", 8, 8u), (manager.host.name, manager.host.maxPlayers, manager.matchSize));
        Assert.Equal("Forest Lake", ((Text)Host.Field(lobby, "label_MapName")).text);
        Assert.Equal("Total weight", ((Text)Host.Field(lobby, "label_GameMode")).text);
        Assert.Equal("1/8", ((Text)Host.Field(lobby, "playersListCounter")).text);
        manager.StopHost();
    }

    [Fact]
    public void ClientSeesTheLobbyAndReadinessStartsTheCountdownAndTheRound()
    {
        OnlineLobby lobby = HostLobby();
        var manager = (MyNetworkManager)NetworkManager.singleton;
        MyNetworkManager client = JoinClient();
        var setups = new List<CompetitionSetupMessage>();
        var chat = new List<string>();
        client.onCompetitionSetup += setups.Add;
        client.onChatMessage += msg => chat.Add(msg.message);

        client.client.Send(212, new IntegerMessage());
        // Waits for a competition setup to reach the client and for the client's player to have a
        // name.
        Run(() => setups.Count > 0 && ClientPlayer() != null && !string.IsNullOrEmpty(ClientPlayer().Name));
        Assert.Equal("Level_Forest_Lake", setups[0].level);
        Assert.Equal("2/8", ((Text)Host.Field(lobby, "playersListCounter")).text);
        Assert.Equal(UserPlayerConfigure.UserName, ClientPlayer().Name);

        ClientPlayer().SetLobbyReady(true);
        Run(() => Label(lobby, ClientPlayer().netId.Value).Checked);
        lobby.OnStartButton();
        Run(() => chat.Count == 2);
        // Once the client is ready, starting gives a countdown whose first two chat lines are 5
        // and 4.
        Assert.Equal(new[] { "#STARTING_IN;5", "#STARTING_IN;4" }, chat);

        ClientPlayer().SetLobbyReady(false);
        Run(() => !Label(lobby, ClientPlayer().netId.Value).Checked);
        // 120 frames are two seconds at 1/60 s each; the countdown must stop while a player is not
        // ready, so no new line arrives.
        Host.Frames(120);
        Assert.Equal(2, chat.Count);

        ClientPlayer().SetLobbyReady(true);
        // Readiness restarts the countdown from 5. The two earlier lines plus five new ones, from
        // 5 down to 1, make seven lines, and the last is 1.
        Run(() => chat.Count == 7 && LevelScene.HasStarted && Object.FindObjectOfType<Camera>() != null);
        Assert.Equal("#STARTING_IN;1", chat[6]);
        Assert.Equal("Level_Forest_Lake", Configure.Instance.ActiveLevel);
        Assert.Equal(2, Object.FindObjectsOfType<Game>().Length);
        Assert.True(manager && client && SoundManager.Instance.GetComponent<AudioSource>().isPlaying);
        // HasStarted is static and would otherwise carry over into the next test.
        LevelScene.HasStarted = false;
        client.StopClient();
        manager.StopHost();
    }

    [Fact]
    public void DedicatedServerCountsDownFiveMinutes()
    {
        OnlineLobby lobby = HostLobby(true);
        var manager = (MyNetworkManager)NetworkManager.singleton;
        MyNetworkManager client = JoinClient();
        var chat = new List<string>();
        client.onChatMessage += msg => chat.Add(msg.message);

        // 61 * 60 frames at 1/60 s each are 61 seconds, past the dedicated server's first minute,
        // whose line reports 4 minutes left.
        Host.Frames(61 * 60);
        Run(() => chat.Count == 1);
        Assert.Equal("4;#STARTING_IN_MINUTES", chat[0]);
        client.StopClient();
        manager.StopHost();
        Configure.Instance.Dedicated = false;
    }

    [Fact]
    public void ChangingTheMapFromTheLobbyChangesTheSettingsAndReturns()
    {
        OnlineLobby lobby = HostLobby();
        var manager = (MyNetworkManager)NetworkManager.singleton;

        lobby.ChangeMap();
        Host.Frames(2);
        var setup = (SingleGameSetupScene)ScreenManager.Instance.PeekScene();
        Assert.False(lobby.gameObject.activeSelf);
        Assert.True(((Button)Host.Field(setup, "btnStart")).interactable);
        Assert.Equal("Lake party", ((InputField)Host.Field(setup, "serverNameInput")).text);
        // The daytime changed on the setup screen must reach the host settings and the lobby's
        // label once the lobby returns.
        setup.OnBoutDaytimeChange(1);
        setup.OnStart();
        Host.Frames(3);

        Assert.Same(lobby, ScreenManager.Instance.PeekScene());
        Assert.True(lobby.gameObject.activeSelf);
        Assert.Equal("3", manager.host.dayTime);
        Assert.Equal("Night", ((Text)Host.Field(lobby, "label_TimeOfDay")).text);
        manager.StopHost();
    }

    [Fact]
    public void LeavingTheLobbyAsksThenStopsTheHostAndGoesToTheMainMenu()
    {
        OnlineLobby lobby = HostLobby();

        lobby.OnBackButton();
        var popup = lobby.GetComponentInChildren<PopupOkCancel>();
        popup.cancel.onClick.Invoke();
        // Cancelling the popup leaves the server running; only OK stops it.
        Assert.True(NetworkServer.active);

        lobby.OnBackButton();
        lobby.GetComponentInChildren<PopupOkCancel>().ok.onClick.Invoke();
        // One frame lets the lobby's destruction take effect before it compares equal to null.
        Host.Frames(1);
        Assert.False(NetworkServer.active);
        Assert.NotNull(Object.FindObjectOfType<AudioListener>());
        Assert.True(lobby == null);
    }
}
