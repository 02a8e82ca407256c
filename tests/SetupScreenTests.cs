/*
 * Drives the single-game setup screen through fake scenes: listing maps and competition types,
 * cycling time, season and daytime, loading the map picture and background, opening map details
 * and starting a level. It also covers greying out controls for one competition type and checking
 * host settings before an online game. RegisterScreens adds the scene builders, popup prefabs and
 * map sprites that the screen loads by name. OpenSetup boots the engine, registers them, replaces
 * the current scene with the setup screen and returns the top screen once two frames have run.
 */
using static CompetitionSetup;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SetupScreenTests
{
    public const string SetupScene = "Mobile_SingleGameSettings";

    /// <summary>
    /// The setup scene's objects as the scene holds them, with the start button bound to OnStart
    /// and the server fields to ServerSettingsChanged.
    /// </summary>
    internal static void RegisterScreens()
    {
        // Map list entries are cloned from this button prefab, which is given a wired
        // ListItemButton.
        GameObject mapButton = Program.Prefab("MapButton", go =>
        {
            go.AddComponent<Button>();
            Host.Wire(go.AddComponent<ListItemButton>());
        });
        SceneManager.AddScene(SetupScene, () =>
        {
            // Host.Wire fills the screen's serialized fields, and the fields read back below are
            // the objects that filling created.
            var screen = Host.Wire(new GameObject("setup").AddComponent<SingleGameSetupScene>(), ("mapSelectionButtonPrefab", mapButton));
            var selector = (GameObject)Host.Field(screen, "battleModeSelector");
            // The battle mode selector gets a Toggle and a Text child, the two things greyed out
            // for some competition types.
            Host.Child<Toggle>(selector);
            Host.Child<Text>(selector);
            ((Button)Host.Field(screen, "btnStart")).onClick.AddListener(screen.OnStart);
            foreach (string input in new[] { "serverNameInput", "maxPlayersInput", "passwordInput" })
                ((InputField)Host.Field(screen, input)).onValueChanged.AddListener(screen.ServerSettingsChanged);
        });
        // The level and main menu scenes each leave an object behind, so a test can tell which of
        // them was loaded.
        SceneManager.AddScene("Level_Forest_Lake", () => new GameObject("level").AddComponent<Camera>());
        SceneManager.AddScene("MainMenuScene", () => new GameObject("main menu").AddComponent<AudioListener>());
        Program.Prefab("LoadingScene", go => go.AddComponent<LoadingScene>());
        Program.Prefab("PopUpMapInfo", go => Host.Wire(go.AddComponent<PopupMapInfo>()));
        Program.Prefab("PopupOkCancel", go => Host.Wire(go.AddComponent<PopupOkCancel>()));
        // The setup screen loads the map and background sprites by these resource paths.
        Resources.Add("Levels/Backgrounds/Level_Forest_Lake", new Sprite());
        Resources.Add("Levels/Maps/Level_Forest_Lake", new Sprite());
    }

    internal static SingleGameSetupScene OpenSetup(bool online)
    {
        Host.Boot();
        RegisterScreens();
        Configure.Instance.IsOnline = online;
        CompetitionSetup.Instance.competitionType = CompetitionType.Total_Weight;
        ScreenManager.Instance.ReplaceScene(SetupScene);
        // Two frames let the scene change finish before the top screen is read.
        Host.Frames(2);
        return (SingleGameSetupScene)ScreenManager.Instance.PeekScene();
    }

    static T Get<T>(SingleGameSetupScene screen, string field)
    {
        return (T)Host.Field(screen, field);
    }

    [Fact]
    public void OfflineSetupListsCyclesSelectsAndStartsTheLevel()
    {
        SingleGameSetupScene screen = OpenSetup(false);

        // Two entries are expected in the map list.
        Assert.Equal(2, Get<Transform>(screen, "mapList").childCount);
        Transform types = Get<Transform>(screen, "competitionTypesList");
        Assert.Equal(CompetitionSetup.COMPETITION_TYPES_AMOUNT, types.childCount);
        Assert.Equal("Free fishing", types.GetChild(1).GetComponent<ListItemButton>().Label);
        Assert.Equal("The heaviest total catch wins.", Get<Text>(screen, "competitionInfoBox").text);
        Assert.Equal("Winter", Get<Text>(screen, "boutSeasonLabel").text);
        Assert.Equal("Evening", Get<Text>(screen, "boutDaytimeLabel").text);

        screen.OnBoutTimeChange(-1);
        // One step back from the starting bout time wraps to 60 minutes, which is stored as 3600
        // seconds.
        Assert.Equal("60 minutes", Get<Text>(screen, "boutTimeLabel").text);
        Assert.Equal(3600, CompetitionSetup.Instance.competitionTime);
        screen.OnBoutTimeChange(1);
        // One step forward from 60 wraps round to 1 minute.
        Assert.Equal("1 minute", Get<Text>(screen, "boutTimeLabel").text);
        screen.OnBoutSeasonChange(2);
        // Two steps from Winter reach Autumn, and two from Evening reach Morning.
        Assert.Equal("Autumn", Get<Text>(screen, "boutSeasonLabel").text);
        screen.OnBoutDaytimeChange(2);
        Assert.Equal("Morning", Get<Text>(screen, "boutDaytimeLabel").text);
        screen.ToggleFishFights(false);
        screen.ToggleBattleMode(true);
        Assert.False(Configure.Instance.FishFights);
        Assert.True(Configure.Instance.BattleMode);

        // Forty frames let the chosen map's picture load and the second background fade in fully
        // while the first fades out.
        Host.Frames(40);
        Assert.Same(Resources.Load<Sprite>("Levels/Maps/Level_Forest_Lake"), Get<LoadLevelMap>(screen, "mapImageLoader").image.sprite);
        Assert.Same(Resources.Load<Sprite>("Levels/Backgrounds/Level_Forest_Lake"), Get<Image>(screen, "background2").sprite);
        Assert.Equal(1f, Get<Image>(screen, "background2").color.a);
        Assert.Equal(0f, Get<Image>(screen, "background").color.a);

        screen.ShowMapDetails();
        PopupMapInfo details = screen.GetComponentInChildren<PopupMapInfo>();
        Assert.Equal("Forest Lake", details.mapName.text);
        // The details popup shows the bout time picked on the screen, one minute.
        Assert.Equal("1 minutes", details.boutTime.text);

        // Clicking start first shows a loading screen; the level scene is loaded one frame later.
        Get<Button>(screen, "btnStart").OnPointerClick(null);
        Assert.NotNull(Object.FindObjectOfType<LoadingScene>());
        Host.Frames(1);
        Assert.Equal("Level_Forest_Lake", Configure.Instance.ActiveLevel);
        // The competition takes its time of day, season and length from the setup screen; the
        // length is stored here in minutes, 1, while the setup value was in seconds.
        Assert.Equal((TimeOfDay.Morning, Season.Autumn, 1), (Game.CurrentCompetition.timeOfDay, Game.CurrentCompetition.season, Game.CurrentCompetition.competitionTime));
        Assert.NotNull(Object.FindObjectOfType<Camera>());
        // Loading the level destroys the setup screen.
        Assert.True(screen == null);
    }

    [Fact]
    public void CastingTypeGreysTimeAndBattleModeUntilAnotherTypeIsPicked()
    {
        SingleGameSetupScene screen = OpenSetup(false);
        Transform types = Get<Transform>(screen, "competitionTypesList");
        Button nextTime = Get<Button>(screen, "btnNextTime");
        var selector = Get<GameObject>(screen, "battleModeSelector");

        // The type at index 1 disables the next-time button and the battle mode toggle and turns
        // both grey.
        types.GetChild(1).GetComponent<Button>().OnPointerClick(null);
        Assert.False(nextTime.interactable);
        Assert.Equal(Color.gray, nextTime.GetComponent<Image>().color);
        Assert.False(selector.GetComponentInChildren<Toggle>().interactable);
        Assert.Equal(Color.gray, selector.GetComponentInChildren<Text>().color);

        // Picking index 2 makes them usable again, resets the time label to white and selects
        // Total_Amount.
        types.GetChild(2).GetComponent<Button>().OnPointerClick(null);
        Assert.True(nextTime.interactable);
        Assert.True(selector.GetComponentInChildren<Toggle>().interactable);
        Assert.Equal(Color.white, Get<Text>(screen, "boutTimeLabel").color);
        Assert.Equal(CompetitionType.Total_Amount, CompetitionSetup.Instance.competitionType);
    }

    [Fact]
    public void HostSettingsAreCheckedBeforeTheHostIsCreated()
    {
        SingleGameSetupScene screen = OpenSetup(true);
        var name = Get<InputField>(screen, "serverNameInput");
        var players = Get<InputField>(screen, "maxPlayersInput");
        Button start = Get<Button>(screen, "btnStart");
        // Online, the server name starts as the user's name and the player limit starts at 8.
        Assert.Equal(UserPlayerConfigure.UserName, name.text);
        Assert.Equal("8", players.text);

        // A three-letter name is rejected: start becomes unusable and the name error is shown.
        name.text = "abc";
        Assert.False(start.interactable);
        Assert.True(Get<GameObject>(screen, "serverNameError").activeSelf);
        start.OnPointerClick(null);
        // Clicking the unusable start button does not create a server.
        Assert.False(NetworkServer.active);

        screen.ChangePlayerAmount(100);
        // The player count is kept between 2 and 32, and the button that would go past a limit is
        // disabled.
        Assert.Equal("32", players.text);
        Assert.False(Get<Button>(screen, "morePlayers").interactable);
        screen.ChangePlayerAmount(-100);
        Assert.Equal("2", players.text);
        Assert.False(Get<Button>(screen, "lessPlayers").interactable);
        // Text that is not a number is rejected, leaving the previous value of 2.
        players.text = "x";
        Assert.Equal("2", players.text);
        Assert.False(start.interactable);

        Get<Toggle>(screen, "hasPassword").isOn = false;
        // ServerSettingsChanged is called directly here because changing the toggle alone does not
        // run it.
        screen.ServerSettingsChanged("");
        Assert.False(Get<InputField>(screen, "passwordInput").interactable);
        name.text = "Lake party";
        players.text = "6";
        // A valid name and player count make start usable again and hide the name error.
        Assert.True(start.interactable);
        Assert.False(Get<GameObject>(screen, "serverNameError").activeSelf);
    }
}
