/*
 * Runs a shrinking storm circle for battle mode. Once, a chain of nested circular areas is built
 * from a random end area outward to one that covers the terrain, and the chain is stored largest
 * first. A countdown in Update drives the cycle Beginning, PreShrink, Shrinking, Static and back
 * to PreShrink, and during Shrinking the visualizer's position and scale are interpolated from the
 * current area to the next. Online, the server generates the areas and broadcasts state, area
 * index and timer after each change; clients ask for that state and rebuild the visual through
 * Refresh, or take a whole area list through SetAreas. Every frame, fog, post-process strength,
 * storm sound and player checks follow the local player's distance to the visualizer's edge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using IceEngine;

public class BattleArea : MonoBehaviour {
    public LevelScene level;
    /// <summary>
    /// After generation, index 0 is the largest area and the last entry is the END area, so play
    /// walks this list from the outside in.
    /// </summary>
    [HideInInspector]public List<BattleAreaPosition> fishingAreas;
    [SerializeField] private float fogIntensity = 0.5f;
    [SerializeField] private GameObject visualizerPrefab;
    /// <summary>
    /// Its x and z scale is the storm diameter and its position is the storm centre; most distance
    /// tests read the radius back as localScale.x * 0.5.
    /// </summary>
    [ReadOnly]public GameObject visualizer;
    [SerializeField] private Material stormPostFXMaterial;
    [SerializeField] private Material skyboxBlockerMaterial;
    StormPostProcessEffect stormPostFX;

    bool currentIsLast;
    bool playShrinkWarningSFX;

    public BattleAreaPosition currentArea { get; private set; }
    public BattleAreaPosition nextArea { get; private set; }

    private MiniMap minimap;
    Transform player;
    Transform visualizerSkyboxBlocker;

    /// <summary>
    /// Static, so it persists across instances until OnDestroy resets it; Refresh sets it once a
    /// client has applied a sync.
    /// </summary>
    public static bool refreshedForClient { get; private set; }

    #region TIMERS
    /// <summary>
    /// Durations in seconds. SetupCycleTimes overwrites the shrink and pre-shrink lengths, and a
    /// Static duration of zero sends Static straight on to PreShrink on the next frame.
    /// </summary>
    float TIME_BEGINNING = 6f;
    float TIME_SHRINKING = 60f;
    float TIME_PRESHRINK = 90f;
    float TIME_STATICSTATE = 0f;
    [SerializeField] int cycleCount = 6;
    /// <summary>
    /// Splits the competition time evenly into cycleCount cycles, each a pre-shrink wait followed
    /// by a shrink. For example, 600 over 6 cycles gives 100 per cycle: 60 shrinking and 40
    /// pre-shrink. 300 gives 50, which is at most 60, so shrinking drops to 30 and pre-shrink is
    /// 20.
    /// </summary>
    void SetupCycleTimes(float competitionTime)
    {
        float t = competitionTime / cycleCount;
        if(t <= 60f)
        {
            TIME_SHRINKING = 30f;
            
        }
        TIME_PRESHRINK = t - TIME_SHRINKING;

        Debug.Log("BattleArea.SetupCompetitionTimes, competitionTime:" + competitionTime + " -> "+ TIME_SHRINKING +" | "+ TIME_PRESHRINK);
    }

    /// <summary>
    /// Remaining seconds in the current state, counted down by Update; Client_SyncBattleMode and
    /// SetAreas overwrite it with a received value.
    /// </summary>
    public float moveTimer { get; private set; }
    #endregion

    #region AREA_INDEXIN
    /// <summary>
    /// After OnCompetitionStart and after each GetNextPosition this is the index of nextArea, which
    /// is how Refresh reads it.
    /// </summary>
    public int currentAreaIndex { get; set; }

    #endregion

    public enum StormState
    {
        Beginning,
        Static,
        PreShrink,
        Shrinking
    }

    public StormState state { get; private set; }

    #region EventListeners
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check even when nothing
    /// has subscribed.
    /// </summary>
    public static event System.Action<StormState> OnStormStateChange = (state) => { };
    #endregion

    /// <summary>
    /// One id serves both the client's empty request and the server's BattleModeSyncMessage reply.
    /// </summary>
    private const short SYNC_BATTLEMODE_MSG = 217;

    // Use this for initialization
    private MyNetworkManager networkManager;
    /// <summary>
    /// Destroys itself unless battle mode is on, reading the network manager's flag when online and
    /// the local configuration otherwise. Order matters below: fishingAreas must be filled before
    /// the visualizer is placed on fishingAreas[0], and the visualizer must exist before its last
    /// child is taken as the skybox blocker.
    /// </summary>
    void Start () {
        //Return if not battle mode
        bool isOnlineBattle = Configure.Instance.BattleMode;
        if (Configure.Instance.IsOnline)
        {
            isOnlineBattle = ((MyNetworkManager)NetworkManager.singleton).playerManager.battleMode;
        }
        if (!isOnlineBattle) {
            Debug.Log(" IsBattleMode() == false! tuhotaan BattleArea!");
            Destroy(gameObject);
            return;
        }

        //Init network
        if (Configure.Instance.IsOnline)
        {
            if(networkManager == null)
            {
                networkManager = (MyNetworkManager)NetworkManager.singleton;
            }

            //Register for message
            networkManager.battleArea = this;
            if (NetworkServer.active)
            {
                NetworkServer.RegisterHandler(SYNC_BATTLEMODE_MSG, Server_SyncBattleMode);
            }
            else
            {
                networkManager.client.RegisterHandler(SYNC_BATTLEMODE_MSG, Client_SyncBattleMode);
                // Clients derive the cycle times themselves from the competition time scaled by
                // 60, because on the server this happens inside GenerateAreas, which clients do
                // not run.
                SetupCycleTimes(Game.CurrentCompetition.competitionTime * 60f);
                networkManager.RequestBattleAreas();
            }
        }

        //First wait for beginning time over -> Static
        moveTimer = TIME_BEGINNING;

        //Timer
        if (!Configure.Instance.VR)
        {
            // Outside VR the timer UI is instantiated under this object; in VR, FindVRUI waits for
            // the scene's VR UI instead, so timerUI can stay null for some frames.
            timerUIobject = Instantiate(timerPrefab);
            timerUIobject.transform.SetParent(transform,true);
            timerUI = timerUIobject.GetComponent<BattleModeTimerUI>();
        }
        else
        {
            StartCoroutine(FindVRUI());
        }
        playerAtStorm = false;

        //Make visualizer
        visualizer = Instantiate(visualizerPrefab);
        visualizer.transform.SetParent(transform);

        //Find level if not assigned
        if (level == null)
        {
            level = GetComponentInParent<LevelScene>();
        }

        //Store all points to list
        fishingAreas = new List<BattleAreaPosition>();
        // Collects every authored BattleAreaPosition below this object as a candidate end
        // position; GenerateAreas keeps one and destroys the rest.
        foreach (BattleAreaPosition point in GetComponentsInChildren<BattleAreaPosition>())
        {
            fishingAreas.Add(point);
        }

        //Subscribe for competition start
        LevelScene.OnCompetitionStart += OnCompetitionStart;

        //Set stage
        state = StormState.Beginning;

        if (Configure.Instance.IsOnline)
        {
            if (NetworkServer.active)
            {
                //Generate areas
                GenerateAreas();
            }
            else
            {
                //empty message to ask for areas
                networkManager.client.Send(SYNC_BATTLEMODE_MSG, new EmptyMessage());
            }
        }
        else
        {
            GenerateAreas();
        }

        //Set visual area
        Vector3 position = fishingAreas[0].transform.position;
        float radius = fishingAreas[0].radius;
        visualizer.transform.position = position;
        // Diameter on x and z, fixed height of 35 on y.
        visualizer.transform.localScale = new Vector3(radius * 2f, 35f, radius * 2f);
        // The visualizer's last child is the skybox blocker that UpdateFog moves and rescales.
        visualizerSkyboxBlocker = visualizer.transform.GetChild(visualizer.transform.childCount - 1);

        //Add PostProcess component to camera
        AddPostProcessToCamera();

        minimap = MiniMap.Instance;
        StartCoroutine(SetFogColor());
    }

    /// <summary>
    /// Polls once per frame until a VRIngameUI exists, then uses its timer.
    /// </summary>
    IEnumerator FindVRUI()
    {
        VRIngameUI go = null;
        while ((go = FindObjectOfType<VRIngameUI>()) == null)
        {
            yield return null;
        }
        timerUI = go.battleModeTimerUI;
    }
    /// <summary>
    /// Waits three frames, then sets the fog colour for the competition's time of day; any other
    /// value leaves the fog colour as it was.
    /// </summary>
    IEnumerator SetFogColor() {
        yield return null;
        yield return null;
        yield return null;

        switch (Game.CurrentCompetition.timeOfDay) {
            case TimeOfDay.Morning:
                RenderSettings.fogColor = fog_morning;
                break;
            case TimeOfDay.Noon:
                RenderSettings.fogColor = fog_noon;
                break;
            case TimeOfDay.Evening:
                RenderSettings.fogColor = fog_evening;
                break;
            case TimeOfDay.Night:
                RenderSettings.fogColor = fog_night;
                break;
        }
    }

    /// <summary>
    /// Reverses what Start set up. Without this, the static event and the registered message
    /// handler would keep referring to this destroyed object, and the static flag would carry over
    /// to the next instance.
    /// </summary>
    void OnDestroy()
    {
        LevelScene.OnCompetitionStart -= OnCompetitionStart;

        if (Configure.Instance.IsOnline && networkManager)
        {
            //Unregister all handlers
            if (NetworkServer.active)
            {
                NetworkServer.UnregisterHandler(SYNC_BATTLEMODE_MSG);
            }
            else if(networkManager && networkManager.client != null)
            {
                networkManager.client.UnregisterHandler(SYNC_BATTLEMODE_MSG);
            }

            networkManager.battleArea = null;
        }

        refreshedForClient = false;
    }

    /// <summary>
    /// Builds the chain from the inside out: a random authored point becomes the END area, then
    /// cycleCount - 1 larger areas are generated, each from the previous one. The list is then
    /// reversed so play runs outermost first; with cycleCount 6 the order becomes Area5, Area4,
    /// Area3, Area2, Area1, END.
    /// </summary>
    void GenerateAreas()
    {
        
        //Generate last area with random position first
        BattleAreaPosition lastPosition = fishingAreas[Random.Range(0,fishingAreas.Count)];
        BattleAreaPosition prevPosition = lastPosition;
        lastPosition.gameObject.name = "END";

        //Destroy all existing positions
        for (int i = fishingAreas.Count - 1; i >= 0; i--)
        {
            // Walks backward and destroys every authored point except the chosen end one.
            if(lastPosition != fishingAreas[i])
                Destroy(fishingAreas[i].gameObject);
        }

        //Clear the list and add EndArea
        fishingAreas = new List<BattleAreaPosition>();
        fishingAreas.Add(lastPosition);

        //Generate areas
        SetupCycleTimes(CompetitionSetup.Instance.competitionTime);
        int count = cycleCount;
        Terrain terrain = level.ActiveTerrain;
        // Half the terrain width is the upper bound that generated radii interpolate toward.
        float maxRadius = terrain.terrainData.size.x * 0.5f;
        for (int i = 1; i < count; i++)
        {
            BattleAreaPosition newPosition = GenerateArea(prevPosition, count, i , maxRadius);

            //Save position and set the new area as prev area
            fishingAreas.Add(newPosition);
            prevPosition = newPosition;
        }

        //Reverse list
        List<BattleAreaPosition> reversedFishingAreas = new List<BattleAreaPosition>(fishingAreas.Count);
        for (int i = fishingAreas.Count - 1; i >= 0; i--)
        {
            reversedFishingAreas.Add(fishingAreas[i]);
        }

        //Set first area
        currentArea = fishingAreas[0];
        fishingAreas = reversedFishingAreas;
    }
    /// <summary>
    /// Creates area number current of totalCount. Its radius is eased between the END radius and
    /// maxRadius, and its centre is placed at a random offset from parent.
    /// </summary>
    BattleAreaPosition GenerateArea(BattleAreaPosition parent, int totalCount ,int current, float maxRadius)
    {
        //Create area
        GameObject go = new GameObject("Area" + current);
        go.transform.SetParent(transform, false);
        BattleAreaPosition position = go.AddComponent<BattleAreaPosition>();

        //Calc linear roll
        float t = 1f - ((float)current / (float)totalCount);
        t *= t;
        t = 1f - t;

        //Lerp radius
        float radius = Mathf.Lerp(fishingAreas[0].radius, maxRadius, t);

        //Random position angle
        Terrain terrain = level.ActiveTerrain;
        // When radius exceeds parent.radius, offsetDist is negative and the random distance lies
        // between it and zero. Its size is then at most radius minus parent.radius, which keeps
        // the smaller parent circle inside the new one before clamping.
        float offsetDist = parent.radius - radius;
        float angle = Random.Range(0f, 360f);
        Vector3 pos = parent.transform.position;
        pos += Quaternion.Euler(0f, angle, 0f) * Vector3.forward * Random.Range(0f, offsetDist);

        if (terrain)
        {
            // Clamps the centre so the whole circle stays within the terrain's x and z extent.
            pos.x = Mathf.Clamp(pos.x, terrain.transform.position.x + radius, terrain.transform.position.x + terrain.terrainData.size.x - radius);
            pos.z = Mathf.Clamp(pos.z, terrain.transform.position.z + radius, terrain.transform.position.z + terrain.terrainData.size.z - radius);
        }
        else
        {
            Debug.LogError("Täällä ei pitäis olla..");
        }

        //Correct values for last area
        if (current == (totalCount-1))
        {
            // The outermost area is centred on the terrain with a radius of 0.71 of its width,
            // just over the half-diagonal of a square terrain, so for a square terrain it covers
            // every corner.
            pos.x = terrain.transform.position.x + (terrain.terrainData.size.x / 2f);
            pos.z = terrain.transform.position.z + (terrain.terrainData.size.z / 2f);

            radius = terrain.terrainData.size.x * 0.71f;
        }

        position.transform.position = pos;
        position.radius = radius;

        //fix Terrain height
        position.FixPositionToTerrain();

        return position;
    }

    void OnCompetitionStart()
    {
        // Runs only on the server or offline. Starting from index 0, it sets currentArea to
        // fishingAreas[0] and nextArea to fishingAreas[1], leaving currentAreaIndex at 1, the
        // index of nextArea.
        if (Configure.Instance.IsOnline && !NetworkServer.active)
        {
            return;
        }
        currentArea = fishingAreas[currentAreaIndex];

        //the list contains the end area, so we have always (at least) one fishingArea left.
        if (fishingAreas.Count <= 1)
        {
            Debug.LogError("Fishing areas count only " + fishingAreas.Count);
        }

        // Stops before the pre-increment would index past the end of the list.
        if (fishingAreas.Count <= currentAreaIndex + 1)
        {
            Debug.LogError("battlearea count: " + fishingAreas.Count + " current:" + currentAreaIndex);
            return;
        }

        nextArea = fishingAreas[++currentAreaIndex];
    }

    /// <summary>
    /// Sets the state and loads that state's duration into moveTimer, along with its UI and sound;
    /// callers fire OnStormStateChange and send the sync themselves.
    /// </summary>
    void ChangeState(StormState state)
    {
        //Set new state
        this.state = state;

        //Init state
        switch (state)
        {
            case StormState.Beginning:
                moveTimer = TIME_BEGINNING;
                break;
            case StormState.Static:
                moveTimer = TIME_STATICSTATE;
                // The shrink-end sound is skipped once the competition has no time left.
                if(Game.CurrentCompetition.timeLeft > 0f)
                {
                    warningSFX.PlayOneShot(ShrinkEnd);
                }
                break;
            case StormState.PreShrink:

                // At the last index there is nothing left to shrink to, so the timer is set to
                // float.MaxValue and hidden, which holds the storm in PreShrink for the rest of
                // the match.
                if (currentAreaIndex == (fishingAreas.Count - 1))
                {
                    moveTimer = float.MaxValue;
                    timerUI.Hide();
                }
                else
                {
                    if (Configure.Instance.VR && VRTutorial.Instance)
                    {
                        VRTutorial.Instance.Show(Translate.String("#STORM_STAGE_PRESHRINK"), 10f, 0f);
                    }
                    timerUI.Show("#STORM_STAGE_PRESHRINK");
                    moveTimer = TIME_PRESHRINK;
                    // Arms the one-shot warning sound that Update plays near the end of the
                    // pre-shrink.
                    playShrinkWarningSFX = true;
                }
                break;
            case StormState.Shrinking:
                if (Configure.Instance.VR && VRTutorial.Instance)
                {
                    VRTutorial.Instance.Show(Translate.String("#STORM_STAGE_SHRINKING"), 10f, 0f);
                }
                timerUI.Show("#STORM_STAGE_SHRINKING");
                moveTimer = TIME_SHRINKING;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ChangeState must run before moveTimer is assigned, because it resets the timer to the
    /// state's full duration; the received remaining time then replaces that value, and Refresh
    /// redraws the storm from it.
    /// </summary>
    void Client_SyncBattleMode(NetworkMessage netMsg)
    {
        var message = netMsg.ReadMessage<BattleModeSyncMessage>();

        this.currentAreaIndex = message.currentAreaIndex;
        ChangeState((StormState)message.currentState);
        this.moveTimer = message.currentTime;

        Refresh();
    }

    /// <summary>
    /// Answers a client's empty request by sending the current state to that connection only.
    /// </summary>
    void Server_SyncBattleMode(NetworkMessage netMsg)
    {
        //Refresh storm for client
        SendSyncMessage(netMsg.conn.connectionId);
    }

    // Update is called once per frame
    void Update () {
        //Freeze fog distance
        UpdateFog();

        //Check for the player
        CheckLocalPlayer();

        //Update timer
        moveTimer -= Time.deltaTime;

        if (timerUI)
        {
            // The cast to uint drops the fraction, so 59.7 seconds shows as 0:59.
            timerUI.TimeInSeconds = (uint)moveTimer;
        }

        // Plays once per pre-shrink, timed so the clip ends 3 seconds after the timer reaches
        // zero; a 10-second clip starts with 7 seconds left.
        if (playShrinkWarningSFX && moveTimer <= (preShrinkWarning.length - 3f))
        {
            playShrinkWarningSFX = false;
            warningSFX.clip = preShrinkWarning;
            warningSFX.Play();
        }

        //On end of cuyrrent time
        switch (state)
        {
            case StormState.Beginning:
                if (moveTimer < 0f)
                {
                    //Show warning state;
                    ChangeState(StormState.PreShrink);

                    //set the start area
                    currentArea = fishingAreas[0];
                    // This first transition uses areas 0 and 1 directly; currentAreaIndex is left
                    // to OnCompetitionStart or to a sync.
                    nextArea = fishingAreas[1];
                    DisplayNextAreaInMap();

                    OnStormStateChange(state);
                    InfoPopupHandler.DisplayInfoMessage("#STORM_WARNING_ABOUT_TO_SHRINK", 10f, 0f);

                    //Sync the myllärinen :)
                    SendSyncMessage();
                }
                break;
            case StormState.Static:
                // ChangeState runs before GetNextPosition, so its last-area check sees the index
                // from before this step's increment.
                if (moveTimer < 0f)
                {
                    //Show warning state;
                    ChangeState(StormState.PreShrink);

                    //Check for next area
                    GetNextPosition();
                    DisplayNextAreaInMap();

                    OnStormStateChange(state);
                    if (currentAreaIndex < fishingAreas.Count) // Don't display at the end
                    {
                        InfoPopupHandler.DisplayInfoMessage("#STORM_WARNING_ABOUT_TO_SHRINK", 10f, 0f);
                    }

                    //Sync the myllärinen :)
                    SendSyncMessage();
                }
                break;
            case StormState.PreShrink:
                if (moveTimer < 0f)
                {
                    ChangeState(StormState.Shrinking);
                    OnStormStateChange(state);

                    //Sync the myllärinen :)
                    SendSyncMessage();
                }
                break;
            case StormState.Shrinking:
                if (minimap)
                {
                    minimap.UpdateStormMarker(visualizer.transform);
                }
                // While time remains, the visualizer is interpolated toward nextArea. At zero it
                // settles into Static, whose zero duration moves it on to PreShrink on the next
                // frame.
                if (moveTimer >= 0f)
                {
                    MoveTowardsNext();
                }
                else
                {
                    ChangeState(StormState.Static);
                    OnStormStateChange(state);

                    //Sync the myllärinen :)
                    SendSyncMessage();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs only on the server. The default negative connectionID broadcasts to all clients; any
    /// other value sends the state, area index and remaining time to that connection alone.
    /// </summary>
    public void SendSyncMessage(int connectionID = -1)
    {
        if (!Configure.Instance.IsOnline)
        {
            return;
        }

        //Only server can send the message
        if (!NetworkServer.active)
        {
            return;
        }

        //Create message
        var message = new BattleModeSyncMessage()
        {
            currentState = (byte)state,
            currentAreaIndex = currentAreaIndex,
            currentTime = moveTimer
        };

        //Send to all or specific client
        if (connectionID < 0)
        {
            NetworkServer.SendToAll(SYNC_BATTLEMODE_MSG, message);
        }
        else
        {
            NetworkServer.SendToClient(connectionID, SYNC_BATTLEMODE_MSG, message);
        }
    }

    /// <summary>
    /// Rebuilds the visual from currentAreaIndex, state and moveTimer alone, treating the index as
    /// nextArea and the one before it as currentArea, both clamped into the list. For example, with
    /// index 2 in Shrinking, a 60-second shrink and 15 seconds left, t is 0.75 and the storm sits
    /// three quarters of the way from area 1 to area 2.
    /// </summary>
    public void Refresh()
    {
        //set the start area
        currentArea = fishingAreas[Mathf.Clamp(currentAreaIndex - 1, 0, fishingAreas.Count - 1)];
        nextArea = fishingAreas[Mathf.Clamp(currentAreaIndex, 0, fishingAreas.Count - 1)];

        // Outside Shrinking, t stays 0, so the storm sits exactly on currentArea.
        float t = 0f;
        if(state == StormState.PreShrink)
        {
            if (Configure.Instance.VR && VRTutorial.Instance)
            {
                VRTutorial.Instance.Show(Translate.String("#STORM_STAGE_PRESHRINK"), 10f, 0f);
            }
            timerUI.Show( "#STORM_STAGE_PRESHRINK");
        }
        else if(state == StormState.Shrinking)
        {
            t = 1f - (moveTimer / TIME_SHRINKING);
            if (Configure.Instance.VR && VRTutorial.Instance)
            {
                VRTutorial.Instance.Show(Translate.String("#STORM_STAGE_SHRINKING"), 10f, 0f);
            }
            timerUI.Show("#STORM_STAGE_SHRINKING");
        }

        //position
        visualizer.transform.position = Vector3.Lerp(currentArea.transform.position, nextArea.transform.position, t);

        //scale
        float scale = Mathf.Lerp(currentArea.radius, nextArea.radius, t);
        visualizer.transform.localScale = new Vector3(scale * 2f, 35f, scale * 2f);

        //minimap
        DisplayNextAreaInMap();
        if (minimap)
        {
            minimap.UpdateStormMarker(visualizer.transform);
        }
        refreshedForClient = true;
    }

    #region UserFeedback
    /// <summary>
    /// Static, so the move-out popup shows once per entry into the storm; Start resets it.
    /// </summary>
    private static bool playerAtStorm;

    #region TimerUI
    [SerializeField]private GameObject timerPrefab;
    private GameObject timerUIobject;
    private BattleModeTimerUI timerUI;
    #endregion

    #endregion

    #region Fog
    [Header("Override fog color")]
    [SerializeField]Color fog_morning;
        [SerializeField]Color fog_noon;
        [SerializeField]Color fog_evening;
        [SerializeField]Color fog_night;
    #endregion

    #region Sound
    [Header("SFX")]
    [SerializeField] AudioSource warningSFX;
    [SerializeField] AudioClip preShrinkWarning;
    [SerializeField] AudioClip ShrinkEnd;
    [SerializeField,UnityEngine.Serialization.FormerlySerializedAs("audiosource")] AudioSource stormLoop;
    [SerializeField] float maxVolume;
    [SerializeField] float startSoundDistance;
    #endregion

    /// <summary>
    /// Does nothing until the level has a local player. Every effect here is keyed to how far the
    /// player is past the storm edge, dist - r.
    /// </summary>
    void UpdateFog()
    {
        //Get player for the first time
        if(player == null)
        {
            if (level.LocalPlayer == null)
            {
                return;
            }
            player = level.LocalPlayer.transform;
        }

        //Calc distance from player to storm edge
        Transform wall = visualizer.transform;
        float r = wall.localScale.x * 0.5f;
        float dist = Vector3.Distance(wall.position, player.position);
        // diffmax is 2 units more than the distance past the edge, so the fog begins 2 units
        // inside the edge. t rises linearly over 7.5 units: at the edge it is 0.27, and it reaches
        // 1 at 5.5 units outside.
        float diffmax = dist - r + 2f;

        //Set PostFX PP if player is inside
        float postFXmaxdist = 7.5f;
        float t = Mathf.Clamp01(diffmax / postFXmaxdist);

        var color = skyboxBlockerMaterial.color;

        //Sound
        float pt = Mathf.Clamp01((dist + startSoundDistance - r) / startSoundDistance);
        pt = (pt + 2f * pt * pt) / 3f;
        stormLoop.volume = Mathf.Lerp(0f, maxVolume, pt);

        // In VR only the skybox blocker fades, from 50 units inside the edge to opaque at it.
        // While fishing, the post-process starts 6 units inside and the blocker fades over 25
        // units.
        if (Configure.Instance.VR)
        {
            color.a = Mathf.Clamp01((dist - r + 50f) / 50f);
        }
        else if (level.LocalPlayer.inFishingState)
        {
            stormPostFXMaterial.SetFloat("_FogStr", Mathf.Clamp01((dist - r + 6) / postFXmaxdist));
            color.a = Mathf.Clamp01((dist - r + 25f) / 25f);
        }
        else
        {
            stormPostFXMaterial.SetFloat("_FogStr", t);
            color.a = t;
        }

        skyboxBlockerMaterial.color = color;

        // With the default fogIntensity of 0.5, the peak density is 0.2, interpolated from 0.004
        // at t = 0.
        float maxfog = this.fogIntensity * 0.4f;

        //Handle standard fog
        RenderSettings.fogStartDistance = Mathf.Lerp(100f, Configure.Instance.RTSCamera ? 5f : 0f, t);
        RenderSettings.fogDensity = Mathf.Lerp(0.004f, maxfog, t);

        //Handle players and overlaying fx in storm area
        if (t > 0.75f)
        {
            if (!playerAtStorm)
            {
                if (Configure.Instance.VR && VRTutorial.Instance)
                {
                    VRTutorial.Instance.Show(Translate.String("#STORM_WARNING_MOVE_OUT"), 5f, 0f);
                }
                else
                {
                    InfoPopupHandler.DisplayInfoMessage("#STORM_WARNING_MOVE_OUT", 5f, 0f);
                }

                playerAtStorm = true;
            }

            // Past that point the blocker is centred on the player; otherwise it returns to the
            // visualizer centre at scale 1.3.
            visualizerSkyboxBlocker.localScale = Vector3.one * 2f;
            visualizerSkyboxBlocker.position = player.transform.position;

        }
        else
        {
            if (playerAtStorm)
            {
                playerAtStorm = false;
            }
            visualizerSkyboxBlocker.localPosition = Vector3.zero;
            visualizerSkyboxBlocker.localScale = Vector3.one * 1.3f;
        }
    }

    /// <summary>
    /// Retries MiniMap.Instance if Start found none.
    /// </summary>
    void DisplayNextAreaInMap()
    {
        if(minimap == null)
        {
            minimap = MiniMap.Instance;
        }

        if (minimap)
        {
            minimap.ShowStormTarget(nextArea.transform.position, nextArea.radius);
        }
    }

    /// <summary>
    /// A flat test in x and z only; points exactly on the rim count as outside. Returns false
    /// before any nextArea is set.
    /// </summary>
    public bool InsideTargetArea(Vector3 worldPos)
    {
        if(nextArea == null)
        {
            return false;
        }

        float dx = worldPos.x - nextArea.transform.position.x;
        float dz = worldPos.z - nextArea.transform.position.z;
        float r = nextArea.radius;
        return (r * r) > (dx * dx + dz * dz);
    }

    /// <summary>
    /// Tests against the visualizer's present circle, which moves during Shrinking, rather than any
    /// stored area; currentArea only gates the check.
    /// </summary>
    public bool InsideAllowedArea(Vector3 worldPos)
    {
        if (currentArea == null)
        {
            return false;
        }

        float dx = worldPos.x - visualizer.transform.position.x;
        float dz = worldPos.z - visualizer.transform.position.z;
        float r = visualizer.transform.localScale.x * 0.5f;
        return (r * r) > (dx * dx + dz * dz);
    }

    void MoveTowardsNext()
    {
        // t goes from 0 at the start of the shrink to 1 when moveTimer reaches 0; for example, 30
        // of 60 seconds left gives 0.5, midway in both position and radius.
        float t = 1f - (moveTimer / TIME_SHRINKING);

        //position
        Vector3 position = Vector3.Lerp(currentArea.transform.position, nextArea.transform.position, t);
        visualizer.transform.position = position;

        //scale
        float scale = Mathf.Lerp(currentArea.radius, nextArea.radius, t);
        visualizer.transform.localScale = new Vector3(scale * 2f, 35f, scale * 2f);

        // AI fishing checks run only offline.
        if (!Configure.Instance.IsOnline)
        {
            CheckAIPlayers();
        }
    }

    private bool prevPlayerCanDrill;
    /// <summary>
    /// Reports drillable-area changes only when the answer flips, so UserPlayer.EnterDrillableArea
    /// is not called every frame. It also forces a fishing player to stop once their spot is no
    /// longer drillable.
    /// </summary>
    void CheckLocalPlayer()
    {
        if(level == null || level.LocalPlayer == null)
        {
            return;
        }

        switch (level.LocalPlayer.CurrentState)
        {
            case Player.PlayerState.Running:
            case Player.PlayerState.Idle:
                bool canDrill = level.LocalPlayer.CanDrillAtPoint(level.LocalPlayer.transform.position);
                if (canDrill != prevPlayerCanDrill)
                {
                    prevPlayerCanDrill = canDrill;
                    UserPlayer.EnterDrillableArea(canDrill);
                }
                break;
            case Player.PlayerState.Fishing:
                if (!level.LocalPlayer.CanDrillAtPoint(level.LocalPlayer.transform.position))
                {
                    level.LocalPlayer.FishingLogic.ForceStopFishing();
                }
                break;
            case Player.PlayerState.Drilling:
            case Player.PlayerState.Disabled:
                //ignore player
                return;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies the same fishing-stop rule to every non-local player; each of them must be an
    /// AIPlayer for the cast to succeed.
    /// </summary>
    void CheckAIPlayers()
    {
        for (int i = 0; i < level.Players.Length; i++)
        {
            //Skip if is local player
            if (level.Players[i] == level.LocalPlayer)
            {
                continue;
            }

            AIPlayer player = (AIPlayer)level.Players[i];

            switch (player.CurrentState)
            {
                case Player.PlayerState.Fishing:
                    if (!player.CanDrillAtPoint(player.transform.position))
                    {
                        player.FishingLogic.ForceStopFishing();
                    }
                    break;
                case Player.PlayerState.Drilling:
                case Player.PlayerState.Disabled:
                    //ignore player
                    continue;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Advances one area: the old nextArea becomes current, and the next index, if one exists,
    /// becomes nextArea. Past the end of the list, nextArea keeps its value and currentIsLast is
    /// set.
    /// </summary>
    void GetNextPosition()
    {
        currentAreaIndex++;
        currentArea = nextArea;
        if (currentAreaIndex >= fishingAreas.Count)
        {
            currentIsLast = true;
        }
        else
        {
            nextArea = fishingAreas[currentAreaIndex];
        }
    }

    /// <summary>
    /// First scans the level's predefined fishing positions as a ring from a random start, so each
    /// is tried once. During Shrinking a position must lie inside the target area; otherwise it
    /// must lie inside the current storm. If none qualifies, or the scan is skipped, a random point
    /// is picked, and the method returns false when the water there is too shallow, although
    /// drillablePosition is still set.
    /// </summary>
    public bool GetDrillablePosition(out Vector3 drillablePosition, bool searchAIPositions = true)
    {
        //Check AI predefined positions first
        if (searchAIPositions)
        {
            int areasCount = level.fishingPositions.AreasAmount;
            int seed = Random.Range(0, areasCount);
            int idx = seed;
            do
            {
                Vector3 newPosition = level.fishingPositions.GetPosition(idx);

                if (state == StormState.Shrinking)
                {
                    if (InsideTargetArea(newPosition))
                    {
                        drillablePosition = newPosition;
                        return true;
                    }
                }
                else if (InsideAllowedArea(newPosition))
                {
                    drillablePosition = newPosition;
                    return true;
                }
                idx++;
                if (idx >= areasCount)
                {
                    idx = 0;
                }
            } while (idx != seed);
        }


        Vector3 offset = visualizer.transform.position;
        float distance;
        if(state == StormState.Shrinking)
        {
            offset = nextArea.transform.position;
            // Distance is (1 - r²) of the radius for r in [0.2, 0.9]: r 0.2 gives 0.96 and r 0.9
            // gives 0.19, so points fall between about a fifth of the radius and near the edge,
            // never at the centre.
            float rand = Random.Range(0.2f, 0.9f);
            rand = 1f - (rand * rand);
            distance = rand * nextArea.radius;
        }
        else
        {
            distance = (1f - Mathf.Pow(Random.Range(0.2f, 0.9f),2f)) * visualizer.transform.localScale.x * 0.5f;
        }
        Vector3 rotationOffsetToFishingArea = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * (Vector3.forward * distance);
        drillablePosition = offset + rotationOffsetToFishingArea;
        drillablePosition.y = level.ActiveTerrain.SampleHeight(drillablePosition);
        if(level.GetWaterDepth(drillablePosition) < Player.MIN_WATER_DEPTH)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the same distance rule around the storm centre. The maximum applies only when a
    /// positive minimum is given: min 5 with max 20 clamps the distance to [5, 20], while a max on
    /// its own is ignored. Height is sampled, but water depth is not checked.
    /// </summary>
    public Vector3 GetPositionInside(float minDistanceFromCenter = -1f, float maxDistanceFromCenter = -1f)
    {
        if(visualizer == null)
        {
            return Vector3.zero;
        }

        Vector3 center = visualizer.transform.position;
        float distance = (1f - Mathf.Pow(Random.Range(0.2f, 0.9f),2f)) * visualizer.transform.localScale.x * 0.5f;
        maxDistanceFromCenter = maxDistanceFromCenter > 0f ? maxDistanceFromCenter : float.MaxValue;

        if (minDistanceFromCenter > 0f)
        {
            distance = Mathf.Clamp(distance, minDistanceFromCenter, maxDistanceFromCenter);
        }

        Vector3 rotationOffset = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * (Vector3.forward * distance);
        Vector3 newPosition = center + rotationOffset;
        newPosition.y = level.ActiveTerrain.SampleHeight(newPosition);

        return newPosition;
    }

    /// <summary>
    /// Uses the full 3D distance to the visualizer centre, so height differences count, and points
    /// on the rim count as inside.
    /// </summary>
    public bool EndAreaContains(Vector3 position)
    {
        return Vector3.Distance(visualizer.transform.position, position) <= visualizer.transform.localScale.x * 0.5f;
    }

    #region PostFX
    /// <summary>
    /// Skipped in VR. Elsewhere the level camera gets the effect built on stormPostFXMaterial,
    /// whose _FogStr value UpdateFog sets each frame.
    /// </summary>
    private void AddPostProcessToCamera()
    {
        if (Configure.Instance.VR)
        {
            return;
        }

        stormPostFX = level.levelCamera.gameObject.AddComponent<StormPostProcessEffect>();
        stormPostFX.mat = stormPostFXMaterial;
    }
    #endregion

    /// <summary>
    /// Replaces the area list with preset centres and radii, and the two arrays must be the same
    /// length. State and timer are restored directly, without ChangeState, so no UI or sound is
    /// triggered. Here index is taken as currentArea, and nextArea is the entry after it, clamped
    /// to the last area.
    /// </summary>
    public void SetAreas(int index, StormState state, float currentTimer, Vector3[] areas_Center, float[] areas_radius)
    {
        //Clear old areas
        if(fishingAreas == null)
        {
            fishingAreas = new List<BattleAreaPosition>();
        }
        fishingAreas.Clear();

        //Set timer and state
        this.moveTimer = currentTimer;
        this.state = state;

        //Add all areas
        int count = areas_Center.Length;
        for (int i = 0; i < count; i++)
        {
            fishingAreas.Add(AddPresetArea(areas_Center[i], i, areas_radius[i], count));
        }

        //Set current index
        this.currentAreaIndex = index;
        currentArea = fishingAreas[this.currentAreaIndex];
        nextArea = fishingAreas[Mathf.Clamp(this.currentAreaIndex + 1,0, (count - 1))];
    }
    BattleAreaPosition AddPresetArea(Vector3 center, int current, float radius, int count)
    {
        //Create area
        GameObject go = new GameObject((current == (count - 1) ? "END" : "Area" + (count - current - 1)));
        go.transform.SetParent(transform, false);
        go.transform.position = center;

        BattleAreaPosition position = go.AddComponent<BattleAreaPosition>();
        position.radius = radius;

        //fix Terrain height
        position.FixPositionToTerrain();

        return position;
    }
}

/// <summary>
/// A circle on the terrain: the transform gives the centre and radius gives the size.
/// </summary>
public class BattleAreaPosition : MonoBehaviour {
    public float radius;

    /// <summary>
    /// Snaps y to the height of Terrain.activeTerrain and resets scale and rotation; does nothing
    /// when there is no active terrain.
    /// </summary>
    public void FixPositionToTerrain()
    {
        Terrain terrain = Terrain.activeTerrain;

        if (terrain == null)
        {
            return;
        }

        float yPoint = terrain.SampleHeight(transform.position);
        transform.position = new Vector3(transform.position.x, yPoint, transform.position.z);
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }
}
