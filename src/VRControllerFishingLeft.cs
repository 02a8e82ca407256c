/*
 * Drives the left VR hand in the fishing scene. A trigger press lowers or raises the jig depending
 * on the rod state, and an upward jerk of the controller also raises it. The touchpad or
 * thumbstick scrolls the depth indicator. The hand also carries a map canvas, opened from the left
 * side of the pad, where the player's arrow and markers for other players are placed from world
 * positions each frame. Start hooks controller, pause, rod-state and player join/leave events,
 * which OnDestroy unhooks, and LoadMap must run before InitMapIcons because the latter reads the
 * map loader and terrain size it sets.
 */
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRTK;

public class VRControllerFishingLeft : VRControllerBase
{
    [SerializeField]
    FishingScene scene;
    [SerializeField]
    LineControllerVR lineController;
    [SerializeField]
    GameObject model;
    [SerializeField]
    VRControllerFishingRight rightController;
    UserPlayerFishingLogic player;
    [SerializeField]
    GameObject debugCanvas;

    [SerializeField]
    Text teksti;

    [SerializeField]
    GameObject handle;

    /// <summary>
    /// Ring buffer of the controller's per-frame vertical movement over the last ARRAY_SIZE frames.
    /// Update writes one slot per frame and then sums every slot into heightChangeTotal, so the
    /// total is the net rise over roughly the last 60 frames.
    /// </summary>
    int currentHeightIndex = 0;
    const int ARRAY_SIZE = 60;
    float[] heightChange = new float[ARRAY_SIZE];
    float prevHeight = 0;
    float heightChangeTotal = 0;
    /// <summary>
    /// Scale applied to every depth indicator move, both from the pad and from the stick.
    /// </summary>
    public float scrollSpeed = 0.1f;

    bool paused = false;
    UserPlayer userPlayer = null;

    protected override void Start()
    {
        base.Start();

        // LoadMap runs first because InitMapIcons runs up to its first yield right away and reads
        // the map loader's image size immediately.
        LoadMap();
        StartCoroutine(InitMapIcons());

        model.SetActive(false);
        debugCanvas.SetActive(false);
        player = scene.playerLogic;
        trackedController.TriggerClicked += OnTrigger;
        // Seeding the previous height makes the first Update record zero movement rather than the
        // controller's full world height.
        prevHeight = transform.position.y;
        for (int i = 0; i < ARRAY_SIZE; ++i)
        {
            heightChange[i] = 0.0f;
        }

        // Oculus input arrives through VRTK controller events, and the component is added if
        // missing. Other controllers use the pad click/unclick pair that sets touchingPad.
        if (Configure.Instance.Oculus)
        {
            VRTK_ControllerEvents events = GetComponent<VRTK_ControllerEvents>();
            if (!events)
            {
                events = gameObject.AddComponent<VRTK_ControllerEvents>();
            }
            events.TouchpadAxisChanged += TouchJoysticChanged;
            events.ButtonAPressed += OculusTouchButtonX;
        }
        else
        {
            trackedController.PadClicked += TouchStart;
            trackedController.PadUnclicked += TouchEnd;
        }
        SetTooltip(Tooltip.Trigger, true);
        FishingScene.rodStateChanged += RodStateChanged;
        StartCoroutine(SetHandleLayer());
        PauseScene.onPause += OnPause;
        PauseScene.onUnpause += OnUnpause;
        canvas.SetActive(false);

        if (Configure.Instance.IsOnline)
        {
            LevelScene.onPlayerJoined += AddEnemy;
            LevelScene.onPlayerleft += RemoveEnemy;

            // One marker slot per other player, so the match size minus the local player. Markers
            // start far off the map at y -10000 until a player is bound to them, and sibling index
            // 1 puts them just after the first child so later siblings draw over them.
            enemyMarkers = new RectTransform[((MyNetworkManager)NetworkManager.singleton).matchSize - 1];
            for (int i = 0; i < enemyMarkers.Length; i++)
            {
                GameObject go = Instantiate(enemyMarkerPrefab);
                go.transform.SetParent(locationMarker.transform.parent, false);
                go.transform.localPosition = Vector3.up * -10000;
                go.transform.localScale = Vector3.one * 0.3f;
                go.transform.SetSiblingIndex(1);
                enemyMarkers[i] = go.GetComponent<RectTransform>();
            }
            enemies = new Transform[enemyMarkers.Length];
            // Players already present at Start are bound here, skipping the local player. Later
            // arrivals come through onPlayerJoined.
            Player[] players = Configure.Instance.CurrentLevel.Players;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].isLocalPlayer)
                {
                    continue;
                }
                AddEnemy(players[i]);
            }
        }
        else
        {
            // Offline, the level's own players get markers instead of networked ones.
            MakeAIMarkers();
        }
    }

    System.Collections.IEnumerator SetHandleLayer()
    {
        yield return null;
        yield return null;
        handle.layer = LayerMask.NameToLayer("VRDrillHandle");
    }

    /// <summary>
    /// The trackedController check keeps the unsubscribe from touching a controller that is already
    /// gone.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (trackedController)
        {
            trackedController.TriggerClicked -= OnTrigger;
            trackedController.PadClicked -= TouchStart;
            trackedController.PadUnclicked -= TouchEnd;
        }

        FishingScene.rodStateChanged -= RodStateChanged;
        PauseScene.onPause -= OnPause;
        PauseScene.onUnpause -= OnUnpause;

        LevelScene.onPlayerJoined -= AddEnemy;
        LevelScene.onPlayerleft -= RemoveEnemy;
    }

    bool touchingPad;
    Coroutine movingDepthIndicator;
    float currentTouch;
    GameObject rod;

    /// <summary>
    /// Marks the pad as held for Update's scrolling. A press far to the left toggles the map: the
    /// unsigned angle from +x must exceed 130 degrees, so pad (-1, 0) gives 180 and toggles, while
    /// pad (0, 1) gives 90 and does not.
    /// </summary>
    private void TouchStart(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        touchingPad = true;

        if (uiController.padDownTooltip && uiController.padDownTooltip.activeSelf)
        {
            SetTooltip(Tooltip.PadDown, false);
        }

        float angle = Vector2.Angle(new Vector2(e.padX, e.padY), new Vector2(1, 0));
        if (angle > 130)
        {
            ToggleCanvas(!canvas.activeSelf);
        }
    }

    /// <summary>
    /// Stores the stick's y negated, so pushing up gives a negative value. At most one
    /// MovingTouchIndicator loop runs at a time, because movingDepthIndicator is only null once the
    /// previous loop has ended.
    /// </summary>
    private void TouchJoysticChanged(object sender, ControllerInteractionEventArgs e)
    {
        currentTouch = -e.touchpadAxis.y;

        if (movingDepthIndicator == null)
        {
            movingDepthIndicator = StartCoroutine(MovingTouchIndicator());
        }
    }

    void OnPause()
    {
        paused = true;
        canvas.SetActive(false);
    }

    void OnUnpause()
    {
        paused = false;
    }

    /// <summary>
    /// Forces the map closed while the equipment panel is shown, while a PopupScreen sits under the
    /// current screen, or while paused. Otherwise it applies the requested state.
    /// </summary>
    void ToggleCanvas(bool active)
    {
        if (EquipmentPanel.PanelDisplaying || Extensions.GetComponentFromChildrenRecursive<PopupScreen>(ScreenManager.Instance.PeekScene().transform))
        {
            active = false;
        }
        active = !paused && active;
        canvas.SetActive(active);
    }

    /// <summary>
    /// Moves the depth indicator each frame while the stick is outside the 0.1 dead zone. A full
    /// push of 1 at 90 fps with scrollSpeed 0.1 moves about 0.0011 per frame. Clearing the handle
    /// on exit lets the next stick change start a new loop.
    /// </summary>
    System.Collections.IEnumerator MovingTouchIndicator()
    {
        while (Mathf.Abs(currentTouch) > 0.1f)
        {
            yield return null;
            scene.MoveDepthIndicator(currentTouch * Time.deltaTime * scrollSpeed);
        }
        movingDepthIndicator = null;
    }

    /// <summary>
    /// The left Oculus face button uses the lure through the right hand's button.
    /// </summary>
    private void OculusTouchButtonX(object sender, ControllerInteractionEventArgs e)
    {
        rightController.OnUseLure();
    }

    private void TouchEnd(object sender, ClickedEventArgs e)
    {
        touchingPad = false;
    }

    private void Update()
    {
        // Store this frame's height delta in the current slot, then advance and wrap the index.
        heightChange[currentHeightIndex] = transform.position.y - prevHeight;
        currentHeightIndex++;
        prevHeight = transform.position.y;

        if (currentHeightIndex >= ARRAY_SIZE)
        {
            currentHeightIndex = 0;
        }

        // Summing all slots gives the net height change over the last 60 frames. Lifting the
        // controller 0.25 m within that window gives about 0.25.
        heightChangeTotal = 0.0f;
        for (int i = 0; i < ARRAY_SIZE; ++i)
        {
            heightChangeTotal += heightChange[i];
        }

        // A net rise above 0.2 pulls the rod up, but only while it is down, the line is not busy
        // and the fish timer has reached 1.75.
        if (heightChangeTotal > 0.2f && player.MyRodState == PlayerFishingLogic.RodState.Down
            && !lineController.isBusy && player.FishTimer >= 1.75f)
        {
            player.PullUp();
            scene.depthMeter.PullUp();
        }

        if (touchingPad)
        {
            // Only the sign of the pad's y is used, so scrolling speed does not depend on where
            // the thumb rests. The value is negated the same way as the Oculus stick.
            float val = -trackedController.controllerState.rAxis0.y;
            scene.MoveDepthIndicator(Mathf.Sign(val) * Time.deltaTime * scrollSpeed);
        }

        // Markers are refreshed only while the map is visible and InitMapIcons has found the
        // player icon.
        if (!canvas.activeInHierarchy || !locationMarker)
        {
            return;
        }

        // Localplayer not picked properly when the map was loaded too early
        if (!userPlayer && Configure.Instance.CurrentLevel && Configure.Instance.CurrentLevel.LocalPlayer)
        {
            userPlayer = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
        }

        if (userPlayer)
        {
            UpdatePlayerLocation();
        }

        // Slots with no bound player are skipped and keep their last position, which is off the
        // map after creation or RemoveEnemy.
        if (enemyMarkers != null && enemyMarkers.Length > 0)
        {
            for (int i = 0; i < enemyMarkers.Length; i++)
            {
                if (enemies[i] != null)
                {
                    enemyMarkers[i].localPosition = WorldToMap(enemies[i].position);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while the hand is inactive, the line is busy or the drill animation plays. With the
    /// rod up, a press first tries to remove a hanging fish. If there is none and the scene is not
    /// busy, it closes a shop detail window or the equipment panel if one is shown, and otherwise
    /// lowers the jig. With the rod down, the press raises it.
    /// </summary>
    void OnTrigger(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (lineController.isBusy)
        {
            return;
        }

        if (scene.InDrillAnimation)
        {
            return;
        }

        // The first trigger use moves the tooltip hint from the trigger to the pad.
        if (uiController.triggerTooltip && uiController.triggerTooltip.activeSelf)
        {
            SetTooltip(Tooltip.Trigger, false);
            SetTooltip(Tooltip.PadDown, true);
        }

        switch (player.MyRodState)
        {
            case PlayerFishingLogic.RodState.Up:
                if (!scene.RemoveFish() && !scene.IsBusy)
                {
                    if (Extensions.GetComponentFromChildrenRecursive<ShopItemDetailWindow>(ScreenManager.Instance.PeekScene().transform))
                    {
                        ScreenManager.Instance.Back();
                    }
                    else if (EquipmentPanel.PanelDisplaying)
                    {
                        EquipmentPanel.PanelOpen(null);
                    }
                    else
                    {
                        lineController.PutDown(player);
                        scene.JigControls.PutDown();
                        player.SetFishGotAwayTime(-1);
                        // The depth meter picks the target depth from the rod's descent speed, and
                        // the rod movement and player logic are then given that same depth so all
                        // three agree.
                        float desiredDepth = scene.depthMeter.PutDown(scene.rodMovement.MetersPerSecond);
                        scene.rodMovement.SetDepth(desiredDepth);
                        player.PutDown(scene.rodMovement.MetersPerSecond, desiredDepth);
                    }
                }
                break;
            case PlayerFishingLogic.RodState.Down:
                player.PullUp();
                scene.depthMeter.PullUp();
                break;
        }
    }

    /// <summary>
    /// Relabels the trigger tooltip for the new rod state: raise when down, lower or release fish
    /// when up, and hidden for any other state.
    /// </summary>
    private void RodStateChanged(PlayerFishingLogic.RodState state)
    {
        switch (state)
        {
            case PlayerFishingLogic.RodState.Down:
                uiController.trigger.GetComponentInChildren<TextMesh>().text = Translate.String("#CONTROLLER_RAISE_JIG");
                uiController.trigger.SetActive(true);
                break;
            case PlayerFishingLogic.RodState.Up:
                string key = "#CONTROLLER_LOWER_JIG";
                if (scene.HasFishHanging)
                {
                    key = "#RELEASE_FISH";
                }
                uiController.trigger.GetComponentInChildren<TextMesh>().text = Translate.String(key);
                uiController.trigger.SetActive(true);
                break;
            default:
                uiController.trigger.SetActive(false);
                break;
        }
    }

    public void SetRod(GameObject rod)
    {
        this.rod = rod;
    }

    /// <summary>
    /// Swaps between the rod with its UI and the bare hand model. SetRod must have been called
    /// first, because rod is used without a check.
    /// </summary>
    public void HideRod()
    {
        UI.SetActive(false);
        rod.SetActive(false);
        model.SetActive(true);
    }

    public void ShowRod()
    {
        UI.SetActive(true);
        rod.SetActive(true);
        model.SetActive(false);
    }

    #region Map
    [Header("Map stuff")]
    public RectTransform locationMarker;    // Moving arrow
    public RectTransform marketMarker;      // Market
    public RectTransform startMarker;
    /// <summary>
    /// Terrain size in world units and map image size in UI units, the two scales that WorldToMap
    /// converts between.
    /// </summary>
    Vector3 terrainSize;
    Vector2 mapSize;
    LoadLevelMap mapLoader;
    PopupMapInfo popup;
    [SerializeField, Space(10)]
    GameObject enemyMarkerPrefab;
    /// <summary>
    /// enemies[i] is the transform whose position drives enemyMarkers[i], and a null entry is a
    /// free slot.
    /// </summary>
    Transform[] enemies;
    RectTransform[] enemyMarkers;

    void LoadMap()
    {
        VRTK_UIPointer.SetWorldCanvas(canvas.GetComponent<Canvas>());

        // Edit box collider depth because it collides with the hand
        BoxCollider collider = canvas.GetComponent<BoxCollider>();
        if (collider)
        {
            collider.size = new Vector3(collider.size.x, collider.size.y, 0.01f);
            collider.center = new Vector3(collider.center.x, collider.center.y, 0.002f);
        }

        mapLoader = canvas.GetComponentInChildren<LoadLevelMap>();
        mapLoader.LoadMapImage(string.Empty);

        // An active terrain is required, since WorldToMap divides by this size.
        terrainSize = Terrain.activeTerrain.terrainData.size;
    }

    /// <summary>
    /// The map size is read before the first yield, so it is whatever the image's rect is at Start.
    /// The coroutine then polls each frame until a MapIconContainer is on the canvas, takes the
    /// player, market and start icons, places the two fixed ones and wires the info button.
    /// </summary>
    System.Collections.IEnumerator InitMapIcons()
    {
        mapSize = new Vector2(mapLoader.image.rectTransform.rect.width, mapLoader.image.rectTransform.rect.height);

        MapIconContainer icons = canvas.GetComponent<MapIconContainer>();
        while (!icons)
        {
            yield return null;
            icons = canvas.GetComponent<MapIconContainer>();
        }

        locationMarker = icons.playerIcon.GetComponent<RectTransform>();
        marketMarker = icons.marketIcon.GetComponent<RectTransform>();
        startMarker = icons.startAreaIcon.GetComponent<RectTransform>();

        marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
        startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);

        icons.infoButton.onClick.AddListener(() =>
        {
            ShowMapDetails();
        });
    }

    /// <summary>
    /// Scales world x and z by the map-to-terrain ratios into map x and y, leaving z at 0 with no
    /// offset, so the world origin lands on the map's local origin. With a terrain 1000 wide and a
    /// map 500 wide, world x 400 becomes map x 200.
    /// </summary>
    Vector3 WorldToMap(Vector3 worldPos)
    {
        return new Vector3()
        {
            x = worldPos.x / terrainSize.x * mapSize.x,
            y = worldPos.z / terrainSize.z * mapSize.y
        };
    }

    /// <summary>
    /// Does nothing without a map id. Otherwise it hides the map, opens the info popup and restores
    /// the map's earlier visibility when the popup closes.
    /// </summary>
    public void ShowMapDetails()
    {
        string id = Game.CurrentCompetition.mapInfo.mapId;
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        bool canvasActive = canvas.activeSelf;
        ToggleCanvas(false);

        int typeInt = (int)Game.CurrentCompetition.competitionType;
        int time = Game.CurrentCompetition.competitionTime;
        popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo");
        popup.OnClose += (bool ok) =>
        {
            ToggleCanvas(canvasActive);
        };
        if (Configure.Instance.VR)
        {
            ScreenToVR vr = Extensions.GetComponentFromChildrenRecursive<ScreenToVR>(popup.transform.root);
            vr.useMenuBG = false;
        }

        // Competition time is passed only when the type is not 1; for type 1 it is 0.
        popup.Initialize(id, typeInt != 1 ? time : 0);
    }

    private void OculusTouchYButton(object sender, ClickedEventArgs e)
    {
        ToggleCanvas(!canvas.activeSelf);
    }

    /// <summary>
    /// Offline, there is one slot per level player, but the loop starts at 1, so slot 0 gets
    /// neither a marker nor a transform and Update skips it. Each other player's transform is bound
    /// to its marker at once.
    /// </summary>
    void MakeAIMarkers()
    {
        Player[] players = Configure.Instance.CurrentLevel.Players;

        enemyMarkers = new RectTransform[players.Length];
        enemies = new Transform[enemyMarkers.Length];

        for (int i = 1; i < enemyMarkers.Length; i++)
        {
            GameObject go = Instantiate(enemyMarkerPrefab);
            go.transform.SetParent(locationMarker.transform.parent, false);
            go.transform.localPosition = Vector3.up * -10000;
            enemyMarkers[i] = go.GetComponent<RectTransform>();
            go.transform.SetSiblingIndex(1);
            enemies[i] = players[i].transform;
        }
    }

    /// <summary>
    /// Binds the player to the first free slot. If every slot is taken, the player gets no marker.
    /// </summary>
    public void AddEnemy(Player enemy)
    {
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] == null)
            {
                enemies[i] = enemy.transform;
                break;
            }
        }
    }

    /// <summary>
    /// Clears every slot holding this player's transform and moves its marker off the map.
    /// </summary>
    public void RemoveEnemy(Player enemy)
    {
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] == enemy.transform)
            {
                enemies[i] = null;
                enemyMarkers[i].localPosition = Vector3.up * -10000;
            }
        }
    }

    /// <summary>
    /// Places the arrow at the fishing player's position and turns it to their heading. The forward
    /// x/z becomes a 2D direction whose unsigned angle from map-up is negated when it points toward
    /// +x, because a positive UI z rotation turns counter-clockwise. Facing world +x gives 90,
    /// negated to -90, so the arrow points right.
    /// </summary>
    void UpdatePlayerLocation()
    {
        locationMarker.localPosition = WorldToMap(player.transform.position);
        Vector3 normalized = new Vector3(player.transform.forward.x, player.transform.forward.z, 0).normalized;
        float rotation = Vector2.Angle(new Vector2(normalized.x, normalized.y), new Vector2(0, 1));
        if (normalized.x > 0)
        {
            rotation *= -1;
        }
        locationMarker.localRotation = Quaternion.Euler(0, 0, rotation);
    }
    #endregion
}
