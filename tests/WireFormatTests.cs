/*
 * Checks that each network message and the host-list line survive a write-then-read cycle with
 * their field values intact. Message tests serialize through NetworkWriter and read back through
 * NetworkReader. Host tests format a HostData to a colon-separated line and parse it again,
 * checking password hashing, the time column and partial lines. LevelScene.HasStarted and
 * Game.CurrentCompetition are static state that the host tests set, so each test sets HasStarted
 * itself before formatting.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using static CompetitionSetup;

public class WireFormatTests
{
    /// <summary>
    /// Reads into a fresh instance from the written bytes, so a field written but not read, or read
    /// in another order, shows up as a mismatch.
    /// </summary>
    static T RoundTrip<T>(T message) where T : MessageBase, new()
    {
        var writer = new NetworkWriter();
        message.Serialize(writer);
        var copy = new T();
        copy.Deserialize(new NetworkReader(writer.ToArray()));
        return copy;
    }

    [Fact]
    public void EveryMessageRoundTrips()
    {
        // An area index of 300 is above 255, so a value cut down to a single byte would fail the
        // check.
        var sync = RoundTrip(new BattleModeSyncMessage { currentState = 3, currentAreaIndex = 300, currentTime = 12.5f });
        Assert.Equal((3, 300, 12.5f), (sync.currentState, sync.currentAreaIndex, sync.currentTime));

        // The center and radius arrays have different lengths (one and two), so each array must
        // carry its own length on the wire.
        var areas = RoundTrip(new BattleAreaMessage { areas_center = new[] { new Vector3(1, 2, 3) }, areas_radius = new[] { 40f, 20f }, currentState = 2, currentAreaIndex = 1, currentMoveTime = 7f });
        Assert.Equal(new Vector3(1, 2, 3), areas.areas_center[0]);
        Assert.Equal(new[] { 40f, 20f }, areas.areas_radius);
        Assert.Equal((2, 1, 7f), (areas.currentState, areas.currentAreaIndex, areas.currentMoveTime));

        var chat = RoundTrip(new ChatMessage { sender = "Ann", message = "#STARTING_IN;5", type = ChatMessageType.Announcement });
        Assert.Equal(("Ann", "#STARTING_IN;5", ChatMessageType.Announcement), (chat.sender, chat.message, chat.type));

        var fishing = RoundTrip(new SyncFishingStateMessage { playerNames = new[] { "a", "b" }, playerFishingFlag = 2 });
        Assert.Equal(new[] { "a", "b" }, fishing.playerNames);
        Assert.Equal(2, fishing.playerFishingFlag);

        var caught = RoundTrip(new SyncCaughtFishesMessage { types = new[] { 1, 200 }, sizes = new[] { 0.5f }, playerNames = new[] { "a" } });
        Assert.Equal(new[] { 1, 200 }, caught.types);
        Assert.Equal(new[] { 0.5f }, caught.sizes);
        Assert.Equal(new[] { "a" }, caught.playerNames);

        var prefab = RoundTrip(new PlayerPrefabMessage { playerPrefab = "Fisherman2", startPos = new Vector3(4, 5, 6), name = "Bo", colorHex = "FF0000", hatID = "Cap" });
        Assert.Equal(("Fisherman2", new Vector3(4, 5, 6), "Bo", "FF0000", "Cap"), (prefab.playerPrefab, prefab.startPos, prefab.name, prefab.colorHex, prefab.hatID));

        var setup = RoundTrip(new CompetitionSetupMessage { level = "Level_Duck_Pond", timeOfDay = TimeOfDay.Night, competitionType = CompetitionType.Only_Pike, season = Season.Spring, competitionTime = 15, hasStarted = true, maxPlayers = 8, fishFights = true, battleMode = true });
        Assert.Equal(("Level_Duck_Pond", TimeOfDay.Night, CompetitionType.Only_Pike, Season.Spring, 15), (setup.level, setup.timeOfDay, setup.competitionType, setup.season, setup.competitionTime));
        Assert.Equal((true, 8, true, true), (setup.hasStarted, setup.maxPlayers, setup.fishFights, setup.battleMode));

        var ready = RoundTrip(new LobbyReadyMessage { playerNetID = 70000, ready = true });
        // 70000 is above 65535, so the net ID must keep more than 16 bits.
        Assert.Equal((70000u, true), (ready.playerNetID, ready.ready));
    }

    [Fact]
    public void NullArraysArriveEmpty()
    {
        // Messages built without arrays are expected to deserialize with empty arrays rather than
        // null.
        var areas = RoundTrip(new BattleAreaMessage());
        Assert.Empty(areas.areas_center);
        Assert.Empty(areas.areas_radius);

        var caught = RoundTrip(new SyncCaughtFishesMessage());
        Assert.Empty(caught.types);
        Assert.Empty(caught.sizes);
        Assert.Empty(caught.playerNames);
        Assert.Empty(RoundTrip(new SyncFishingStateMessage()).playerNames);
    }

    static HostData Host()
    {
        // The fixed values let the assertions below check each parsed field against a known input.
        return new HostData("10.1.2.3", 7777) { name = "Lake", map = "Level_Duck_Pond", gameMode = 0, season = "1", dayTime = "2", players = 2, maxPlayers = 8, time = "10", password = "secret", id = 42, version = 194 };
    }

    [Fact]
    public void HostLineRoundTripsWithAHashedPassword()
    {
        // With the competition not started, the time column carries the plain host time, so "10"
        // is expected back.
        LevelScene.HasStarted = false;
        string line = Host().ToString();
        HostData parsed = HostData.FromString(line);

        Assert.DoesNotContain("secret", line);
        Assert.Equal("secret".ToHash(), parsed.password);
        Assert.Equal(("10.1.2.3", "Lake", "Level_Duck_Pond", 0, "1", "2"), (parsed.ip, parsed.name, parsed.map, parsed.gameMode, parsed.season, parsed.dayTime));
        Assert.Equal((2, 8, "10", 7777, 42ul, 194), (parsed.players, parsed.maxPlayers, parsed.time, parsed.port, parsed.id, parsed.version));
        // A host with no password must parse back to an empty string, not to the hash of one.
        Assert.Equal("", HostData.FromString(new HostData("1", 1).ToString()).password);
        Assert.Contains("maxPlayers:8\ntime:10\n", Host().ToStringExtended());
        Assert.DoesNotContain("secret", Host().ToStringExtended());
    }

    [Fact]
    public void HostTimeColumnShowsDashForFreeAndMinutesLeftOnceStarted()
    {
        HostData host = Host();
        // Game mode 1 is expected to print a dash in the time column instead of a time.
        host.gameMode = 1;
        Assert.Equal("-", HostData.FromString(host.ToString()).time);

        LevelScene.HasStarted = true;
        // 185.7 is expected to show as 3 whole minutes left, followed by the host time of 10.
        Game.CurrentCompetition.timeLeft = 185.7f;
        Assert.Equal("3/10", HostData.FromString(Host().ToString()).time);
        // Resets the shared flag so later tests format the time column as not started.
        LevelScene.HasStarted = false;
    }

    [Fact]
    public void ShortOrBadHostLinesLeaveTheRestUnset()
    {
        // Only the first two fields, ip and name, are present, so map stays null and maxPlayers
        // stays 0.
        HostData shortLine = HostData.FromString("10.1.2.3:Lake");
        Assert.Equal("Lake", shortLine.name);
        Assert.Null(shortLine.map);
        Assert.Equal(0, shortLine.maxPlayers);

        // The unreadable "v1.9" leaves version at 0, while the tenth field, 6, still parses as the
        // port.
        HostData badVersion = HostData.FromString("1:n:m:0:1:2:3:4:5:6:7::v1.9:");
        Assert.Equal(0, badVersion.version);
        Assert.Equal(6, badVersion.port);
    }
}
