/*
 * Runs a host and a client inside one process and checks what OnlineGameManager,
 * OnlinePlayerManager and PlayerNamesCanvas carry between them: the competition clock, the weather
 * shown on the HUD, and the spawning, naming, following and removal of a remote player.
 * HostAndClient starts the server on the existing NetworkManager.singleton and then makes a second
 * manager the singleton as the client. Frames advances the engine while also sleeping in real time
 * so that socket traffic can arrive. Tests that connect stop the client and shut the server down
 * at the end.
 */
using IceEngine;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static CompetitionSetup;

public class OnlineSyncTests
{
    /// <summary>
    /// A host and a client in this process, each player carrying OnlinePlayerManager and
    /// OnlineGameManager as the player prefab does; the client's side is NetworkManager.singleton.
    /// </summary>
    static MyNetworkManager HostAndClient()
    {
        // The player prefab is registered before either manager starts, because both sides spawn
        // from it.
        Host.Boot();
        Configure.Instance.IsOnline = true;
        GameObject player = Program.Prefab("Player", go =>
        {
            go.AddComponent<OnlinePlayerManager>();
            go.AddComponent<OnlineGameManager>();
        });
        var server = (MyNetworkManager)NetworkManager.singleton;
        server.networkPort = Host.FreePort();
        server.playerPrefab = player;
        // The host has to be started while the server manager is still the singleton; the client
        // replaces it only after that.
        server.StartHost();
        var client = new GameObject("client").AddComponent<MyNetworkManager>();
        client.networkPort = server.networkPort;
        client.playerPrefab = player;
        NetworkManager.singleton = client;
        client.StartClient();
        return client;
    }

    /// <summary>
    /// Runs about 60 frames per second of game time, so Frames(1f) is roughly 60 frames, and sleeps
    /// 1 ms after each one so that network messages can be delivered between frames.
    /// </summary>
    static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f)
        {
            Host.Frames(1);
            System.Threading.Thread.Sleep(1);
        }
    }

    [Fact]
    public void ClientTakesTheServersTimeLessHalfTheRoundTripEveryTenSeconds()
    {
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Total_Weight, Season.Winter, 5);
        MyNetworkManager client = HostAndClient();
        Frames(1f);
        // A five-minute competition starts at 300 s; a sync received on connecting leaves slightly
        // less once half the round trip is taken off.
        Assert.InRange(Game.CurrentCompetition.timeLeft, 299.5f, 299.999f);

        Game.CurrentCompetition.timeLeft = 100f;
        // Eight seconds after the clock is set to 100 it is still exactly 100, because nothing has
        // changed it since the last sync.
        Frames(8f);
        Assert.Equal(100f, Game.CurrentCompetition.timeLeft);
        Frames(2f);
        // By ten seconds the next sync has come in and replaced the value with the server's time
        // less half the round trip.
        Assert.InRange(Game.CurrentCompetition.timeLeft, 99.5f, 99.999f);

        Game.CurrentCompetition.timeLeft = 0.001f;
        Frames(10f);
        // A value that would drop below zero is expected to end at exactly 0.
        Assert.Equal(0f, Game.CurrentCompetition.timeLeft);

        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 5);
        Game.CurrentCompetition.timeLeft = 5f;
        Frames(10f);
        // A Free competition is expected to report float.MaxValue instead of a remaining time.
        Assert.Equal(float.MaxValue, Game.CurrentCompetition.timeLeft);
        client.StopClient();
        NetworkServer.Shutdown();
    }

    [Fact]
    public void WithoutAConnectionNoTimeIsAskedFor()
    {
        Host.Boot();
        var manager = (MyNetworkManager)NetworkManager.singleton;
        manager.networkPort = Host.FreePort();
        // No server listens on this free port, so the client never connects.
        manager.StartClient();
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 5);
        Game.CurrentCompetition.timeLeft = 5f;

        // Asking for the time without a connection is expected to leave the local clock unchanged.
        new GameObject().AddComponent<OnlineGameManager>().SyncGameTime();

        Assert.Equal(5f, Game.CurrentCompetition.timeLeft);
        manager.StopClient();
    }

    [Fact]
    public void WeatherCrossesFromTheHostToTheClientsCopiesAndBackOnRequest()
    {
        MyNetworkManager client = HostAndClient();
        var root = new GameObject("hud");
        // The HUD root stays inactive until the indicators' fields are wired, so their start-up
        // code sees the sprites already in place.
        root.SetActive(false);
        var weather = Host.Wire(root.AddComponent<WeatherIndicator>(), ("spriteSnowing", new Sprite()), ("spriteHalfCloudy", new Sprite()));
        var wind = Host.Wire(root.AddComponent<WindIndicator>());
        // The camera's 30 degree yaw is added to the wind direction on the pointer.
        new GameObject("camera").AddComponent<Camera>().transform.rotation = Quaternion.Euler(0, 30, 0);
        root.SetActive(true);
        Frames(0.5f);
        OnlineGameManager[] all = Object.FindObjectsOfType<OnlineGameManager>();
        // The host's own manager is the server-side local player; its copy is the client-side
        // object with the same netId.
        OnlineGameManager host = all.Single(m => m.isServer && m.isLocalPlayer), copy = all.Single(m => !m.isServer && m.netId.Value == host.netId.Value);
        var snow = (WeatherType.Snowing, (short)-7, (short)4, (short)200);

        host.Cmd_RefreshWeather(WeatherType.Snowing, -7, 4, 200);
        Frames(0.5f);
        Assert.Equal(snow, (copy.Sky, copy.Temperature, copy.WindSpeed, copy.WindRotation));
        Assert.Equal("-7 °C", weather.temperatureLabel.text);
        Assert.Same(weather.spriteSnowing, weather.weatherIcon.sprite);
        Assert.Equal("4 m/s", wind.windSpeed.text);
        // A wind direction of 200 plus the camera's 30 degrees gives a pointer z angle of 230.
        Assert.Equal(230f, wind.pointer.transform.rotation.eulerAngles.z, 2);

        // The client's local player asks the server for the current weather, after which every
        // manager holds the same values.
        all.Single(m => m.isLocalPlayer && !m.isServer).Cmd_GetServerWeather();
        Frames(0.5f);
        Assert.All(all, m => Assert.Equal(snow, (m.Sky, m.Temperature, m.WindSpeed, m.WindRotation)));

        // An unknown temperature keeps the last one; feet and Fahrenheit as the settings say.
        Configure.Instance.DistanceInFeet = Configure.Instance.TemperatureInFahrenheit = true;
        host.Cmd_RefreshWeather(WeatherType.HalfCloudy, -999, 7, 0);
        Frames(0.2f);
        // With feet selected, 7 m/s is shown as 23 ft/s (7 × 3.28 ≈ 22.97, rounded).
        Assert.Equal(("-7 °C", "23 ft/s"), (weather.temperatureLabel.text, wind.windSpeed.text));
        Assert.Same(weather.spriteHalfCloudy, weather.weatherIcon.sprite);
        host.Cmd_RefreshWeather(WeatherType.Sunny, -12, 7, 0);
        Frames(0.2f);
        // -12 °C converts to 10.4 °F, which is shown as 10.
        Assert.Equal("10 °F", weather.temperatureLabel.text);
        Configure.Instance.DistanceInFeet = Configure.Instance.TemperatureInFahrenheit = false;
        client.StopClient();
        NetworkServer.Shutdown();
    }

    [Fact]
    public void AnotherMachinesPlayerAppearsNamedFollowsItsOwnerAndGoesWhenItLeaves()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, false, 0, true);
        // The same player prefab is set both on the running singleton and on the manager loaded
        // from Resources, so whichever manager spawns the remote player uses it.
        NetworkManager.singleton.playerPrefab = Resources.Load<GameObject>("MyNetworkManager").GetComponent<MyNetworkManager>().playerPrefab
            = Program.Prefab("Player", go => go.AddComponent<OnlinePlayerManager>());
        var canvas = new GameObject("names");
        canvas.SetActive(false);
        var names = canvas.AddComponent<PlayerNamesCanvas>();
        // The canvas stays inactive until its text prefab is assigned.
        names.textPrefab = Program.Prefab("Name", go => go.AddComponent<RectTransform>().gameObject.AddComponent<Text>());
        canvas.SetActive(true);
        MyNetworkManager client = LobbyTests.JoinClient();
        Configure.Instance.RotateMinimapSetting = false;
        LobbyTests.Run(() => level.Players.Length == 2);
        Player other = level.Players[1];
        Text label = canvas.GetComponentInChildren<Text>();
        // Client and host share one user here, so the remote player carries the same user name.
        Assert.Equal(UserPlayerConfigure.UserName, other.playerName);
        Assert.Equal(other.playerName, label.text);

        // In this process the client's user player is the level's own.
        Player Moved(float z)
        {
            level.LocalPlayer.transform.position = new Vector3(0, 0, z);
            LobbyTests.Run(() => other.transform.position.z == z);
            return other;
        }
        Assert.Equal(60, Moved(60).transform.position.z);
        Vector2 onScreen = label.rectTransform.anchoredPosition;
        Assert.InRange(onScreen.x, 0f, Screen.width);
        Assert.InRange(onScreen.y, Screen.height / 2f, Screen.height);
        var map = level.GetComponentInChildren<MiniMap>();
        // A player at z = 60 puts its enemy marker at 0.6 of the map height, following the same
        // 100-unit scale as in the minimap tests.
        Assert.Equal(0.6f * map.mapRect.rect.height, ((RectTransform[])Host.Field(map, "enemyMarkers"))[0].localPosition.y, 3);
        Moved(200);
        // When the remote player moves out of view, its label is moved to y = 99999 and not
        // hidden.
        Assert.Equal(99999f, label.rectTransform.anchoredPosition.y);
        Moved(-60);
        Assert.Equal(99999f, label.rectTransform.anchoredPosition.y);

        client.StopClient();
        LobbyTests.Run(() => level.Players.Length == 1);
        Assert.Single(level.Players);
        Assert.True(other == null);
        // Once the client stops, the remote player is destroyed and the names canvas has no labels
        // left.
        Assert.Equal(0, canvas.transform.childCount);
        NetworkServer.Shutdown();
    }

    [Fact]
    public void OfflineTheNamesCanvasRemovesItself()
    {
        Host.Boot();
        Configure.Instance.IsOnline = false;
        var names = new GameObject().AddComponent<PlayerNamesCanvas>();
        Host.Frames(1);
        // When offline, the names canvas is expected to destroy its own object within one frame.
        Assert.True(names == null);
    }
}
