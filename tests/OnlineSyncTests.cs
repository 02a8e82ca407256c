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
        server.StartHost();
        var client = new GameObject("client").AddComponent<MyNetworkManager>();
        client.networkPort = server.networkPort;
        client.playerPrefab = player;
        NetworkManager.singleton = client;
        client.StartClient();
        return client;
    }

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
        Assert.InRange(Game.CurrentCompetition.timeLeft, 299.5f, 299.999f);

        Game.CurrentCompetition.timeLeft = 100f;
        Frames(8f);
        Assert.Equal(100f, Game.CurrentCompetition.timeLeft);
        Frames(2f);
        Assert.InRange(Game.CurrentCompetition.timeLeft, 99.5f, 99.999f);

        Game.CurrentCompetition.timeLeft = 0.001f;
        Frames(10f);
        Assert.Equal(0f, Game.CurrentCompetition.timeLeft);

        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 5);
        Game.CurrentCompetition.timeLeft = 5f;
        Frames(10f);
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
        manager.StartClient();
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 5);
        Game.CurrentCompetition.timeLeft = 5f;

        new GameObject().AddComponent<OnlineGameManager>().SyncGameTime();

        Assert.Equal(5f, Game.CurrentCompetition.timeLeft);
        manager.StopClient();
    }

    [Fact]
    public void WeatherReachesTheIndicators()
    {
        Host.NewEngine();
        var root = new GameObject("hud");
        root.SetActive(false);
        var weather = Host.Wire(root.AddComponent<WeatherIndicator>(), ("spriteSunny", new Sprite()), ("spriteCloudy", new Sprite()), ("spriteHalfCloudy", new Sprite()), ("spriteSnowing", new Sprite()));
        var wind = Host.Wire(root.AddComponent<WindIndicator>());
        root.SetActive(true);
        var camera = new GameObject("camera").AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(0, 30, 0);
        var manager = new GameObject().AddComponent<OnlineGameManager>();
        int events = 0;
        OnlineGameManager.onSkyChange += value => events++;

        manager.Cmd_RefreshWeather(WeatherType.HeavySnow, -12, 7, 90);
        Host.Frames(2);

        Assert.Equal((WeatherType.HeavySnow, (short)-12, (short)7, (short)90), (manager.Sky, manager.Temperature, manager.WindSpeed, manager.WindRotation));
        Assert.Equal(1, events);
        Assert.Equal("-12 °C", weather.temperatureLabel.text);
        Assert.Same(weather.spriteSnowing, weather.weatherIcon.sprite);
        Assert.Equal("7 m/s", wind.windSpeed.text);
        Assert.Equal(120f, wind.pointer.transform.rotation.eulerAngles.z, 2);

        Configure.Instance.DistanceInFeet = true;
        Configure.Instance.TemperatureInFahrenheit = true;
        manager.Cmd_RefreshWeather(WeatherType.HalfCloudy, -999, 7, 0);
        Assert.Equal("-12 °C", weather.temperatureLabel.text);
        Assert.Same(weather.spriteHalfCloudy, weather.weatherIcon.sprite);
        Assert.Equal("23 ft/s", wind.windSpeed.text);
        manager.Cmd_RefreshWeather(WeatherType.Sunny, -12, 7, 0);
        Assert.Equal("10 °F", weather.temperatureLabel.text);
        Configure.Instance.DistanceInFeet = false;
        Configure.Instance.TemperatureInFahrenheit = false;
    }

    [Fact]
    public void NameLabelsFollowJoinedPlayersOnScreenAndGoWhenTheyLeave()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, false, 0, true);
        var canvas = new GameObject("names");
        canvas.SetActive(false);
        var names = canvas.AddComponent<PlayerNamesCanvas>();
        names.textPrefab = Program.Prefab("Name", go => go.AddComponent<RectTransform>().gameObject.AddComponent<Text>());
        canvas.SetActive(true);
        GameObject remote = Object.Instantiate(Resources.Load<GameObject>(Configure.CHAR_PREFABS_PATH));
        remote.GetComponent<Player>().playerName = "Ann";
        remote.transform.position = new Vector3(0, 0, 60);
        Host.Frames(3);

        Text label = canvas.GetComponentInChildren<Text>();
        Assert.Equal("Ann", label.text);
        Vector2 onScreen = label.rectTransform.anchoredPosition;
        Assert.InRange(onScreen.x, 0f, Screen.width);
        Assert.InRange(onScreen.y, Screen.height / 2f, Screen.height);

        remote.transform.position = new Vector3(0, 0, 200);
        Host.Frames(1);
        Assert.Equal(99999f, label.rectTransform.anchoredPosition.y);
        remote.transform.position = new Vector3(0, 0, -60);
        Host.Frames(1);
        Assert.Equal(99999f, label.rectTransform.anchoredPosition.y);

        Object.Destroy(remote);
        Host.Frames(1);
        Assert.Null(canvas.GetComponentInChildren<Text>());
        NetworkServer.Shutdown();
    }

    [Fact]
    public void OfflineTheNamesCanvasRemovesItself()
    {
        Host.Boot();
        Configure.Instance.IsOnline = false;
        var names = new GameObject().AddComponent<PlayerNamesCanvas>();
        Host.Frames(1);
        Assert.True(names == null);
    }
}
