/*
 * Runs whole competition levels that are built in code. Level boots the game, sets the
 * configuration and the competition, registers the user and AI player prefabs and, when online,
 * hosts a network game. It then builds the lake, fishing areas, start area, storm and HUD under an
 * inactive root before activating it. Run moves the StandIn clock forward in tenths of a second.
 * The tests take AI and user players through equipping, walking, drilling and fishing, and run the
 * clock to the end of the competition.
 */
using System;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests
{
    /// <summary>
    /// Centres of the four fishing areas, used both to place the areas and to check where the AI
    /// heads.
    /// </summary>
    static readonly (int x, int z)[] Areas = { (30, 30), (70, 30), (30, 70), (70, 70) };

    [Fact]
    public void AIOpponentEquipsRunsDrillsFishesAndHeadsForTheEnd()
    {
        LevelScene level = Level(CompetitionType.Only_Balanced, false, 1);
        Run(1);
        var ai = (AIPlayer)level.Players[1];
        ai.Activity = 3;

        Assert.Equal(LevelScene.CompetitionState.Started, level.competitionState);
        Assert.Equal(4, ai.Inventory.equipped[1]);
        Assert.Equal(12, ai.Inventory.equipped[7]);
        Assert.True(ai.Inventory.equipped.ContainsKey(ItemManager.ROD));
        Vector3 goal = ai.GetComponent<NavMeshAgent>().destination;
        // The AI's first destination must lie within 5 of one of the areas' centres.
        Assert.Contains(Areas, a => new Vector2(goal.x - a.x, goal.z - a.z).magnitude <= 5);
        Assert.True(Run(30, () => ai.CurrentState == Player.PlayerState.Fishing));
        var hole = Object.FindObjectOfType<DrillHole>();
        // The AI fishes from the hole it drilled where it stands, and the level must report water
        // there deeper than the minimum.
        Assert.True(hole.Occupied && hole.transform.position == ai.transform.position);
        Assert.True(level.GetWaterDepth(hole.transform.position) > Player.MIN_WATER_DEPTH);

        Assert.True(Run(70, () => ai.CurrentState != Player.PlayerState.Fishing));
        // Cutting the time left to 20 seconds is expected to send the AI to the end area, where it
        // must stand idle within 40 seconds.
        Game.CurrentCompetition.timeLeft = 20;
        StartEndArea end = level.GetComponent<StartEndArea>();
        Assert.True(Run(40, () => end.EndAreaContains(ai.transform.position) && ai.CurrentState == Player.PlayerState.Idle));
    }

    [Fact]
    public void MormushkaCompetitionGivesTheAIAMormushkaWithoutBait()
    {
        LevelScene level = Level(CompetitionType.Only_Mormushka, false, 1);
        Run(1);
        var ai = (AIPlayer)level.Players[1];

        Assert.Equal(1, ai.Inventory.equipped[0]);
        Assert.False(ai.Inventory.equipped.ContainsKey(7));
        Assert.Contains(ai.WantedFish, new[] { Fishes.Rudd, Fishes.Roach, Fishes.Ruffe, Fishes.Smelt });
    }

    [Fact]
    public void AIStopsWithoutDrillingOverShallowWater()
    {
        LevelScene level = Level(CompetitionType.Total_Weight, false, 1);
        // A height of 0.245 on a terrain 20 high placed at y -5 puts the bed at -0.1, so the water
        // is 0.1 deep under the ice; the test expects to read that depth back at (30, 30).
        level.ActiveTerrain.terrainData.SetHeights(0, 0, new float[,] { { 0.245f } });
        Run(40);

        Assert.Equal(0.1f, level.GetWaterDepth(30, 30), 3);
        Assert.Null(Object.FindObjectOfType<DrillHole>());
        Assert.Equal(Player.PlayerState.Idle, level.Players[1].CurrentState);
    }

    [Fact]
    public void UserRunsOnlyWhenFreeAndTheClockEndsTheCompetition()
    {
        LevelScene level = Level(CompetitionType.Total_Weight, false, 0);
        StandIn.Tick(0.1f);
        Player user = level.LocalPlayer;
        var target = new Vector3(50, 0, 30);
        // At 0.1 s the level does not yet take a destination; after another 0.2 s it does.
        Assert.False(user.SetDestination(target));
        Run(0.2f);
        int reached = 0;
        user.onReachedDestination += (player, state) => reached++;

        Assert.True(user.SetDestination(target));
        Assert.True(Run(10, () => reached == 1));
        Assert.True(user.transform.position == target);
        user.Drill();
        // Once the user has drilled, and while fishing, no destination is taken until fishing is
        // stopped.
        Assert.False(user.SetDestination(target));
        Assert.True(Run(9, () => user.inFishingState));
        Assert.False(user.SetDestination(target));
        user.FishingLogic.ForceStopFishing();
        var first = Object.FindObjectOfType<DrillHole>();
        var second = new Vector3(60, 0, 30);
        Assert.True(user.SetDestination(second));
        Assert.True(Run(10, () => reached == 2));
        user.Drill();
        Assert.True(Run(9, () => user.inFishingState));
        Assert.False(first.Occupied);
        Assert.Contains(Object.FindObjectsOfType<DrillHole>(), h => h.Occupied && h.transform.position == second);

        Game.CurrentCompetition.timeLeft = 1;
        Run(1.2f);
        // With 1 second left, running 1.2 seconds finishes the competition and leaves the clock at
        // 0, not below.
        Assert.Equal(LevelScene.CompetitionState.Finished, level.competitionState);
        Assert.Equal(0, Game.CurrentCompetition.timeLeft);
    }

    [Fact]
    public void FishingAreaOffersOnlyFreeHolesInsideIt()
    {
        LevelScene level = Level(CompetitionType.Total_Weight, false, 0);
        Run(0.1f);
        DrillHole Hole(float x, bool occupied)
        {
            var hole = Place(level.gameObject, "hole", x, 30).AddComponent<DrillHole>();
            hole.Occupied = occupied;
            return hole;
        }
        Hole(31, true);
        Hole(40, false);
        // Area 0 is the first one placed, at (30, 30). The hole at 31 is occupied and the one at
        // 40 is expected to lie outside the area, so no hole is offered until a free one is added
        // at 28.
        Assert.Null(level.fishingPositions.GetAvailableHole(0));
        Assert.Same(Hole(28, false), FishingPosition.Instance.GetAvailableHole(0));
    }

    /// <summary>
    /// A 100 x 100 lake 5 deep under the ice, four fishing areas, the start area, the storm, the
    /// camera, the HUD and the players' prefabs, as the level's scene and the game's data hold them.
    /// </summary>
    public static LevelScene Level(CompetitionType type, bool battle, int ais, bool online = false)
    {
        Host.Boot();
        Configure.Instance.IsOnline = online;
        Configure.Instance.BattleMode = battle;
        Configure.Instance.RotateMinimapSetting = false;
        Configure.Instance.ActiveLevel = "Level_Forest_Lake";
        Resources.Add("Levels/Maps/Level_Forest_Lake", new Sprite());
        CompetitionSetup.Instance.competitionType = type;
        CompetitionSetup.Instance.competitionTime = 300;
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", CompetitionSetup.TimeOfDay.Morning, type, CompetitionSetup.Season.Winter, 5);
        // The AI prefab sits at the user prefab's path with AI appended.
        PlayerPrefab<UserPlayer>(Configure.CHAR_PREFABS_PATH);
        PlayerPrefab<AIPlayer>(Configure.CHAR_PREFABS_PATH + "AI");
        if (online)
        {
            var server = (MyNetworkManager)NetworkManager.singleton;
            // A fresh free port lets each online level host without clashing with earlier hosts.
            server.networkPort = Host.FreePort();
            server.playerManager.battleMode = battle;
            server.StartHost();
        }

        var root = new GameObject("Level");
        // Components on an inactive object do not wake until SetActive(true), so every field below
        // is set before any of them runs.
        root.SetActive(false);
        var level = root.AddComponent<LevelScene>();
        level.aiPlayerCount = ais;
        level.levelCamera = Host.Child<Camera>(root, "camera");
        level.market = Place(root, "market", 20, 80).transform;
        var start = root.AddComponent<StartEndArea>();
        start.position = new Vector3(50, 0, 10);
        start.EndRadius = 5;
        GameObject terrain = Place(root, "terrain", 0, 0);
        // A terrain 100 by 100 lowered to y -5 with flat heights gives a lake 5 deep under the ice
        // at y 0.
        terrain.transform.position = new Vector3(0, -5, 0);
        terrain.AddComponent<Terrain>().terrainData.size = new Vector3(100, 20, 100);
        GameObject areas = Place(root, "fishing", 0, 0);
        areas.AddComponent<FishingPosition>();
        foreach (var (x, z) in Areas) Place(areas, "area", x, z);
        Storm(level).SetActive(true);
        GameObject hud = Place(root, "hud", 0, 0);
        // The enemy marker is a registered prefab that has only a RectTransform; Wire then fills
        // the minimap's other fields with children.
        var map = Host.Wire(hud.AddComponent<MiniMap>(), ("enemyMarkerPrefab", Program.Prefab("EnemyMarker", go => go.AddComponent<RectTransform>())));
        Host.Wire(map.mapRect.gameObject.AddComponent<LoadLevelMap>());
        map.maskRect.sizeDelta = new Vector2(200, 200);
        map.stormAreaWarning.material = new Material();
        Host.Wire(hud.AddComponent<InfoPopupHandler>());
        root.SetActive(true);
        return level;
    }

    /// <summary>
    /// The level's storm, inactive, with its two possible end areas.
    /// </summary>
    public static GameObject Storm(LevelScene level)
    {
        // The storm is kept inactive while its two end areas and its BattleArea are wired, and
        // Level activates it.
        GameObject go = Place(level.gameObject, "storm", 0, 0);
        go.SetActive(false);
        Place(go, "end", 50, 50).AddComponent<BattleAreaPosition>().radius = 10;
        Place(go, "end", 30, 40).AddComponent<BattleAreaPosition>().radius = 10;
        Host.Wire(go.AddComponent<BattleArea>(), ("level", level), ("stormPostFXMaterial", new Material()), ("skyboxBlockerMaterial", new Material()),
            ("visualizerPrefab", Program.Prefab("StormWall", wall => Place(wall, "skyboxBlocker", 0, 0))),
            ("timerPrefab", Program.Prefab("StormTimer", timer => Host.Wire(timer.AddComponent<BattleModeTimerUI>()))),
            ("preShrinkWarning", new AudioClip { length = 5 }), ("ShrinkEnd", new AudioClip()));
        return go;
    }

    static GameObject Place(GameObject parent, string name, float x, float z)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    static void PlayerPrefab<T>(string path) where T : Player
    {
        Program.Prefab(path, go =>
        {
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<NavMeshObstacle>();
            go.AddComponent<Animator>();
            go.AddComponent<IceDrill>();
            go.AddComponent<T>();
        });
    }

    /// <summary>
    /// Runs the game in tenths of a second until the condition holds or the time is up.
    /// </summary>
    public static bool Run(float seconds, Func<bool> until = null)
    {
        // Ticks 0.1 s at a time and tests the condition before each tick and once more at the end;
        // without a condition the result is always true.
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (until != null && until()) return true;
            StandIn.Tick(0.1f);
        }
        return until == null || until();
    }
}
