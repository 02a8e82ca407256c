/*
 * Holds the game's settings in one lazily created shared instance. Most settings persist in
 * PlayerPrefs, and a version marker persists in the "game_config" slot of a BinaryStorage. Load
 * reads that marker, runs any migration, then reads each PlayerPrefs key with a default and pushes
 * quality, frame-rate and language values into the engine. Save writes the same keys back, then
 * the current version marker. The Language and RTSCamera setters invoke the shared callbacks
 * onLanguageChanged and onRTSCameraEnable on every assignment, including assignments made by the
 * constructor and Load.
 */
using System;
using UnityEngine;
using IgnorantOfficial;
using IceEngine;
using UnityEngine.Networking;
using UnityEngine.VR;
using Valve.VR;
using UnityEngine.Analytics;


public class Configure {
    public const string CHAR_PREFABS_PATH = "Prefabs/Characters/Fisherman";

    public delegate void SetupChangeEvent(bool enabled);
    /// <summary>
    /// Invoked by the RTSCamera setter with the new value; it is skipped while null.
    /// </summary>
    public SetupChangeEvent onRTSCameraEnable;
    /// <summary>
    /// Starts as an empty lambda so the Language setter can call it without a null check; assigning
    /// null here would make every Language assignment throw.
    /// </summary>
    public Action onLanguageChanged = () => { };

    bool vr = false;
    string activeChar;
    /// <summary>
    /// Holds -1 only until ActiveCharacterIndex is first set, because that setter clamps to at
    /// least 1.
    /// </summary>
    int activeCharIndex = -1;
    string language;
    bool rtsCamera;
    bool battleMode;
    bool onlineBattleMode;
    bool manualDrilling;
    static Action sk;
    /// <summary>
    /// ctor
    /// </summary>
    public Configure()
    {
        // Runs after field initializers, so the setter's onLanguageChanged call hits the empty
        // default.
        Language = "en";
        Translate.Load(Language);

        ActiveLevel = string.Empty;
        Dedicated = false;
        try {
            // Set to false first so it still reads false if CheckPirated throws, since the catch
            // discards the exception.
            Pirated = false;
            Pirated = CheckPirated();
            if (Pirated)
                Analytics.CustomEvent("pirated");
        }
        catch (Exception e) {}
	}

	static Configure instance = null;

	/// <summary>
	/// Built on first read; later reads return the same object.
	/// </summary>
	public static Configure Instance
	{
		get
		{
			if (instance == null) {
				instance = new Configure();
			}
			return instance;
		}
	}

	/// <summary>
	/// Booleans are stored as 1 or 0 because PlayerPrefs has no bool type; Load turns them back
	/// with comparisons against 1.
	/// </summary>
	public void Save(BinaryStorage storage)
	{
		PlayerPrefs.SetFloat("Volume", AudioVolume);
		PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
		PlayerPrefs.SetInt("AudioEnabled", AudioEnabled ? 1 : 0);
		PlayerPrefs.SetString("Language", Language);
		PlayerPrefs.SetInt("WeightInLBs", WeightInLBs ? 1 : 0);
		PlayerPrefs.SetInt("DistanceInFeet", DistanceInFeet ? 1 : 0);
		PlayerPrefs.SetInt("TemperatureInFahrenheit", TemperatureInFahrenheit ? 1 : 0);
		PlayerPrefs.SetInt("MusicIngame", MusicIngame ? 1 : 0);
        PlayerPrefs.SetInt("FishFights", FishFights ? 1 : 0);
        // Writes the offline field directly rather than BattleMode, whose getter depends on online
        // state and competition type.
        PlayerPrefs.SetInt("BattleMode", battleMode ? 1 : 0);
        PlayerPrefs.SetInt("RodMoveToggle", RodMoveToggle ? 1 : 0);
        PlayerPrefs.SetInt("Tutorials", Tutorials ? 1 : 0);
        PlayerPrefs.SetInt("TimeFormatIndex", TimeFormatIndex);
        PlayerPrefs.SetInt("ChatTimeout", ChatTimeout);


        PlayerPrefs.SetInt("RotateMinimap", RotateMinimapSetting ? 1 : 0);

        PlayerPrefs.SetInt("AntiAlias", AntiAlias);
        PlayerPrefs.SetInt("AmbientOcculsion", AmbientOcculsion ? 1 : 0);
        PlayerPrefs.SetInt("TiltShift", TiltShift ? 1 : 0);
        PlayerPrefs.SetInt("TextureQuality", TextureQuality);
        PlayerPrefs.SetInt("AnisoIndex", AnisoIndex);
        PlayerPrefs.SetInt("ShadowQuality", ShadowQuality);
        PlayerPrefs.SetFloat("ZoomSpeed", ZoomSpeed); 

        PlayerPrefs.SetInt("RTSCamera", RTSCamera ? 1 : 0); 
        PlayerPrefs.SetInt("MouseSecondary", MouseSecondary);
        PlayerPrefs.SetInt("MobileQuality", MobileQuality);
        PlayerPrefs.SetInt("Accelerometer", Accelerometer ? 1 : 0);
        PlayerPrefs.SetInt("HighResolution", HighResolution ? 1 : 0);
        PlayerPrefs.SetInt("Limit30fps", Limit30fps ? 1 : 0);
        PlayerPrefs.SetInt("RodTutorialSeen", RodTutorialSeen);
        PlayerPrefs.SetInt("ManualDrilling", manualDrilling ? 1 : 0);
        PlayerPrefs.Save();
		// The version marker is written after the preferences and goes to the same "game_config"
		// slot that Load reads first.
		storage.Seek("game_config", true);
		storage.Write(Game.version);
		storage.Flush();
	}

	public void Load(BinaryStorage storage)
	{
		storage.Seek("game_config", false);
		string version = storage.ReadString(string.Empty);
        // Save always writes Game.version, so migration runs only for data left by another version. A
        // missing marker reads as an empty string. It runs before any PlayerPrefs value is read.
        if (version != Game.version) {
            CheckVersionChanges(version);
        }
		AudioVolume = PlayerPrefs.GetFloat("Volume", 0.5f); 
		MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.25f);
		AudioEnabled = PlayerPrefs.GetInt("AudioEnabled", 1) == 1;
		// The default comes from the system language, and the Language setter also falls back to
		// it when the stored string is empty.
		Language = PlayerPrefs.GetString("Language", GetSystemLanguage()); 	
		WeightInLBs = PlayerPrefs.GetInt("WeightInLBs", 0) == 1;
		DistanceInFeet = PlayerPrefs.GetInt("DistanceInFeet", 0) == 1;
		TemperatureInFahrenheit = PlayerPrefs.GetInt("TemperatureInFahrenheit", 0) == 1;
		MusicIngame = PlayerPrefs.GetInt("MusicIngame", 0) == 1;
        FishFights = PlayerPrefs.GetInt("FishFights", 1) == 1;
        battleMode = PlayerPrefs.GetInt("BattleMode", 0) == 1;
        RodMoveToggle = PlayerPrefs.GetInt("RodMoveToggle", 0) == 1;
        Tutorials = PlayerPrefs.GetInt("Tutorials", 1) == 1;
        TimeFormatIndex = PlayerPrefs.GetInt("TimeFormatIndex", 0);

        // Only a lower bound applies: a stored 2 becomes 5, and a missing key gives 20.
        ChatTimeout = Mathf.Clamp(PlayerPrefs.GetInt("ChatTimeout", 20), 5, int.MaxValue);


        RotateMinimapSetting = PlayerPrefs.GetInt("RotateMinimap", 1) == 1;
            

        AntiAlias = PlayerPrefs.GetInt("AntiAlias", 3);
        AmbientOcculsion = PlayerPrefs.GetInt("AmbientOcculsion", 1) == 1;
        TiltShift = PlayerPrefs.GetInt("TiltShift", 1) == 1;
        TextureQuality = PlayerPrefs.GetInt("TextureQuality", 0);
        AnisoIndex = PlayerPrefs.GetInt("AnisoIndex", 4);
        ShadowQuality = PlayerPrefs.GetInt("ShadowQuality", 3);
        ZoomSpeed = PlayerPrefs.GetFloat("ZoomSpeed", 5);
        
        RTSCamera = PlayerPrefs.GetInt("RTSCamera", 1) == 1;
        MouseSecondary = PlayerPrefs.GetInt("MouseSecondary", 1);
        MobileQuality = PlayerPrefs.GetInt("MobileQuality", 1);
        // Used only when no HighResolution key exists. A 720-pixel-tall screen defaults to 1 (on);
        // a 1080-pixel screen defaults to 0.
        int highQuality = Screen.height < 1080 ? 1 : 0; 
        HighResolution = PlayerPrefs.GetInt("HighResolution", highQuality) == 1;
        Limit30fps = PlayerPrefs.GetInt("Limit30fps", 1) == 1;
        AppRated = PlayerPrefs.GetInt("AppRated", 0) == 1;
        Application.targetFrameRate = Limit30fps ? 30 : 60;
        Accelerometer = PlayerPrefs.GetInt("Accelerometer", 1) == 1;
        RodTutorialSeen = PlayerPrefs.GetInt("RodTutorialSeen", 0);
        // Uses > 0 rather than == 1, so any positive stored value counts as enabled. The
        // ManualDrilling getter still returns false unless the vr field is true.
        ManualDrilling = PlayerPrefs.GetInt("ManualDrilling", 1) > 0;

        // The level is applied first, with expensive changes included, so the anti-aliasing and
        // vSync values set after it override what that level would set.
        QualitySettings.SetQualityLevel(MobileQuality, true);
        QualitySettings.antiAliasing = 0;
        QualitySettings.vSyncCount = 0;


        // Overrides the values just loaded for this session; a following Save therefore stores 0
        // for both.
        AmbientOcculsion = false;
        TiltShift = false;

        // The stored counter is bumped at once while the property keeps the earlier value, so a
        // first launch reads 0 and stores 1.
        GameStartedCount = PlayerPrefs.GetInt("GameStartedCount", 0);
        PlayerPrefs.SetInt("GameStartedCount", GameStartedCount + 1);
        PlayerPrefs.Save();
		Translate.Load(Language);
    }

    /// <summary>
    /// Only data from "1.5.3" is migrated: MoneyEarned is rebuilt as money used plus the
    /// inventory's current money.
    /// </summary>
    private void CheckVersionChanges(string previousVersion) {
        if (previousVersion == "1.5.3") {
            // Fix wrong money achievement setting
            AchievementManager.Instance.MoneyEarned = 
                AchievementManager.Instance.MoneyUsed + IceEngine.UserPlayerConfigure.Instance.UserInventory.Money;
        }
    }

    /// <summary>
    /// Online, the value comes from the network manager's player manager, and any exception (such
    /// as a failed cast or a null) gives false; this path does not check the competition type.
    /// Offline, it defers to BattleMode.
    /// </summary>
    public bool IsBattleMode() {
        if (IsOnline) {
            try {
                return ((MyNetworkManager) NetworkManager.singleton).playerManager.battleMode;
            }
            catch (System.Exception e) {
                return false;
            }
        }
        return BattleMode;
    }

    public string ActiveCharacter
    {
        // Joins the stored name and the index as text, so a name "Bob" with index 2 gives "Bob2",
        // and an unset index gives "Bob-1".
        get => activeChar + ActiveCharacterIndex;
        private set => activeChar = value;
    }

    public int ActiveCharacterIndex
    {
        get => activeCharIndex;
        // Values below 1 are raised to 1, so 0 or -3 both become 1.
        set => activeCharIndex = Mathf.Clamp(value, 1, int.MaxValue);
    }

    public int CharacterHatIndex { get; set; }
    public string CharacterColorHex { get; set; }

    public string ActiveLevel { get; set; }
    public float PlayerLocationDepth { get; set; }
    public LevelScene CurrentLevel { get; set; } 

    public bool IsOnline { get; set; }

	public bool AudioEnabled { get; set; }
	public bool FullScreen { get; set; }
	public bool VSync { get; set; }
	public bool AmbientOcculsion { get; set; }
	public bool TiltShift { get; set; }
	public bool Accelerometer { get; set; }
	public bool WeightInLBs { get; set; }
	public bool DistanceInFeet { get; set; }
	public bool TemperatureInFahrenheit { get; set; }
	public bool MusicIngame { get; set; }
    public bool RTSCamera {
        get => rtsCamera;
        set {
            rtsCamera = value;
            if (onRTSCameraEnable != null)
                onRTSCameraEnable(rtsCamera);
        }
    }
    public bool FishFights { get; set; }
    public bool RodMoveToggle { get; set; }
    public bool Tutorials { get; set; }
    /// <summary>
    /// Keeps separate online and offline flags, chosen by IsOnline on each access, so toggling
    /// IsOnline changes which flag is read or written. The getter is false whenever the competition
    /// type is Free.
    /// </summary>
    public bool BattleMode { 
        get {
            if (IsOnline) {
                return onlineBattleMode && CompetitionSetup.Instance.competitionType != CompetitionType.Free;
            }
            else {
                return battleMode && CompetitionSetup.Instance.competitionType != CompetitionType.Free;
            }
        } 
        set {
            if (IsOnline) {
                onlineBattleMode = value;
            }
            else {
                battleMode = value;
            }
        }
    }
    /// <summary>
    /// Minimap rotation is off whenever VR reports true, whatever the stored setting.
    /// </summary>
    public bool RotateMinimapValue => RotateMinimapSetting && !VR;
    public bool RotateMinimapSetting { get; set; }

    public float MusicVolume { get; set; }
    public float AudioVolume { get; set; }
    public float ZoomSpeed { get; set; }

	public int AspectIndex { get; set; }
	public int ResolutionIndex { get; set; }
    public int AntiAlias { get; set; }
    public int TextureQuality { get; set; }
    public int AnisoIndex { get; set; }
    public int ShadowQuality { get; set; }
    public int MobileQuality { get; set; }
    public int MouseSecondary { get; set; }
    public int TimeFormatIndex { get; set; }
    public int ChatTimeout { get; set; }
    public int RodTutorialSeen { get; set; }
    public string Language
    {
        get
        {
            return language;
        }
        set
        {
            // Null or empty falls back to the system language. Every assignment reloads
            // translations and fires onLanguageChanged, even when the value is unchanged.
            if (string.IsNullOrEmpty(value))
                language = GetSystemLanguage();
            else
                language = value;

            Translate.Load(language);

            onLanguageChanged();
        }
    }

    public Vector2 ScreenResolution { get; set; }
    public bool Dedicated { get; set; }
    public string PublicIP { get; set; }
    public bool Pirated { get; set; }

    public bool VR {
        get
        {
            VRSettings.enabled = false;
            return false;
        }
        set
        {
            // The stored flag is true only when both the requested value and VRSettings.enabled
            // are true; ManualDrilling, Oculus and WindowsVR read this field.
            vr = value && VRSettings.enabled;
        }
    }
    public bool ManualDrilling {
        get {
            return manualDrilling && vr;
        }
        set {
            manualDrilling = value;
        }
    }
    public bool HighResolution { get; set; }
    public bool Limit30fps { get; set; }
    public int GameStartedCount { get; set; }
    public bool AppRated { get; set; }

    public float luckTimer { get; set; }
    /// <summary>
    /// A positive luckTimer doubles the luck multiplier and scales size by 1.1; zero or a negative
    /// timer gives 1 for both.
    /// </summary>
    public float luckMultiplier => luckTimer > 0f ? 2f : 1f;
    public float luckSizeMultiplier => luckTimer > 0f ? 1.1f : 1f;

    private bool CheckPirated() {
        return false;
    }

    /// <summary>
    /// Each read with vr on queries the SteamVR tracking system name; for "oculus" it also switches
    /// to standing tracking and recenters, so reading has side effects. Any exception is logged and
    /// yields false.
    /// </summary>
    public bool Oculus {
        get
        {
            try
            {
                if (!vr)
                    return false;
                string systemName = SteamVR.instance.hmd_TrackingSystemName;
                if (systemName == "oculus") {
                    SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;
                    InputTracking.Recenter();
                }
                       
                return systemName == "oculus";
            }
            catch (Exception e)
            {
                Debug.Log(e.StackTrace);
                return false;
            }
        }
    }

    public bool WindowsVR
    {
        get
        {
            try
            {
                if (!vr)
                    return false;
                string systemName = SteamVR.instance.hmd_TrackingSystemName;
                // Matches by prefix; a null system name throws inside the try and so yields false.
                return systemName.StartsWith("holographic");
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + e.StackTrace);
                return false;
            }
        }
    }

    /// <summary>
    /// Space switches to seated tracking and LeftAlt switches to standing; both recenter the
    /// tracked pose.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseSeated;
            InputTracking.Recenter();
        }

        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;
            InputTracking.Recenter();
        }
    }

    /// <summary>
    /// Maps the OS language to a translation code, with "en" for any language not listed; all three
    /// Chinese variants share "zh-cn".
    /// </summary>
    string GetSystemLanguage()
    {
        string lang = "en";
        switch (Application.systemLanguage) {
            case SystemLanguage.Finnish:
                lang = "fi";
            break;
            case SystemLanguage.Japanese:
                lang = "jp";
                break;
            case SystemLanguage.Korean:
                lang = "kr";
                break;
            case SystemLanguage.Russian:
                lang = "ru";
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                lang = "zh-cn";
                break;
        }
        return lang;
    }
}
