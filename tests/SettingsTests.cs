/*
 * Tests how Configure saves and loads settings: a save made from the settings screen lasting into
 * a new engine run, the defaults, floors and overrides applied when loading, the money migration
 * triggered by an old version marker, and the rules of the language, battle mode, character and
 * luck properties. Storage opens the save file under persistentDataPath, and StorageMarked writes
 * a version string under the game_config key before reopening that file for a load.
 */
using System.Globalization;
using System.IO;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class SettingsTests
{
    static BinaryStorage Storage()
    {
        return new BinaryStorage(Path.Combine(Application.persistentDataPath, DataManager.SAVE_FILE));
    }

    static BinaryStorage StorageMarked(string version)
    {
        BinaryStorage storage = Storage();
        // Writes only the version string at game_config and flushes it; the returned storage is a
        // fresh reader of that file.
        storage.Seek("game_config", true);
        storage.Write(version);
        storage.Flush();
        return Storage();
    }

    [Fact]
    public void SavingOnTheSettingsScreenKeepsSettingsAndItemsForTheNextStart()
    {
        Host.Boot();
        Configure saved = Configure.Instance;
        saved.Language = "fi";
        saved.MusicVolume = 0.7f;
        saved.FishFights = false;
        saved.BattleMode = true;
        saved.ChatTimeout = 12;
        saved.DistanceInFeet = true;
        saved.RotateMinimapSetting = false;
        saved.RodTutorialSeen = 3;
        saved.ManualDrilling = false;
        CharacterSetup.Instance.AcquireHat("RedHat");
        int refreshed = 0;
        System.Action refresh = () => refreshed++;
        // The counter is attached only around the Save call, so it records exactly one raise of
        // onSettingsSaved.
        SettingsBase.onSettingsSaved += refresh;
        new GameObject("settings").AddComponent<SettingsBase>().Save();
        SettingsBase.onSettingsSaved -= refresh;
        Assert.Equal(1, refreshed);

        string data = Application.persistentDataPath;
        // A new engine wipes the in-memory state; the data path is carried over so the new run
        // reads the file that was just saved.
        Host.NewEngine();
        Application.persistentDataPath = data;
        Host.StartGame();
        Configure loaded = Configure.Instance;

        Assert.Equal("fi", loaded.Language);
        Assert.Equal(0.7f, loaded.MusicVolume);
        Assert.False(loaded.FishFights);
        Assert.True(loaded.BattleMode);
        Assert.Equal(12, loaded.ChatTimeout);
        Assert.True(loaded.DistanceInFeet);
        Assert.False(loaded.RotateMinimapSetting);
        Assert.Equal(3, loaded.RodTutorialSeen);
        // Manual drilling is read back from PlayerPrefs with a default of 1, so reading 0 shows
        // that false was actually written there.
        Assert.Equal(0, PlayerPrefs.GetInt("ManualDrilling", 1));
        Assert.True(CharacterSetup.Instance.OwnHat("RedHat"));
        // Booting again leaves a normal engine for the tests that follow.
        Host.Boot();
    }

    [Fact]
    public void LoadAppliesDefaultsFloorsAndOverrides()
    {
        Host.NewEngine();
        PlayerPrefs.SetInt("ChatTimeout", 2);
        PlayerPrefs.SetInt("AmbientOcculsion", 1);
        PlayerPrefs.SetInt("GameStartedCount", 4);
        var config = new Configure();

        config.Load(Storage());

        // A stored chat timeout of 2 is raised to the floor of 5.
        Assert.Equal(5, config.ChatTimeout);
        // A stored ambient occlusion of 1 still loads as false.
        Assert.False(config.AmbientOcculsion);
        Assert.Equal(4, config.GameStartedCount);
        // Loading returns the stored count of 4 and writes 5 back to PlayerPrefs.
        Assert.Equal(5, PlayerPrefs.GetInt("GameStartedCount", 0));
        Assert.Equal(30, Application.targetFrameRate);
        // With no saved file, music volume falls back to 0.25 and fish fights to on.
        Assert.Equal(0.25f, config.MusicVolume);
        Assert.True(config.FishFights);
    }

    [Fact]
    public void OnlyAStored153MarkerRunsTheMoneyMigration()
    {
        Host.NewEngine();
        var achievements = new GameObject().AddComponent<NullAchievementManager>();
        achievements.MoneyUsed = 40;
        achievements.MoneyEarned = 7;

        new Configure().Load(StorageMarked("1.9.4"));
        // A newer marker leaves MoneyEarned at 7.
        Assert.Equal(7, achievements.MoneyEarned);

        new Configure().Load(StorageMarked("1.5.3"));
        // The 1.5.3 marker replaces MoneyEarned with MoneyUsed plus the money in the inventory.
        Assert.Equal(40 + UserPlayerConfigure.Instance.UserInventory.Money, achievements.MoneyEarned);
    }

    [Fact]
    public void LanguageSetterLoadsAndNotifies()
    {
        var config = new Configure();
        int changes = 0;
        config.onLanguageChanged = () => changes++;

        config.Language = "fi";
        Assert.Equal("fi", config.Language);
        Assert.Equal("On", Translate.String("#ON"));

        CultureInfo.CurrentUICulture = new CultureInfo("ru");
        // An empty language falls back to the current UI culture, and each assignment raises
        // onLanguageChanged, two in all.
        config.Language = string.Empty;
        Assert.Equal("ru", config.Language);
        Assert.Equal(2, changes);
    }

    [Fact]
    public void BattleModeKeepsOnlineAndOfflineApartAndIsOffForFree()
    {
        var config = new Configure();
        CompetitionSetup.Instance.competitionType = CompetitionType.Total_Weight;
        config.BattleMode = true;
        Assert.True(config.BattleMode);

        config.IsOnline = true;
        // Online and offline keep separate battle mode values: turning online on shows the online
        // value, which is still false.
        Assert.False(config.BattleMode);
        config.BattleMode = true;
        config.IsOnline = false;
        config.BattleMode = false;
        config.IsOnline = true;
        // Setting offline to false leaves the online value of true that was set earlier.
        Assert.True(config.BattleMode);

        CompetitionSetup.Instance.competitionType = CompetitionType.Free;
        // A Free competition reports battle mode as off whatever value is stored.
        Assert.False(config.BattleMode);
        CompetitionSetup.Instance.competitionType = CompetitionType.Total_Weight;
    }

    [Fact]
    public void OnlineBattleModeComesFromTheNetworkManager()
    {
        Host.NewEngine();
        var config = new Configure { IsOnline = true };
        NetworkManager.singleton = null;
        // Online, battle mode comes from the network manager's player manager, and with no manager
        // it is false.
        Assert.False(config.IsBattleMode());

        var manager = new GameObject().AddComponent<MyNetworkManager>();
        NetworkManager.singleton = manager;
        manager.playerManager.battleMode = true;
        Assert.True(config.IsBattleMode());
    }

    [Fact]
    public void ActiveCharacterIsNamePlusIndexFromOne()
    {
        var config = new Configure();
        // With no character chosen the property reads "-1"; index 0 reads as "1".
        Assert.Equal("-1", config.ActiveCharacter);

        config.ActiveCharacterIndex = 0;
        Assert.Equal("1", config.ActiveCharacter);
    }

    [Fact]
    public void LuckDoublesWhileTheTimerRuns()
    {
        var config = new Configure { luckTimer = 3f };
        // While luckTimer is above zero, luck doubles and size luck is 1.1; at zero both go back
        // to 1.
        Assert.Equal(2f, config.luckMultiplier);
        Assert.Equal(1.1f, config.luckSizeMultiplier);

        config.luckTimer = 0f;
        Assert.Equal(1f, config.luckMultiplier);
        Assert.Equal(1f, config.luckSizeMultiplier);
    }
}
