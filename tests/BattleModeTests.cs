/*
 * Tests the battle-mode storm: the offline area layout and state sequence, fishing being stopped
 * outside the allowed area, no storm when battle mode is off, and a client taking over the
 * server's areas and state. Each test builds a level with LevelTests.Level and advances game time
 * with LevelTests.Run. The online test runs a second network manager as a client in the same
 * process and pumps engine ticks through Wait until the network side catches up.
 * BattleArea.OnStormStateChange is static, so the handler added for recording is removed again
 * before the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class BattleModeTests
{
    [Fact]
    public void OfflineStormShrinksAreaByAreaAndKeepsTheAIInside()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, true, 2);
        var states = new List<BattleArea.StormState>();
        // Subscribed before the first Run so that every state change is recorded, in the order it
        // is raised.
        BattleArea.OnStormStateChange += states.Add;
        LevelTests.Run(1);
        BattleArea storm = level.battleArea;
        Material map = MiniMap.Instance.stormAreaWarning.material;

        Assert.Equal(6, storm.fishingAreas.Count);
        // The first area is expected centred at x 50, z 50 with radius 71; comparing a tuple
        // checks all three values in one assertion.
        Assert.Equal((50f, 50f, 71f), (storm.fishingAreas[0].transform.position.x, storm.fishingAreas[0].transform.position.z, storm.fishingAreas[0].radius));
        Assert.Equal(("END", 10f), (storm.fishingAreas[5].name, storm.fishingAreas[5].radius));
        // The first player is skipped because it is the local user; every other player's
        // navigation target must lie inside the allowed area.
        foreach (Player ai in level.Players.Skip(1))
        {
            Assert.True(storm.InsideAllowedArea(ai.GetComponent<NavMeshAgent>().destination));
        }

        // After 6.5 s in total, exactly one state change, into PreShrink, is expected.
        LevelTests.Run(5.5f);
        Assert.Equal(new[] { BattleArea.StormState.PreShrink }, states);
        Assert.EndsWith("The storm is coming", storm.GetComponentInChildren<BattleModeTimerUI>().label.text);
        Assert.Equal("The storm is about to close in!", level.GetComponentInChildren<InfoPopupHandler>().message.text);
        // The minimap shader takes radii divided by 100; the next area goes into _Radius2.
        Assert.Equal(storm.nextArea.radius / 100, map.GetFloat("_Radius2"));
        // About 56.7 s in total, which is expected to cover one full cycle, PreShrink → Shrinking
        // → Static, and to start the next PreShrink.
        LevelTests.Run(50.2f);
        BattleArea.OnStormStateChange -= states.Add;

        Assert.Equal(new[] { BattleArea.StormState.PreShrink, BattleArea.StormState.Shrinking, BattleArea.StormState.Static, BattleArea.StormState.PreShrink }, states);
        Assert.Equal(2, storm.currentAreaIndex);
        // Compared to three decimals because the radius is reached through the shrink over time
        // rather than set directly.
        Assert.Equal(storm.fishingAreas[1].radius / 100, map.GetFloat("_Radius"), 3);
    }

    [Fact]
    public void FishingOutsideTheStormIsStopped()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, true, 1);
        LevelTests.Run(1);
        Player user = level.LocalPlayer, ai = level.Players[1];
        Assert.True(UserPlayer.InDrillableArea);
        // In the layout checked by the first test (centre 50, 50, radius 71), this point is √(80²
        // + 80²) ≈ 113 from the centre, so it lies well outside.
        var outside = new Vector3(-30, 0, -30);

        user.EnterFishing();
        user.transform.position = outside;
        // The user is expected to drop back to Idle within 0.2 s of leaving the area.
        LevelTests.Run(0.2f);
        Assert.Equal(Player.PlayerState.Idle, user.CurrentState);
        Assert.False(UserPlayer.InDrillableArea);

        ai.EnterFishing();
        ai.transform.position = outside;
        // The AI is still fishing at the moment shrinking begins and stops 0.2 s later, so for the
        // AI the check takes effect with the shrink.
        LevelTests.Run(30, () => level.battleArea.state == BattleArea.StormState.Shrinking);
        Assert.True(ai.inFishingState);
        LevelTests.Run(0.2f);
        Assert.False(ai.inFishingState);
    }

    [Fact]
    public void StormIsGoneWhenBattleModeIsOff()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, false, 0);
        LevelTests.Run(0.2f);

        // Unity's == on engine objects also counts a destroyed object as null, which Assert.Null
        // would miss.
        Assert.True(level.battleArea == null);
    }

    [Fact]
    public void OnlineClientGetsTheServersAreasAndState()
    {
        // The last argument makes the level online, with NetworkManager.singleton acting as the
        // server.
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, true, 0, true);
        var server = (MyNetworkManager)NetworkManager.singleton;
        // A second manager in the same process connects as a client on the server's port.
        var client = new GameObject("client").AddComponent<MyNetworkManager>();
        client.networkPort = server.networkPort;
        client.playerManager.battleMode = true;
        client.StartClient();
        Wait(() => client.client.isConnected);
        BattleArea storm = level.battleArea;
        LevelTests.Run(1);
        BattleArea copy = LevelTests.Storm(level).GetComponent<BattleArea>();

        // The client machine's storm starts where no server runs.
        var active = typeof(NetworkServer).GetProperty("active");
        // The swap and the forced-false NetworkServer.active last for a single 0.1 s tick. Both
        // are restored straight afterwards so that the server keeps running for the rest of the
        // test.
        NetworkManager.singleton = client;
        active.SetValue(null, false);
        copy.gameObject.SetActive(true);
        StandIn.Tick(0.1f);
        active.SetValue(null, true);
        NetworkManager.singleton = server;
        // refreshedForClient is static and is set once the client copy has received the server's
        // data.
        Wait(() => BattleArea.refreshedForClient);
        Assert.True(BattleArea.refreshedForClient);

        // Areas are compared in order by x, z and radius.
        Func<BattleAreaPosition, (float, float, float)> area = a => (a.transform.position.x, a.transform.position.z, a.radius);
        Assert.Equal(storm.fishingAreas.Select(area), copy.fishingAreas.Select(area));
        Assert.Equal((storm.state, storm.currentAreaIndex), (copy.state, copy.currentAreaIndex));
        // The Vector3 == used here tolerates a squared distance below 1e-10, so tiny float drift
        // still passes.
        Assert.True(storm.visualizer.transform.position == copy.visualizer.transform.position);

        // The client's storm too shrinks over 30 s of a 5 minute round.
        LevelTests.Run(30, () => copy.state == BattleArea.StormState.Shrinking);
        LevelTests.Run(10);
        // The visualizer's x scale is the diameter, interpolated by the elapsed fraction of 30 s.
        // For example, with radii 71 and 40 and moveTimer 20, t = 1/3, the radius is about 60.67
        // and the scale about 121.33.
        Assert.Equal(2 * Mathf.Lerp(copy.currentArea.radius, copy.nextArea.radius, 1 - copy.moveTimer / 30), copy.visualizer.transform.localScale.x, 3);
        client.StopClient();
        server.StopHost();
        // IsOnline lives in shared configuration, so it is reset for the tests that follow.
        Configure.Instance.IsOnline = false;
    }

    /// <summary>
    /// Polls up to 300 ticks of 0.02 s game time, with a 5 ms real sleep between them so the
    /// network work can progress. It returns quietly on timeout, leaving the caller's assertion to
    /// report the failure.
    /// </summary>
    static void Wait(Func<bool> until)
    {
        for (int i = 0; i < 300 && !until(); i++)
        {
            StandIn.Tick(0.02f);
            Thread.Sleep(5);
        }
    }
}
