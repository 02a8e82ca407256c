/*
 * Keeps competition time, competition state and weather in step between the server and its
 * clients. When this object starts as the local player it becomes the static Instance. On a client
 * it then registers message handlers and asks the server for the remaining time every 10 seconds.
 * The server answers each request with the time left and, when a level is loaded, the competition
 * state. Weather values go through commands to the server and back out by client RPCs into
 * SetWeather, which stores them and announces them through static events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;


public class OnlineGameManager : NetworkBehaviour {
	public delegate void WeatherEvent( short data );
	/// <summary>
	/// Time left crosses the network as an int in ten-thousandths of a second, e.g. 12.5 s is sent
	/// as 125000.
	/// </summary>
	private const float TIME_SYNC_PRECISION = 10000f;

	private WaitForSeconds syncInterval = new WaitForSeconds(10);

	public static OnlineGameManager Instance { get; private set;}

	private WeatherType sky;
	private short temperature;
	private short windSpeed;
	private short windRotation;

	/// <summary>
	/// Time.time when the last time request was sent; Client_SyncGameTime uses it to measure the
	/// round trip.
	/// </summary>
	private float syncTimeStart;
	#region NetworkBehaviour

	public override void OnStartLocalPlayer() {
		base.OnStartLocalPlayer();
		Instance = this;

		// Only pure clients poll; the host registers the server handler instead and never polls
		// itself.
		if ( !isServer ) {
			NetworkManager.singleton.client.RegisterHandler( MessageID.CompetitionSyncTime, Client_SyncGameTime );
			NetworkManager.singleton.client.RegisterHandler( MessageID.CompetitionSyncState, Client_SyncGameState );
			StartCoroutine( GameTimeSync() );
		} else {
			NetworkServer.RegisterHandler( MessageID.CompetitionSyncTime, Server_SyncGameTime );
		}
	}

	public void SyncGameTime() {
		// Don't do pings if there is no connection
		if ( !NetworkManager.singleton.client.isConnected ){
			return;
		}
		if ( Game.CurrentCompetition.competitionType != CompetitionType.Free ) {
			// The client is about to request the time left, let's store a timestamp
			syncTimeStart = Time.time;
			NetworkManager.singleton.client.Send( MessageID.CompetitionSyncTime, new NetworkSystem.EmptyMessage() );
		} else {
			// Free competitions have no time limit, so the time left becomes the largest float and
			// no request is sent.
			Game.CurrentCompetition.timeLeft = float.MaxValue;
		}
	}

	IEnumerator GameTimeSync() {
		// Requests repeat every syncInterval until the object is no longer active in the
		// hierarchy.
		while ( gameObject.activeInHierarchy ) {
			SyncGameTime();
			yield return syncInterval;
		}
	}

	void Client_SyncGameTime( NetworkMessage netMsg ) {
		if ( Game.CurrentCompetition.competitionType != CompetitionType.Free ) {
			NetworkSystem.IntegerMessage msg = netMsg.ReadMessage<NetworkSystem.IntegerMessage>();
			// Converts the reply to seconds and subtracts half the measured round trip as the
			// one-way delay, clamped at zero. Example: a reply of 1200000 is 120 s; sent at 50.0
			// and received at 50.4, the result is 120 - 0.2 = 119.8 s.
			Game.CurrentCompetition.timeLeft = Mathf.Clamp( ( msg.value / TIME_SYNC_PRECISION - ( Time.time - syncTimeStart ) / 2 ), 0, float.MaxValue );
		}
	}

	void Client_SyncGameState( NetworkMessage netMsg ) {
		// State messages that arrive before a level is loaded are dropped without reading their
		// body.
		if ( Configure.Instance.CurrentLevel == null ) {
			return;
		}

		NetworkSystem.IntegerMessage msg = netMsg.ReadMessage<NetworkSystem.IntegerMessage>();
		Configure.Instance.CurrentLevel.SetCompetitionState( (LevelScene.CompetitionState)msg.value );
	}

	void Server_SyncGameTime( NetworkMessage netMsg ) {
		NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();
		// Truncated to int, so any fraction below a ten-thousandth of a second is lost.
		msg.value = (int)( Game.CurrentCompetition.timeLeft * TIME_SYNC_PRECISION );
		NetworkServer.SendToClient( netMsg.conn.connectionId, MessageID.CompetitionSyncTime, msg );
		// The reply goes only to the requesting connection, and the competition state follows only
		// when the server has a level loaded.
		if ( Configure.Instance.CurrentLevel != null ) {
			msg = new NetworkSystem.IntegerMessage();
			msg.value = (int)Configure.Instance.CurrentLevel.competitionState;
			NetworkServer.SendToClient( netMsg.conn.connectionId, MessageID.CompetitionSyncState, msg );
		}
	}

	void OnDestroy() {
		if ( Instance == this ) {
			Instance = null;
		}
	}
	#endregion

	#region Network handling

	public void SetWeather (WeatherType sky, short temperature, short windStr, short windRotation) {
		// When called on a player object other than Instance, the values are copied onto Instance
		// too. The local manager's Sky, Temperature, WindSpeed and WindRotation getters then
		// reflect weather delivered to any player object.
		if ( Instance != null && Instance != this ) {
			Instance.sky = sky;
			Instance.temperature = temperature;
			Instance.windSpeed = windStr;
			Instance.windRotation = windRotation;
		}

		this.sky = sky;
		this.temperature = temperature;
		windSpeed = windStr;
		this.windRotation = windRotation;

		// Each listener is notified separately; the sky value is cast to short to fit the shared
		// WeatherEvent signature.
		if ( onTemperatureChange != null ) {
			onTemperatureChange( temperature );
		}
		if ( onSkyChange != null ) {
			onSkyChange( (short)sky );
		}
		if ( onWindStrChange != null ) {
			onWindStrChange( windStr );
		}
		if ( onWindDirChange != null ) {
			onWindDirChange( windRotation );
		}
	}
	#endregion

	#region Weather


	/// <summary> An event called when the server sends weather updates to player. </summary>
	public static WeatherEvent onSkyChange;
	public static WeatherEvent onWindStrChange;
	public static WeatherEvent onWindDirChange;
	public static WeatherEvent onTemperatureChange;

	/// <summary>
	/// Runs on the server: reads the weather of the server-side Instance and broadcasts it to every
	/// client through Rpc_RefreshWeather.
	/// </summary>
	[Command]
	public void Cmd_GetServerWeather() {
		Rpc_RefreshWeather( Instance.sky, Instance.temperature, Instance.windSpeed, Instance.windRotation );
	}


	/// <summary>
	/// Lets a client push new weather through the server, which relays it unchanged to all clients.
	/// </summary>
	[Command]
	public void Cmd_RefreshWeather( WeatherType sky, short temperature, short windStr, short windRotation ) {
		Rpc_RefreshWeather( sky, temperature, windStr, windRotation );
	}

	/// <summary>
	/// Runs on each client's copy of this object; SetWeather then also forwards the values to that
	/// client's Instance.
	/// </summary>
	[ClientRpc]
	private void Rpc_RefreshWeather( WeatherType sky, short temperature, short windStr, short windRotation ) {
		SetWeather( sky, temperature, windStr, windRotation );
	}


	public WeatherType Sky {
		get { return sky; }
	}

	public short Temperature {
		get { return temperature; }
	}

	public short WindSpeed {
		get { return windSpeed; }
	}

	public short WindRotation {
		get { return windRotation; }
	}
	#endregion
}
