using System;
using System.Collections;
using System.Collections.Generic;
using IceEngine;
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VR;

/// <summary>
/// Game start-up component. Sets up the global services and holds the current competition,
/// tournament and active tutorial.
/// </summary>
public class Game : MonoBehaviour
{
	public const string public_version = "1.9.4";

	public const string version = "1.9.4";

	public Texture2D cursorTexture;

	private KeyBindings keyBindings;
	private AchievementManager achievementManager;
	private static Competition currentCompetition;
	private static Tournament ongoingTournament;

	/// <summary>
	/// Gets version as an integer.
	/// </summary>
	/// <value>The version int.</value>
	public static int version_int
	{
		get
		{
			int ret = 0;

			if (!int.TryParse(version.Replace(".", string.Empty), out ret))
			{
				Debug.LogError("Failed to parse version:" + version);
			}

			return ret;
		}
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Awake is called once when the object is created.
	/// </summary>
	private void Awake()
	{
		// Controlling stack trace output - kinda wasted on release players.
		Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
		Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.None);

		Debug.Log("Game version " + version + "(" + version + ")");

		// Toggle VR support:
		if (VRDevice.isPresent)
		{
			VRSettings.enabled = true;
		}

		// Disable the Windows system mouse cursor (since we have a custom one):
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		Cursor.visible = false;

		// attach to us
		gameObject.AddComponent<MobileLobbyManager>();

		if (!Configure.Instance.Pirated)
		{
			CrashReporting.Init("YOUR_CRASH_REPORTING_GAME_ID", Application.version, string.Empty);
		}

		if (achievementManager == null)
		{
			achievementManager = gameObject.AddComponent<NullAchievementManager>();
		}

		DataManager.Instance.Load();

		// Load the Network Manager prefab:
		// This is the actual Network Manager with its helper components in place (ie, LocalPlayerAware, etc).
		GameObject go = Instantiate(Resources.Load("MyNetworkManager")) as GameObject;
		MyNetworkManager network_manager = go.GetComponent<MyNetworkManager> ();

		// Parent to us for cleanup purposes:
		network_manager.transform.parent = this.transform;
		NetworkManager.singleton = network_manager;

		keyBindings = KeyBindings.Instance;

		// Destroy the default SoundManager so we can customize it:
		Destroy(ScreenManager.Instance.GetComponent<SoundManager>());
		Destroy(ScreenManager.Instance.GetComponent<AudioListener>());

		// Load custom SoundManager component:
		new GameObject("SoundManager")
		{
			transform = { parent = transform },
		}.AddComponent<SoundManager>();

		//instantiate the Sounds below the config object
		GameObject instance = Instantiate(Resources.Load("SoundEffects") as GameObject);

		instance.transform.SetParent(this.transform, false);


		SoundTable.Instance.PlayMusic(0, 1f);
	}

	IEnumerator Start()
	{
		try
		{
            if (ScreenManager.Instance.GetComponent<StandaloneInputModule>())
            {
                ScreenManager.Instance.GetComponent<StandaloneInputModule>().forceModuleActive = true;
                ScreenManager.Instance.EventSystem.pixelDragThreshold = (int)(5 * Screen.height / Screen.dpi);
            }
		}
		catch
		{
			Debug.LogWarning("Failed to set ScreenManager EventSystem.");
		}

		// Apply physics override for VR.
		if (Configure.Instance.VR)
		{
			Physics.gravity = Vector3.up * -120f;
		}
		else
		{
			Physics.gravity = Vector3.up * -40f;
		}

		// track the configuration
		if (Configure.Instance.VR)
		{
			if (Configure.Instance.Oculus)
			{
				Analytics.Event("VR", "VR", "Oculus");
			}
			else if (Configure.Instance.WindowsVR)
			{
				Analytics.Event("VR", "VR", "WindowsVR");
			}
			else
			{
				Analytics.Event("VR", "VR", "Vive");
			}

		}

		using (WWW www = new WWW("http://ip.gameservice.example"))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				Configure.Instance.PublicIP = www.text;
			}
		}
	}

	/// <summary>
	/// Gets or sets the current competition.
	/// </summary>
	/// <value>The current competition.</value>
	public static Competition CurrentCompetition
	{
		get
		{
			if (currentCompetition == null)
			{
				currentCompetition = new Competition();
			}

			return currentCompetition;
		}
		set
		{
			currentCompetition = value;
		}
	}

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	private void Update()
	{
		keyBindings.Update();
	}

	/// <summary>
	/// Gets or sets the current tournament.
	/// </summary>
	/// <value>The current tournament.</value>
	public static Tournament CurrentTournament
	{
		get
		{
			return ongoingTournament;
		}
		set
		{
			ongoingTournament = value;
		}
	}

	/// <summary>
	/// Gets or sets the active tutorial. Any instance of a live training system subclasses ITutorial
	/// and sets itself here. Components wishing to receive these callbacks should access this object.
	/// </summary>
	/// <value>The on tutorial.</value>
	public static ITutorial ActiveTutorial
	{
		get;
		set;
	}
}
