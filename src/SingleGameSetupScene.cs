/*
 * Runs the setup screen where a player picks a lake, competition type, bout length, season and
 * time of day, plus server name, player limit and password when online. Awake swaps in the VR
 * labels, then Start loads the map list, builds the map and competition-type button lists, and
 * draws each label through the change handlers with a step of 0. Choosing a map sets boutMap,
 * re-evaluates the start button and cross-fades two background images in a coroutine, keeping at
 * most one pending map. OnStart turns the chosen indices into a Competition and either loads the
 * level locally or creates or updates an online host.
 */
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Extensions;

// used for singleplayer and host in online mode
public class SingleGameSetupScene : GameScreen
{
    [SerializeField, Space(10)] private Text boutTimeLabel;
    [SerializeField] private Text boutSeasonLabel;
    [SerializeField] private Text boutDaytimeLabel;
    [SerializeField] private Text fishFightsLabel;

    // VR

    [SerializeField] private Text boutTimeLabel_vr;
    [SerializeField] private Text boutSeasonLabel_vr;
    [SerializeField] private Text boutDaytimeLabel_vr;
    [SerializeField] private Text fishFightsLabel_vr;
    [SerializeField] private Text battleModeTitle;
    [SerializeField] private Text battleModeTitle_vr;

    [SerializeField, Space(10)] private Button btnStart;
    [SerializeField] private LoadLevelMap mapImageLoader;
    [SerializeField, Space(10)] private Text titlebarLakeName;
    [SerializeField] private Text competitionInfoBox;
    [SerializeField, Space(10)] private Transform mapList;
    [SerializeField] private Transform competitionTypesList;
    [SerializeField] private Toggle fishfightToggle;
    [SerializeField] private Toggle battleModeToggle;
    [SerializeField] private Text labelVRFishfights;
    [SerializeField] private Text labelVRBattleMode;
    public GameObject mapSelectionButtonPrefab;
    [SerializeField] private GameObject battleModeSelector;
    [SerializeField, Space(10)] private Button btnNextTime, btnPrevTime, btnNextTime_vr;
    /// <summary>
    /// Filled from CompetitionSetup by ReadMapsData; PopulateMapSelection indexes it directly.
    /// </summary>
    private MapInformation[] maps;
    private MyNetworkManager networkManager;
    [SerializeField] private Image background, background2, clouds;

    // online setup
    [SerializeField, Header("Online setup")]
    private GameObject serverSetupContainer;

    [SerializeField] private InputField serverNameInput;
    [SerializeField] private InputField maxPlayersInput;
    [SerializeField] private InputField passwordInput;
    [SerializeField] private Toggle hasPassword;
    [SerializeField] private Toggle showNotifications;
    [SerializeField] private Button lessPlayers, morePlayers;
    [SerializeField] private GameObject serverNameError;
    /// <summary>
    /// Used as the player limit and also as the exclusive upper bound on server name length in
    /// ServerSettingsChanged.
    /// </summary>
    const int MAX_ONLINE_PLAYERS = 32;
    const int MIN_ONLINE_PLAYERS = 2;

    /// <summary>
    /// These three indices are cast straight to Season, TimeOfDay and CompetitionType in OnStart,
    /// so the order of the label arrays must match the enum order.
    /// </summary>
    int boutSeasonIndex;
    int boutDaytimeIndex;
    int boutTypeIndex;
    int boutTime = 30;
    /// <summary>
    /// Empty means no map is chosen yet; the start button stays disabled until it holds an id.
    /// </summary>
    string boutMap = string.Empty;
    /// <summary>
    /// Holds only the most recent map picked during a running fade; each new pick overwrites it.
    /// </summary>
    string queuedFade = string.Empty;
    SelectableGroup selectableMap;
    SelectableGroup selectableCompetition;
    /// <summary>
    /// Gates the start button together with boutMap; set to true up front when offline, since no
    /// server fields apply.
    /// </summary>
    bool serverOK = false;
    uint playerAmount = 0;

    /// <summary>
    /// Position in CompetitionSetup.BOUT_TIMES, which is separate from boutTime, the value read
    /// from it.
    /// </summary>
    int timeIndex = 0;
    float fadeTimer;
    /// <summary>
    /// Non-null while FadeBackgrounds is running; OnMapSelected uses it to decide whether to queue
    /// or start a fade.
    /// </summary>
    Coroutine mapFadeRoutine;

    /// <summary>
    /// Online settings creation
    /// </summary>
    /// <param name="create"></param>
    public void CreateOnlineServer(bool create)
    {
    }

    /// <summary>
    /// Runs before Start, so rebinding the label and button references here makes every later label
    /// update in Start and in the handlers write to the VR components.
    /// </summary>
    private void Awake()
    {
        // use the VR text components in VR
        if (Configure.Instance.VR)
        {
            boutTimeLabel = boutTimeLabel_vr;
            boutDaytimeLabel = boutDaytimeLabel_vr;
            boutSeasonLabel = boutSeasonLabel_vr;
            btnNextTime = btnNextTime_vr;
            fishFightsLabel = fishFightsLabel_vr;
        }
    }

    public override void Start()
    {
        base.Start();

        // Cast to the project's subclass so host and notification settings can be read and
        // written.
        networkManager = (MyNetworkManager) MyNetworkManager.singleton;

        if (!Configure.Instance.IsOnline)
        {
            serverOK = true;
            serverSetupContainer.SetActive(false);
        }


        ReadMapsData();
        PopulateMapSelection();
        PopulateCompetitionTypeSelection();

        if (fishfightToggle)
        {
            fishfightToggle.isOn = Configure.Instance.FishFights;
        }

        if (battleModeToggle)
        {
            battleModeToggle.isOn = Configure.Instance.BattleMode;
        }

        labelVRFishfights.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
        labelVRBattleMode.text = Translate.String(Configure.Instance.BattleMode ? "#ON" : "#OFF");

        boutTime = CompetitionSetup.Instance.competitionTime;
        // Fixed starting positions; the calls with direction 0 below only clamp these indices and
        // draw their labels without stepping.
        boutSeasonIndex = 1; // in title it was Season.Summer
        boutDaytimeIndex = 2; // in title it was TimeOfDay.Mid

        OnBoutTimeChange(0);
        OnBoutSeasonChange(0);
        OnBoutDaytimeChange(0);

        if (fishFightsLabel)
        {
            fishFightsLabel.text = Translate.String("#FISH_FIGHTS") + " " +
                                   Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
        }

        // In a lobby, the form is refilled from the running host and the button says save;
        // otherwise it gets defaults for a new server.
        if (Configure.Instance.IsOnline)
        {
            // current host is managed
            if (OnlineLobby.InLobby)
            {
                var currentHost = networkManager.host;
                if (!string.IsNullOrEmpty(currentHost.password))
                {
                    passwordInput.text = currentHost.password;
                    hasPassword.isOn = true;
                }

                // values from started online match
                showNotifications.isOn = networkManager.ShowNotifications;
                // The current host's player limit is copied as is, without the clamping
                // ServerSettingsChanged applies.
                playerAmount = (uint)currentHost.maxPlayers;
                maxPlayersInput.text = playerAmount.ToString();

                btnStart.GetComponentInChildren<Text>().text = Translate.String("#SAVE");
                serverNameInput.text = currentHost.name;
            }
            else
            {
                ServerSettingsInit();
            }
        }
    }

    /// <summary>
    /// Sets defaults for a new server (the user's name, 8 players) and then runs the validation so
    /// the button and error state match those defaults.
    /// </summary>
    private void ServerSettingsInit()
    {
        btnStart.GetComponentInChildren<Text>().text = Translate.String("#CREATE_GAME");
        serverNameInput.text = UserPlayerConfigure.UserName;
        maxPlayersInput.text = "8";
        ServerSettingsChanged(string.Empty);
    }

    /// <summary>
    /// Used e.g. when back buttons presed in GameSetup
    /// </summary>
    public override void OnActivate()
    {
        base.OnActivate();

        // selectableMap is null until Start has built the lists; reselecting the current items
        // restores their highlight when returning to this screen.
        if (selectableMap != null)
        {
            selectableMap.SelectObject(selectableMap.Selected);
            selectableCompetition.SelectObject(selectableCompetition.Selected);
        }
    }

    /// <summary>
    /// The string argument is ignored, so the method can serve as a change handler for any input
    /// field or toggle on the form. Example: typing "50" clamps to 32 and rewrites the field;
    /// typing "abc" fails the parse, leaves playerAmount at 0 and writes "0", which makes serverOK
    /// false.
    /// </summary>
    public void ServerSettingsChanged(string s)
    {
        // enabled password only if there is something to type in
        passwordInput.interactable = hasPassword.isOn;

        // be sure that player amount is between our allowed bounds
        playerAmount = ParsePlayersText(maxPlayersInput.text);
        if (uint.TryParse(maxPlayersInput.text, out playerAmount))
        {
            playerAmount = (uint)Mathf.Clamp(playerAmount, MIN_ONLINE_PLAYERS, MAX_ONLINE_PLAYERS);
            maxPlayersInput.text = playerAmount.ToString();
        }
        else
        {
            playerAmount = 0;
        }

        // buttons for changing the max player amount
        lessPlayers.interactable = (playerAmount > MIN_ONLINE_PLAYERS);
        morePlayers.interactable = (playerAmount < MAX_ONLINE_PLAYERS);

        maxPlayersInput.text = playerAmount.ToString();

        // not empty or not too long name
        serverOK = (serverNameInput.text.Length > 3 && serverNameInput.text.Length < MAX_ONLINE_PLAYERS &&
                    playerAmount >= MIN_ONLINE_PLAYERS);

        btnStart.interactable = (!string.IsNullOrEmpty(boutMap) && serverOK);
        // The error object shows whenever the start button is disabled, including when no map is
        // chosen yet.
        serverNameError.SetActive(!btnStart.interactable);
    }

    public void ChangePlayerAmount(int change)
    {
        // Goes through int so a decrement cannot wrap the uint. Example: with playerAmount 0 after
        // bad input, a change of +1 gives clamp(1, 2, 32) = 2.
        playerAmount = (uint)Mathf.Clamp((int)playerAmount + change, MIN_ONLINE_PLAYERS, MAX_ONLINE_PLAYERS);
        maxPlayersInput.text = playerAmount.ToString();
        ServerSettingsChanged(string.Empty);
    }

    /// <summary>
    /// Parse create game text inputed, make sure return value is between min and max
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private uint ParsePlayersText(string str)
    {
        uint val = 0;
        if (uint.TryParse(str, out val))
        {
            val = (uint)Mathf.Clamp(val, MIN_ONLINE_PLAYERS, MAX_ONLINE_PLAYERS);
            return val;
        }

        return 0;
    }

    public void OnStart()
    {
        // The enum casts depend on the indices following the enum order; the final false is passed
        // as is.
        Game.CurrentCompetition = new Competition(
            boutMap,
            (TimeOfDay)boutDaytimeIndex,
            (CompetitionType)boutTypeIndex,
            (Season)boutSeasonIndex,
            boutTime, false);
        Configure.Instance.ActiveLevel = boutMap;

        // host online game
        if (Configure.Instance.IsOnline)
        {
            var hostData = new HostData();
            hostData.dayTime = boutDaytimeIndex.ToString();
            hostData.gameMode = boutTypeIndex;
            hostData.map = boutMap;
            hostData.name = serverNameInput.text;
            hostData.season = boutSeasonIndex.ToString();
            hostData.time = boutTime.ToString();
            // int.Parse relies on the field holding digits, which ServerSettingsChanged keeps by
            // rewriting it after each check.
            hostData.maxPlayers = int.Parse(maxPlayersInput.text);
            hostData.version = Game.version_int;

            // Line breaks are trimmed from the ends of the password. A password is sent only when
            // the toggle is on and the trimmed text is not empty; otherwise the host data gets an
            // empty string.
            var pswd = passwordInput.text.Trim('\n', '\r');
            networkManager.ShowNotifications = showNotifications.isOn;

            if (!string.IsNullOrEmpty(pswd) && hasPassword.isOn)
            {
                hostData.password = pswd;
            }
            else
            {
                hostData.password = string.Empty;
            }


            // not started yet
            if (!LobbyManager.Instance.Initiated)
            {
                networkManager.CreateHost(hostData);
            }
            else
            {
                networkManager.ChangeCompetitionSettings(hostData.map, boutDaytimeIndex, boutTypeIndex, boutSeasonIndex,
                    boutTime, int.Parse(maxPlayersInput.text), hostData.password);
                OnBackButton();
            }
        }
        else
        {
            // Offline play shows the loading scene and then replaces the current scene with the
            // level whose id was just stored in ActiveLevel.
            LoadingScene.Load();
            ScreenManager.Instance.ReplaceScene(Configure.Instance.ActiveLevel);
        }
    }

    /// <summary>
    /// The direction may be -1, 0 or +1, and the index wraps at both ends. Example: with 5 entries,
    /// index 4 plus 1 goes to 0, and index 0 minus 1 goes to 4.
    /// </summary>
    public void OnBoutTimeChange(int direction)
    {
        timeIndex += direction;
        if (timeIndex >= CompetitionSetup.Instance.BOUT_TIMES.Length)
        {
            timeIndex = 0;
        }
        else if (timeIndex < 0)
        {
            timeIndex = CompetitionSetup.Instance.BOUT_TIMES.Length - 1;
        }

        boutTime = CompetitionSetup.Instance.BOUT_TIMES[timeIndex];
        if (boutTime == 1)
        {
            boutTimeLabel.text =
                string.Format("{0} {1}", boutTime, Translate.String("#MINUTE"));
        }
        else
        {
            boutTimeLabel.text =
                string.Format("{0} {1}", boutTime, Translate.String("#MINUTES"));
        }

        // The shared setup stores minutes times 60, so a 5 shown on the label is stored as 300.
        CompetitionSetup.Instance.competitionTime = boutTime * 60;
    }

    /// <summary>
    /// Wraps like OnBoutTimeChange; the label text comes from the same array the index walks.
    /// </summary>
    public void OnBoutSeasonChange(int direction)
    {
        boutSeasonIndex += direction;
        if (boutSeasonIndex >= CompetitionSetup.Instance.SEASONS.Length)
        {
            boutSeasonIndex = 0;
        }
        else if (boutSeasonIndex < 0)
        {
            boutSeasonIndex = CompetitionSetup.Instance.SEASONS.Length - 1;
        }

        boutSeasonLabel.text = CompetitionSetup.Instance.SEASONS[boutSeasonIndex];
    }

    /// <summary>
    /// Same wrapping scheme over DAY_TIME; the index is later cast to TimeOfDay.
    /// </summary>
    public void OnBoutDaytimeChange(int direction)
    {
        boutDaytimeIndex += direction;
        if (boutDaytimeIndex >= CompetitionSetup.Instance.DAY_TIME.Length)
        {
            boutDaytimeIndex = 0;
        }
        else if (boutDaytimeIndex < 0)
        {
            boutDaytimeIndex = CompetitionSetup.Instance.DAY_TIME.Length - 1;
        }

        boutDaytimeLabel.text = CompetitionSetup.Instance.DAY_TIME[boutDaytimeIndex];
    }

    public void ToggleFishFights(bool value)
    {
        Configure.Instance.FishFights = value;
    }

    /// <summary>
    /// The VR variants flip the stored flag themselves and refresh their own label, since they have
    /// no toggle component to hold state.
    /// </summary>
    public void ToggleFishFightsVR()
    {
        Configure.Instance.FishFights = !Configure.Instance.FishFights;
        labelVRFishfights.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
    }

    public void ToggleBattleMode(bool value)
    {
        Configure.Instance.BattleMode = value;
    }

    public void ToggleBattleModeVR()
    {
        Configure.Instance.BattleMode = !Configure.Instance.BattleMode;
        labelVRBattleMode.text = Translate.String(Configure.Instance.BattleMode ? "#ON" : "#OFF");
    }

    /// <summary>
    /// handle the map selection by user
    /// </summary>
    /// <param name="mapID">mapid</param>
    public void OnMapSelected(string mapID)
    {
        // Clicking the current map again does nothing, so the fade is not restarted.
        if (boutMap == mapID)
        {
            return;
        }

        boutMap = mapID;
        btnStart.interactable = (!string.IsNullOrEmpty(boutMap) && serverOK);

        mapImageLoader.LoadMapImage(mapID);

        // A coroutine cannot be started on an inactive object, so while the screen is hidden the
        // map is recorded but the background is left alone.
        if (gameObject.activeInHierarchy)
        {
            // A running fade is not interrupted; the id waits in queuedFade and FadeBackgrounds
            // starts it when it ends.
            if (mapFadeRoutine != null)
            {
                queuedFade = mapID;
            }
            else
            {
                queuedFade = string.Empty;
                mapFadeRoutine = StartCoroutine(FadeBackgrounds(mapID));
            }
        }
    }

    /// <summary>
    /// fade images from one to another
    /// </summary>
    /// <returns></returns>
    IEnumerator FadeBackgrounds(string mapID)
    {
        fadeTimer = 0;
        var alpha = background.color.a;

        if (alpha == 0)
        {
            background.LoadSpriteFromResources("Levels/Backgrounds/" + mapID);
        }
        else
        {
            background2.LoadSpriteFromResources("Levels/Backgrounds/" + mapID);
        }

        var col1 = background.color;
        var col2 = background2.color;

        while (fadeTimer < 1.0f)
        {
            // The timer grows by twice the frame time, so the fade takes about half a second. At
            // 1, Lerp returns the target exactly.
            fadeTimer = Mathf.Clamp01(fadeTimer + Time.deltaTime * 2.0f);
            col1.a = Mathf.Lerp(col1.a, 1.0f - alpha, fadeTimer);
            col2.a = Mathf.Lerp(col2.a, alpha, fadeTimer);
            background.color = col1;
            background2.color = col2;
            yield return null;
        }

        // The sprite just faded out is released, and the alphas are snapped to exactly 0 and 1 so
        // the alpha == 0 test works on the next run.
        if (alpha == 0)
        {
            Resources.UnloadAsset(background2.sprite);
        }
        else
        {
            Resources.UnloadAsset(background.sprite);
        }

        col1.a = 1.0f - alpha;
        col2.a = alpha;
        background.color = col1;
        background2.color = col2;

        // Chains straight into the latest queued map, so picks made during a fade collapse into
        // one fade to the final choice.
        if (string.IsNullOrEmpty(queuedFade))
        {
            mapFadeRoutine = null;
        }
        else
        {
            mapFadeRoutine = this.StartCoroutine(FadeBackgrounds(queuedFade));
            queuedFade = string.Empty;
        }
    }

    /// <summary>
    /// show map info detail when details pressed
    /// </summary>
    public void ShowMapDetails()
    {
        if (string.IsNullOrEmpty(boutMap))
        {
            return;
        }

        var map = (PopupMapInfo)(ScreenManager.Instance.PushPopup("PopUpMapInfo", string.Empty, string.Empty, string.Empty));
        // For competition type 1 the popup gets 0 in place of the bout time.
        map.Initialize(boutMap, boutTypeIndex == 1 ? 0 : boutTime);
    }

    /// <summary>
    /// Initializes the map selection and populatesa with all available maps
    /// </summary>
    private void PopulateMapSelection()
    {
        if (mapList == null)
        {
            // Falls back to a child named "Content" when the list is not assigned in the
            // inspector.
            mapList = this.transform.Find("Content");
        }

        // Walks backwards so indices stay valid while children are removed.
        for (int i = mapList.childCount - 1; i >= 0; i--) // remove all items now in the maplist
        {
            Destroy(mapList.GetChild(i).gameObject);
        }

        ReadMapsData();

        selectableMap = mapList.gameObject.AddComponent<SelectableGroup>();
        selectableMap.Init(maps.Length);

        for (int i = 0; i < maps.Length; i++)
        {
            // Maps at indices 15 and 16 get no button, though the group is still sized by the full
            // map count.
            if (i == 15 || i == 16)
            {
                continue;
            }

            var selection = Instantiate(mapSelectionButtonPrefab);
            selectableMap.Add(selection);

            // id and name are declared inside the loop body, so each button's listeners capture
            // their own map.
            string id = maps[i].mapId;
            string name = Translate.String(maps[i].mapName);
            selection.GetComponent<ListItemButton>().Label = name;

            var button = selection.GetComponent<Button>();
            button.onClick.AddListener(() => { titlebarLakeName.text = name; });
            button.onClick.AddListener(() =>
            {
                // The cloud layer is hidden only for the map with this id and shown for all
                // others.
                clouds.enabled = id != "Level_Duck_Pond";
                OnMapSelected(id);
            });
            selection.transform.SetParent(mapList);
            // Resets the scale after reparenting so the layout does not shrink or stretch the
            // buttons.
            selection.transform.localScale = Vector3.one;
        }

        selectableMap.SubmitFirst();
    }

    private void PopulateCompetitionTypeSelection()
    {
        for (int i = competitionTypesList.childCount - 1; i >= 0; i--)
        {
            Destroy(competitionTypesList.GetChild(i).gameObject);
        }

        selectableCompetition = competitionTypesList.gameObject.AddComponent<SelectableGroup>();
        selectableCompetition.Init(CompetitionSetup.COMPETITION_TYPES_AMOUNT);

        for (int i = 0; i < CompetitionSetup.COMPETITION_TYPES_AMOUNT; i++)
        {
            // This copy is needed because a C# for-loop variable is shared by every closure.
            // Without it, every button would pass the final value of i, COMPETITION_TYPES_AMOUNT.
            int type = i;

            var selection = Instantiate(mapSelectionButtonPrefab);
            selectableCompetition.Add(selection);

            var button = selection.GetComponent<Button>();
            button.onClick.AddListener(() => { OnCompetitionTypeSelected(type); });

            selection.GetComponent<ListItemButton>().Label = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[i];
            selection.transform.SetParent(competitionTypesList);
            selection.transform.localScale = Vector3.one;
        }

        selectableCompetition.SubmitFirst();
    }

    /// <summary>
    /// Type 1 greys out and locks the time arrows and the battle mode controls. The other branch
    /// runs only when btnNextTime exists and is still disabled, so it undoes that lock when leaving
    /// type 1 and does nothing when switching between other types.
    /// </summary>
    private void OnCompetitionTypeSelected(int type)
    {
        boutTypeIndex = type;
        CompetitionSetup.Instance.competitionType = (CompetitionType)boutTypeIndex;
        competitionInfoBox.text = CompetitionSetup.Instance.COMPETITION_INFO_TRANSLATIONS[boutTypeIndex];

        var vrEnabled = Configure.Instance.VR;
        vrEnabled = true;

        // enabled/disable battle mode

        foreach (var component in battleModeSelector.GetComponentsInChildren<Selectable>())
        {
            // Sets the battle mode controls as a baseline; the branches below set them again along
            // with their colours.
            component.interactable = type != 1;
        }

        if (type == 1) // casting competition
        {
            btnNextTime.interactable = false;
            btnNextTime.GetComponent<Image>().color = Color.gray;

            if (vrEnabled)
            {
                foreach (var image in btnNextTime.GetComponentsInChildren<Image>())
                {
                    image.color = Color.gray;
                }
            }

            if (btnPrevTime)
            {
                btnPrevTime.interactable = false;
                btnPrevTime.GetComponent<Image>().color = Color.gray;
            }

            boutTimeLabel.color = Color.gray;

            battleModeTitle.color = Color.gray;
            battleModeTitle_vr.color = Color.gray;

            foreach (var component in battleModeSelector.GetComponentsInChildren<Selectable>())
            {
                component.interactable = false;
            }

            foreach (var comp in battleModeSelector.GetComponentsInChildren<Text>())
            {
                comp.color = Color.gray;
            }
        }
        else if (btnNextTime && !btnNextTime.interactable) // rest of competitions
        {
            btnNextTime.interactable = true;
            btnNextTime.GetComponent<Image>().color = Color.white;

            if (vrEnabled)
            {
                foreach (var image in btnNextTime.GetComponentsInChildren<Image>())
                {
                    image.color = Color.white;
                }
            }

            if (btnPrevTime)
            {
                btnPrevTime.interactable = true;
                btnPrevTime.GetComponent<Image>().color = Color.white;
            }

            boutTimeLabel.color = Color.white;

            battleModeTitle.color = Color.white;
            battleModeTitle_vr.color = Color.white;

            foreach (var component in battleModeSelector.GetComponentsInChildren<Selectable>())
            {
                component.interactable = true;
            }

            foreach (var comp in battleModeSelector.GetComponentsInChildren<Text>())
            {
                comp.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Reads info about the maps and stores it into an array Maps[]
    /// </summary>
    private void ReadMapsData()
    {
        maps = CompetitionSetup.Instance.GetMaps();
    }

    /// <summary>
    /// Defers entirely to GameScreen; OnStart calls it to leave the screen after saving lobby
    /// settings.
    /// </summary>
    public override void OnBackButton()
    {
        base.OnBackButton();
    }
}
