/*
 * Checks the minimap: where it places the market, start, local player and enemy markers, the storm
 * circles it passes to its warning material, how far it zooms, and how it pivots and turns with
 * the camera when rotation is switched on. Each test builds a level through LevelTests, runs
 * frames, and then reads the fields of MiniMap.Instance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MiniMapTests
{
    /// <summary>
    /// Gives the marker position the map should show for a world position, taking x and z as shares
    /// of a 100-unit level: (50, 0, 10) on a 200 by 200 map becomes (100, 20, 0).
    /// </summary>
    static Vector3 OnMap(MiniMap map, Vector3 world)
    {
        return new Vector3(world.x / 100 * map.mapRect.rect.width, world.z / 100 * map.mapRect.rect.height, 0);
    }

    [Fact]
    public void MapMarksPlayersMarketStartAndStorm()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, true, 2);
        StandIn.Tick(0.1f);
        Player[] ais = level.Players.Skip(1).ToArray();
        // Waits up to 30 s until every AI has started drilling or fishing and the storm is past
        // its Beginning state, so the markers and storm values are settled.
        LevelTests.Run(30, () => ais.All(ai => ai.CurrentState is Player.PlayerState.Drilling or Player.PlayerState.Fishing) && level.battleArea.state != BattleArea.StormState.Beginning);
        StandIn.Tick(0.1f);
        MiniMap map = MiniMap.Instance;
        Material storm = map.stormAreaWarning.material;

        Assert.Equal(OnMap(map, level.MarketPosition), map.marketMarker.localPosition);
        Assert.Equal(OnMap(map, new Vector3(50, 0, 10)), map.startMarker.localPosition);
        Assert.Equal(OnMap(map, level.LocalPlayer.transform.position), map.locationMarker.localPosition);
        // Enemy markers are found as instantiated EnemyMarker clones anywhere under the map.
        var enemies = map.GetComponentsInChildren<RectTransform>().Where(marker => marker.name == "EnemyMarker(Clone)").Select(marker => marker.localPosition);
        // Both sides are sorted by x because the clones are not created in any set player order.
        Assert.Equal(ais.Select(ai => OnMap(map, ai.transform.position)).OrderBy(p => p.x), enemies.OrderBy(p => p.x));
        Transform next = level.battleArea.nextArea.transform;
        // The shader reads the next storm circle as shares of the level, so its radius and centre
        // are divided by 100.
        Assert.Equal(level.battleArea.nextArea.radius / 100, storm.GetFloat("_Radius2"));
        Assert.Equal(new Vector4(next.position.x / 100, next.position.z / 100), storm.GetVector("_Center2"));
        Assert.True(LevelTests.Run(30, () => storm.GetFloat("_Radius") < 0.7f));
    }

    [Fact]
    public void ZoomStaysWithinItsFourLevels()
    {
        LevelTests.Level(CompetitionType.Total_Weight, false, 0);
        LevelTests.Run(0.2f);
        MiniMap map = MiniMap.Instance;

        for (int i = 0; i < 5; i++) map.Zoom(1);
        // Five steps up stop at the top level, and the width is 200 plus 100 per level: 200 + 3.5
        // × 100 = 550.
        Assert.Equal(200 + 3.5f * 100, map.mapRect.rect.width);
        // Markers are rescaled with the map, so the market at (20, 0, 80) still lands on its share
        // of the new width.
        Assert.Equal(OnMap(map, new Vector3(20, 0, 80)), map.marketMarker.localPosition);
        for (int i = 0; i < 5; i++) map.Zoom(-1);
        Assert.Equal(200 + 0.5f * 100, map.mapRect.rect.width);
    }

    [Fact]
    public void MapRotatesWithTheCameraWhenTheSavedSettingSaysSo()
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, false, 0);
        LevelTests.Run(0.2f);
        MiniMap map = MiniMap.Instance;
        Assert.Equal((Vector2.zero, new Vector3(-257.8f, -241.4f)), (map.maskRect.pivot, map.maskRect.localPosition));

        // Raising onSettingsSaved is what makes the map pick up the changed setting.
        Configure.Instance.RotateMinimapSetting = true;
        SettingsBase.onSettingsSaved();
        level.levelCamera.transform.rotation = Quaternion.Euler(0, 90, 0);
        LevelTests.Run(0.2f);
        // The setting is switched off again only after the frames have run, so the pivot and
        // rotation checked below are the ones set while it was on.
        Configure.Instance.RotateMinimapSetting = false;

        Assert.Equal((Vector2.one * 0.5f, new Vector3(-127.3f, -110.5f)), (map.maskRect.pivot, map.maskRect.localPosition));
        // A camera turned 90 degrees about y turns the map rect 90 degrees about z.
        Assert.True(map.mapRect.rotation == Quaternion.Euler(0, 0, 90));
    }
}
