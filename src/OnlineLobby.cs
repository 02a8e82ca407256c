/*
 * Drives the multiplayer lobby screen. It lists connected players with their ready marks, shows
 * the chosen competition settings and decides when the match starts. Awake sets the static
 * Instance and InLobby flags. Start fills the settings labels and subscribes to the network
 * manager's setup, join, leave and ready events, which OnDestroy removes again. Ready changes flow
 * into PlayerStateChanged, where the host starts a five-second countdown once every listed player
 * is ready, while a dedicated server runs a five-minute countdown whenever anyone is present. Both
 * paths end in ForceStart, which sends the start request with the competition setup to every
 * connection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using IceEngine;
using TimeOfDay = CompetitionSetup.TimeOfDay;

public class OnlineLobby : GameScreen {
	#region Variables

	[SerializeField]
	private GameObject playerListPrefab;
	[SerializeField]
	private Transform playerListContent;
	[SerializeField]
	private Text playersListCounter;

	[Space(10)]
	[SerializeField]
	private Button btnStart;
	[SerializeField]
	private Button changeMapButton;
	[SerializeField]
	private LoadLevelMap mapLoader;
	[SerializeField]
	private Text label_MapName;
	[SerializeField]
	private Text label_GameMode;
	[SerializeField]
	private Text label_BoutTime;
	[SerializeField]
	private Text label_TimeOfDay;
	[SerializeField]
	private Text label_Season;
	[SerializeField]
	private Text label_FishFights;
	[SerializeField]
	private Text label_BattleMode;

	private MyNetworkManager networkManager;
	private OnlinePlayerManager localPlayer;

	/// <summary>
	/// Searches all OnlinePlayerManager objects for the one owned by this client and caches it.
	/// While none exists it returns null and searches again on every access.
	/// </summary>
	public OnlinePlayerManager LocalPlayer {
		get {
			if ( localPlayer == null ) {
				OnlinePlayerManager[] players = FindObjectsOfType<OnlinePlayerManager>();
				foreach ( OnlinePlayerManager player in players ) {
					if ( player.isLocalPlayer ) {
						localPlayer = player;
						break;
					}
				}
			}
			return localPlayer;
		}
		private set {
			localPlayer = value;
		}
	}

	public static OnlineLobby Instance{
		get;
		private set;
	}
	/// <summary>
	/// True from Awake until OnDestroy; ForceStart does nothing while it is false.
	/// </summary>
	public static bool InLobby{
		get;
		private set;
	}

	/// <summary>
	/// The running countdown coroutine, or null when none runs. Only one is tracked, so stopping it
	/// cancels the pending start.
	/// </summary>
	private Coroutine countDown;
	/// <summary>
	/// True while the five-minute dedicated countdown is the one held in countDown, which lets
	/// PlayerStateChanged swap it for the short countdown.
	/// </summary>
	private bool dedicatedLongCountDown = false;

	private WaitForSeconds wait = new WaitForSeconds( 1 );
	#endregion

	#region GameScreen


	public void Awake() {
		InLobby = true;
		Instance = this;
		networkManager = (MyNetworkManager)NetworkManager.singleton;
	}

	public override void OnEnable() {
		base.OnEnable();
		// Rebuilds the player rows each time the screen is enabled; RefreshPlayersList ignores its
		// argument.
		RefreshPlayersList( null );
	}

	public override void Start() {
		RefreshCompetition();
		base.Start();

		StartCoroutine( WaitForClient() );

		btnStart.transform.GetComponentInChildren<Text>().text = Translate.String( "#READY" );

		// Clients cannot change the map; Update shows these buttons again whenever the server is
		// active.
		if (!NetworkServer.active) changeMapButton.gameObject.SetActive(false);

		networkManager.onCompetitionSetup += CompetitionChanged;
		networkManager.onPlayerJoined += RefreshPlayersList;
		networkManager.onPlayerLeft += RefreshPlayersList;
		networkManager.onLobbyStateChange += PlayerStateChanged;
	}

	public override void OnActivate() {
		base.OnActivate();
		this.SetVRTKRaycaster(true);
	}

	public override void OnDeactivate() {
		base.OnDeactivate();
		this.SetVRTKRaycaster(false);
	}

	private float checkIfRoundStartedTimer = 5;
	public override void Update() {
		base.Update();
		if (!btnStart.gameObject.activeSelf && NetworkServer.active) {
			btnStart.gameObject.SetActive(true);
			changeMapButton.gameObject.SetActive(true);
		}
		// Every 5 seconds a client asks the server whether the round has already begun. The timer
		// restarts even when the client is disconnected and nothing is sent.
		if (!NetworkServer.active && checkIfRoundStartedTimer <= 0) {
			checkIfRoundStartedTimer = 5;
			NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();
			if (NetworkManager.singleton.client != null && NetworkManager.singleton.client.isConnected)
				NetworkManager.singleton.client.Send(MessageID.CheckRoundStarted, msg);
		}
		checkIfRoundStartedTimer -= Time.deltaTime;
	}

	private void OnDestroy() {
		InLobby = false;
		Instance = null;
		// Unsubscribing keeps the network manager from invoking handlers on this destroyed screen.
		networkManager.onCompetitionSetup -= CompetitionChanged;
		networkManager.onPlayerJoined -= RefreshPlayersList;
		networkManager.onPlayerLeft -= RefreshPlayersList;
		networkManager.onLobbyStateChange -= PlayerStateChanged;
	}

	public void ShowMapDetails() {
		string level = Configure.Instance.ActiveLevel;
		if ( string.IsNullOrEmpty( level ) ) return;

		int gameMode = (int)Game.CurrentCompetition.competitionType;
		int boutTime = Game.CurrentCompetition.competitionTime;

		PopupMapInfo popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo", string.Empty, string.Empty, string.Empty);
		// When the competition type's numeric value is 1, the popup gets 0 instead of the bout
		// time.
		popup.Initialize( level, gameMode == 1 ? 0 : boutTime );
	}

	private void CompetitionChanged( CompetitionSetupMessage msg ) {
		Configure.Instance.ActiveLevel = msg.level;
		RefreshCompetition( msg.competitionTime, msg.competitionType, msg.level, msg.season, msg.timeOfDay, msg.maxPlayers, msg.fishFights, msg.battleMode );
		networkManager.RefreshBroadcast();
		OnlinePlayerManager[] playerList = networkManager.PlayerList;
		// The counter shows connected players over the host's maximum, e.g. "3/8".
		playersListCounter.text = playerList.Length + "/" + networkManager.host.maxPlayers;
	}

	private void RefreshCompetition() {
		// Reads networkManager.host, so it runs only on a host whose own client is connected;
		// remote clients get their labels from CompetitionChanged.
		if ( !NetworkServer.active || !networkManager.client.isConnected ) {
			return;
		}
		HostData host = networkManager.host;
		if ((CompetitionType)host.gameMode == CompetitionType.Free) {
			label_BoutTime.text = "-";
		} else {
			label_BoutTime.text = host.time + " " + Translate.String( "#MINUTES" );
		}
		label_GameMode.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[host.gameMode];
		label_MapName.text = CompetitionSetup.Instance.GetMapByID( host.map ).mapName;
		int intTime = -1;
		// Season and time of day are stored as strings. A numeric value such as "2" indexes the
		// translated SEASONS or DAY_TIME arrays, and anything else is shown as written.
		if ( int.TryParse( host.season, out intTime ) ) {
			label_Season.text = CompetitionSetup.Instance.SEASONS[intTime];
		} else {
			label_Season.text = host.season;
		}
		if ( int.TryParse( host.dayTime, out intTime ) ) {
			label_TimeOfDay.text = CompetitionSetup.Instance.DAY_TIME[intTime];
		} else {
			label_TimeOfDay.text = host.dayTime;
		}
		// The fish-fight and battle-mode labels come from the network manager's player manager,
		// not from host data.
		label_FishFights.text = networkManager.playerManager.fishFights ? Translate.String( "#ON_PROPER" ) : Translate.String( "#OFF_PROPER" );
		label_BattleMode.text = networkManager.playerManager.battleMode ? Translate.String( "#ON_PROPER" ) : Translate.String( "#OFF_PROPER" );

		mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);
	}

	private void RefreshCompetition( int boutTime, CompetitionType gameMode, string mapID, CompetitionSetup.Season season, CompetitionSetup.TimeOfDay timeOfDay, int maxPlayers, bool fishFights, bool battleMode ) {
		if (gameMode == CompetitionType.Free) {
			label_BoutTime.text = "-";
		} else {
			label_BoutTime.text = boutTime + " " + Translate.String( "#MINUTES" );
		}
		label_GameMode.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)gameMode];
		label_MapName.text = CompetitionSetup.Instance.GetMapByID( mapID ).mapName;
		label_Season.text = CompetitionSetup.Instance.SEASONS[(int)season];
		label_TimeOfDay.text = CompetitionSetup.Instance.DAY_TIME[(int)timeOfDay].ToString();
		label_FishFights.text = networkManager.playerManager.fishFights ? Translate.String( "#ON_PROPER" ) : Translate.String( "#OFF_PROPER" );
		label_BattleMode.text = networkManager.playerManager.battleMode ? Translate.String( "#ON_PROPER" ) : Translate.String( "#OFF_PROPER" );
		// Store the variables so we can clean up vars after screen change

		Game.CurrentCompetition.competitionTime = boutTime;
		Game.CurrentCompetition.competitionType = gameMode;
		// Besides updating labels, the received setup is written into the current competition, the
		// host's player cap and the active level, where later counters and ForceStart read it.
		networkManager.host.maxPlayers = maxPlayers;
		playersListCounter.text = networkManager.PlayerList.Length + "/" + networkManager.host.maxPlayers;
		Configure.Instance.ActiveLevel = mapID;

		mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);
	}

	private void RefreshPlayersList( OnlinePlayerManager player ) {
		// StartCoroutine cannot run on an inactive object, so rebuilding waits until OnEnable.
		if ( !gameObject.activeInHierarchy ) return;
		// Clear the list..
		for ( int n = playerListContent.childCount, i = 0; i < n; i++ ) {
			// Destroy takes effect at the end of the frame, so childCount stays fixed while the
			// loop indexes the children.
			Destroy( playerListContent.GetChild( i ).gameObject );
		}
		// Then populate it
		StartCoroutine(RefreshPlayersCoroutine());
	}

	IEnumerator RefreshPlayersCoroutine() {
		OnlinePlayerManager[] playerList = networkManager.PlayerList;
		for ( int i = 0; i < playerList.Length; i++ ) {
			// Null entries are logged and skipped, but they still count in the player counter
			// below.
			if ( playerList[i] == null ) {
				Debug.Log ( "playerlist["+i+"] is null, length:"+playerList.Length );
			} else{ 
					GameObject go = GameObject.Instantiate( playerListPrefab );
					go.transform.SetParent( playerListContent, false ); 
				
					// Fill the values for each player on the object
					while ( string.IsNullOrEmpty( playerList[i].Name ) ) {
						yield return null;
					}
					LobbyPlayerLabel label = go.GetComponent<LobbyPlayerLabel>();
					if ( !label ) {
						label = go.AddComponent<LobbyPlayerLabel>();
					}
					label.playerNetID = playerList[i].netId.Value;
					label.Label = playerList[i].Name;
					label.Checked = playerList[i].LobbyReady;

					// On a non-dedicated host, any player listed as not ready cancels a running
					// countdown.
					if ( LocalPlayer && LocalPlayer.isServer && !playerList[i].LobbyReady && countDown != null && !Configure.Instance.Dedicated) {
						StopCoroutine( countDown );
						countDown = null;
					}
			}
		}
		// Show count on screen
		playersListCounter.text = playerList.Length + "/" + networkManager.host.maxPlayers;

		// A dedicated server starts the five-minute countdown when players are present and no
		// countdown runs, and cancels it when the lobby empties.
		if ( Configure.Instance.Dedicated ) {
			if ( playerList.Length == 0 && countDown != null ) {
				StopCoroutine( countDown );
				countDown = null;
			} else if ( playerList.Length > 0 && countDown == null ) {
				countDown = StartCoroutine( DedicatedLongCountDown() );
			}
		}
	}

	IEnumerator WaitForClient() {
		// Checks once per frame until the client is connected.
		while ( NetworkManager.singleton.client == null || !NetworkManager.singleton.client.isConnected ) {
			yield return null;
		}
		// Pure clients get a Start button that toggles their own ready state, and they tell the
		// server they joined. The host keeps the button's existing listeners.
		if ( !NetworkServer.active ) {
			btnStart.onClick.RemoveAllListeners();
			btnStart.onClick.AddListener( () => {
				LocalPlayer.SetLobbyReady( !LocalPlayer.LobbyReady );
				} );
			NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();
			NetworkManager.singleton.client.Send( MessageID.JoinedLobby, msg );
		}
	}

	private void PlayerStateChanged( uint playerNetID, bool ready ) {
		// Starts true, so an empty list counts as all ready.
		bool start = true;
		for ( int i = 0, n = playerListContent.childCount; i < n; i++ ) {
			LobbyPlayerLabel label = playerListContent.GetChild( i ).GetComponent<LobbyPlayerLabel>();
			if ( label.playerNetID == playerNetID ) {
				label.Checked = ready;
			}
			if ( !label.Checked ) {
				start = false;
			}
		}
		if ( LocalPlayer && LocalPlayer.isServer ) {
			if ( start ) {
				// With everyone ready, a running long dedicated countdown is replaced by the
				// five-second one. A running short countdown is left alone, and if none runs a
				// short one starts.
				if ( countDown != null ) {
					if ( dedicatedLongCountDown ) {
						dedicatedLongCountDown = false;
						StopCoroutine( countDown );
						countDown = StartCoroutine( StartCountDown() );
					}
				} else {
					countDown = StartCoroutine( StartCountDown() );
				}
			} else if ( countDown != null && !Configure.Instance.Dedicated ) {
				StopCoroutine( countDown );
				countDown = null;
			}
		}
	}

	private IEnumerator StartCountDown() {
		int counter = 5;
		while ( counter > 0 ) {
			// Announces 5, 4, 3, 2, 1 one second apart, as a translation key and number separated
			// by a semicolon, then starts the game through OnStartButton.
			networkManager.SendChatMessage( "#STARTING_IN;" + counter, ChatMessageType.Announcement );
			counter--;
			yield return wait;
		}
		OnStartButton();
	}

	private IEnumerator DedicatedLongCountDown() {
		dedicatedLongCountDown = true;
		int counter = 300;
		while ( counter > 0 ) {
			// Announces at 300, 240, 180, 120 and 60 seconds left, that is 5 down to 1 minutes.
			// After 300 seconds the five-second countdown follows, about 305 seconds in all.
			if ( counter % 60 == 0 ) {
				networkManager.SendChatMessage((counter/60) + ";#STARTING_IN_MINUTES", ChatMessageType.Announcement);
			}
			counter--;
			yield return wait;
		}
		dedicatedLongCountDown = false; // Just in case this coroutine doesnt get stopped properly
		// Stored in countDown so that later cancels stop the new coroutine.
		countDown = StartCoroutine( StartCountDown() );
	}

	public void ChangeMap() {
		string sceneName = "Mobile_SingleGameSettings";
		
		// Opens the game settings scene on top of the lobby; it is reached through the change-map
		// button, which is shown only on the server.
		ScreenManager.Instance.PushScene(sceneName, false, false);
	}
	#endregion
	#region UI


	public void OnStartButton() {
		if ( NetworkServer.active ) {
			// The host's first press marks it ready and relabels the button, and the next press
			// starts the game; on a dedicated server any press starts it. The LocalPlayer call
			// here fills the cached field read below.
			if ( Configure.Instance.Dedicated || LocalPlayer.LobbyReady ) {
				ForceStart();
			} else {
				localPlayer.SetLobbyReady( !localPlayer.LobbyReady );
				btnStart.transform.GetComponentInChildren<Text>().text = Translate.String( "#START" );
			}
		}
	}

	public void ForceStart() {
		if ( !InLobby ) {
			return;
		}
		// Only a dedicated or active server may start the game.
		if ( Configure.Instance.Dedicated || NetworkServer.active ) {
			LevelScene.HasStarted = true;
			CompetitionSetupMessage msg = new CompetitionSetupMessage {
				level = Game.CurrentCompetition.mapInfo.mapId,
				timeOfDay = Game.CurrentCompetition.timeOfDay,
				competitionType = Game.CurrentCompetition.competitionType,
				season = Game.CurrentCompetition.season,
				competitionTime = Game.CurrentCompetition.competitionTime,
				maxPlayers = networkManager.host.maxPlayers,
				fishFights = Configure.Instance.FishFights,
				battleMode = Configure.Instance.BattleMode
			};

			// Each connection is marked not ready before the start request, so the server holds
			// back object updates to it until it reports ready again. A failing connection is
			// logged and the loop continues.
			for ( int i = 0; i < NetworkServer.connections.Count; i++ ) {
				try {
					NetworkServer.connections[i].isReady = false;
					NetworkServer.SendToClient( NetworkServer.connections[i].connectionId, MessageID.RequestStartGame, msg );
				} catch ( System.Exception ex ) {
					Debug.LogError ( "Failed to send to connection "+ NetworkServer.connections[i] );
					Debug.LogError( " - " + ex.StackTrace );
				}
			}
		}
	}

	public override void OnBackButton() {
		PopupOkCancel popup = (PopupOkCancel)ScreenManager.Instance.PushPopup( "PopupOkCancel", "#POPUP_TITLE_LEAVE_LOBBY", "#POPUP_LEAVE_LOBBY", string.Empty );
		popup.OnClose += delegate( bool ok ) {
			if ( ok ) {
				// A host stops both its server and local client, a pure client disconnects and
				// stops its client, and both then return to the main menu.
				if ( NetworkServer.active ) {
					NetworkManager.singleton.StopHost();
				} else {
					NetworkManager.singleton.client.Disconnect();
					NetworkManager.singleton.StopClient();
				}
				ScreenManager.Instance.ReplaceScene( "MainMenuScene" );
			}
		};
	}

	#endregion
}
