using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The root component of a fishing level, the screen under the fishing scene. It holds the level's
/// parts, creates the players and runs the competition.
/// </summary>
public class LevelScene : GameScreen
{
    public enum CompetitionState { Waiting, Started, Finished }

    const string USER_PLAYER_PREFAB = Configure.CHAR_PREFABS_PATH;
    const string AI_PLAYER_PREFAB = Configure.CHAR_PREFABS_PATH + "AI";

    /// <summary>
    /// Whether the online round has started.
    /// </summary>
    public static bool HasStarted { get; set; }

    public static event Action<Player> onPlayerJoined = player => { };
    public static event Action<Player> onPlayerleft = player => { };
    public static event Action OnAIPlayersCreated = () => { };
    public static event Action OnCompetitionStart = () => { };

    public Camera levelCamera;
    public Transform market;
    public float iceHeight;
    public int aiPlayerCount = 3;

    [HideInInspector] public BattleArea battleArea;
    [HideInInspector] public FishingPosition fishingPositions;
    StartEndArea startArea;

    Terrain terrain;
    /// <summary>
    /// The level's own terrain, or the scene's when the level has none.
    /// </summary>
    public Terrain ActiveTerrain => terrain ? terrain : Terrain.activeTerrain;
    public Player LocalPlayer { get; private set; }
    /// <summary>
    /// The local player first, then the AI players or the online players.
    /// </summary>
    public Player[] Players { get; private set; }
    public CompetitionState competitionState { get; private set; }
    public Vector3 TerrainSize => ActiveTerrain.terrainData.size;
    public Vector3 MarketPosition => market.position;

    void Awake()
    {
        Configure.Instance.CurrentLevel = this;
        terrain = GetComponentInChildren<Terrain>();
        fishingPositions = GetComponentInChildren<FishingPosition>();
        startArea = GetComponent<StartEndArea>();
        battleArea = GetComponentInChildren<BattleArea>();
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine(StartCompetition());
    }

    IEnumerator StartCompetition()
    {
        LocalPlayer = CreatePlayer<UserPlayer>(USER_PLAYER_PREFAB);
        var players = new List<Player> { LocalPlayer };
        if (!Configure.Instance.IsOnline)
        {
            for (int i = 0; i < aiPlayerCount; i++)
            {
                AIPlayer ai = CreatePlayer<AIPlayer>(AI_PLAYER_PREFAB);
                ai.StartCoroutine(ai.SetStartDestination());
                players.Add(ai);
            }
        }
        Players = players.ToArray();

        // The level's parts start first, then the competition waits for the AI players to be placed.
        yield return null;
        while (Array.Exists(Players, player => player is AIPlayer ai && !ai.initialized))
        {
            yield return null;
        }
        OnAIPlayersCreated();

        // An online client follows the server's competition state.
        if (!Configure.Instance.IsOnline || NetworkServer.active)
        {
            SetCompetitionState(CompetitionState.Started);
        }
    }

    T CreatePlayer<T>(string prefab) where T : Player
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(prefab));
        go.transform.position = startArea.position + Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward * UnityEngine.Random.Range(0f, startArea.EndRadius);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Online, the character of another machine's player, named after it.
    /// </summary>
    public Player CreateOnlinePlayer(string playerName)
    {
        Player player = CreatePlayer<Player>(USER_PLAYER_PREFAB);
        player.playerName = playerName;
        return player;
    }

    public override void Update()
    {
        base.Update();
        if (competitionState != CompetitionState.Started) { return; }

        Game.CurrentCompetition.timeLeft -= Time.deltaTime;
        if (Game.CurrentCompetition.timeLeft <= 0f)
        {
            Game.CurrentCompetition.timeLeft = 0f;
            SetCompetitionState(CompetitionState.Finished);
        }
    }

    public void SetCompetitionState(CompetitionState state)
    {
        if (state == competitionState) { return; }

        competitionState = state;
        if (state == CompetitionState.Started)
        {
            OnCompetitionStart();
        }
    }

    public void AddPlayer(Player player)
    {
        Players = new List<Player>(Players) { player }.ToArray();
        onPlayerJoined(player);
    }

    public void RemovePlayer(Player player)
    {
        Players = Array.FindAll(Players, other => other != player);
        onPlayerleft(player);
    }

    /// <summary>
    /// The depth of the water from the ice down to the lake's bottom.
    /// </summary>
    public float GetWaterDepth(float x, float z)
    {
        return iceHeight - ActiveTerrain.SampleHeight(new Vector3(x, 0f, z));
    }

    public float GetWaterDepth(Vector3 position)
    {
        return GetWaterDepth(position.x, position.z);
    }
}
