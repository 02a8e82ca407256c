/*
 * Plots the local player, other players, the market and the start area on a UI map by scaling
 * world x/z by the ratio of map size to terrain size. Start loads the map image and reads the
 * level data. It then waits for the local player and creates enemy markers: online, one per other
 * match slot up front; offline, once AI players exist. After the player is found, Update either
 * slides the map under a fixed mask or pivots and rotates it around the player by the camera
 * heading, then moves the enemy markers. Zoom resizes the map and recomputes the fixed markers.
 * The storm methods pass normalized terrain coordinates to the warning image's material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using IceEngine;

public class MiniMap : MonoBehaviour {
	/// <summary>
	/// Required to recalculate the location marker position and rotation once the map image has loaded.
	/// </summary>
	private LoadLevelMap mapLoader;
	public RectTransform mapRect;
	public RectTransform maskRect;
	[Space(5f)]
	public RectTransform locationMarker;
	public RectTransform marketMarker;
	public RectTransform startMarker;
	public Image stormAreaWarning;

	/// <summary>
	/// Extra map size in pixels for each zoom step; Zoom shows the formula.
	/// </summary>
	public float zoomAmount = 100f;
	[SerializeField]
	private GameObject enemyMarkerPrefab;
	[SerializeField]
	private GameObject openMapButton;

	/// <summary>
	/// Current zoom step, which Zoom keeps between 0 and 3.
	/// </summary>
	private float zoomLevel;
	private Button mapToggle;
	private Vector3 terrainSize;

	private Transform player;

	/// <summary>
	/// Parallel arrays: enemies[i] is the transform that enemyMarkers[i] follows. A null entry
	/// means the slot is free, and Update skips it.
	/// </summary>
	private Transform[] enemies;
	private RectTransform[] enemyMarkers;

	private LevelScene level;
	private Material stormWarningMaterial;
	private Transform mainCam;

	/// <summary>
	/// Assigned near the end of Start and cleared in OnDestroy, so Instance is null before Start
	/// and after destruction.
	/// </summary>
	private static MiniMap instance;
	public static MiniMap Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Shows either the minimap or the open-map button, never both.
	/// </summary>
	public static void SetFishingSceneMapButton(bool active) {
		// Don't see how that would happen.. but just in case
		if(!instance) {
			return;
		}

		instance.gameObject.SetActive(active);
		instance.openMapButton.SetActive(!active);
	}

	void Start () {
		// The open-map button starts hidden; SetFishingSceneMapButton switches it later.
		openMapButton.SetActive(false);
		mapLoader = mapRect.GetComponentInChildren<LoadLevelMap>();
		mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);

		// Must be set before any WorldToMap call below, because terrainSize is its divisor.
		terrainSize = Configure.Instance.CurrentLevel.TerrainSize;
		// The local player may not exist yet, and Update does nothing until this coroutine assigns
		// player.
		StartCoroutine(WaitForLocalPlayer());

		level = Configure.Instance.CurrentLevel;
		mainCam = level.levelCamera.transform;

		stormWarningMaterial = stormAreaWarning.material;
		// Starts both storm radii far above the 0–1 normalized values that the storm methods later
		// send.
		stormWarningMaterial.SetFloat("_Radius", 999);
		stormWarningMaterial.SetFloat("_Radius2", 999);

		marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);

		if(Configure.Instance.IsOnline) {
			// Online, players arriving and leaving fill and clear enemies slots through these
			// events.
			LevelScene.onPlayerJoined += AddEnemy;
			LevelScene.onPlayerleft += RemoveEnemy;

			// One marker per other player: a match size of 4 creates three markers.
			enemyMarkers = new RectTransform[((MyNetworkManager)NetworkManager.singleton).matchSize - 1];

			for (int i = 0; i < enemyMarkers.Length; i++) {
				var enemyMarkerInst = Instantiate(enemyMarkerPrefab);
				enemyMarkerInst.transform.SetParent(locationMarker.transform.parent, false);
				// Markers are parked far below the map until they have a target to follow.
				enemyMarkerInst.transform.localPosition = Vector3.up * -10000f;
				// Sibling index 1 keeps markers early in the parent's draw order, so later
				// siblings draw over them.
				enemyMarkerInst.transform.SetSiblingIndex(1);
				enemyMarkers[i] = enemyMarkerInst.GetComponent<RectTransform>();
			}

			enemies = new Transform[enemyMarkers.Length];
		} else {
			LevelScene.OnAIPlayersCreated += MakeAIMarkers;
		}

		// Zoom(0) applies the level-0 map size without changing the level and places the market
		// and start markers.
		Zoom(0);

		instance = this;

		// Re-applied on every settings save so that toggling map rotation takes effect at once.
		SettingsBase.onSettingsSaved += SetupRotatingMap;
		SetupRotatingMap();
	}

	/// <summary>
	/// In rotating mode the mask's pivot is centered. In fixed mode the mask and map are anchored
	/// at their lower-left corners, and the rotation left from rotating mode is cleared.
	/// </summary>
	void SetupRotatingMap() {
		mapRect.rotation = Quaternion.identity;

		if(Configure.Instance.RotateMinimapValue) {
			maskRect.pivot = Vector2.one * .5f;
			maskRect.localPosition = new Vector3(-127.3f, -110.5f);
		} else {
			maskRect.pivot = Vector2.zero;
			maskRect.localPosition = new Vector3(-257.8f, -241.4f);
			mapRect.pivot = Vector2.zero;

			marketMarker.rotation = Quaternion.identity;
			startMarker.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// All four handlers are removed whichever mode subscribed them; removing an absent handler has
	/// no effect.
	/// </summary>
	void OnDestroy () {
		instance = null;
		LevelScene.onPlayerJoined -= AddEnemy;
		LevelScene.onPlayerleft -= RemoveEnemy;
		LevelScene.OnAIPlayersCreated -= MakeAIMarkers;
		SettingsBase.onSettingsSaved -= SetupRotatingMap;
	}

	/// <summary>
	/// The arrays are sized to all players, but the loop starts at 1. Slot 0 gets no marker and no
	/// transform, so Update skips it. With 4 players, markers 1 to 3 follow players 1 to 3.
	/// </summary>
	void MakeAIMarkers() {
		Player[] allPlayers = Configure.Instance.CurrentLevel.Players;

		enemyMarkers = new RectTransform[allPlayers.Length];
		enemies = new Transform[enemyMarkers.Length];

		for (int i = 1; i < enemyMarkers.Length; i++) {
			var enemyMarkerInst = Instantiate(enemyMarkerPrefab);
			enemyMarkerInst.transform.SetParent(locationMarker.transform.parent, false);
			enemyMarkerInst.transform.localPosition = Vector3.up * -10000f;
			enemyMarkers[i] = enemyMarkerInst.GetComponent<RectTransform>();
			enemyMarkerInst.transform.SetSiblingIndex(1);

			enemies[i] = allPlayers[i].transform;
		}
	}

	/// <summary>
	/// Checks once per frame until the level reports a local player.
	/// </summary>
	IEnumerator WaitForLocalPlayer() {
		while (!Configure.Instance.CurrentLevel.LocalPlayer) {
			yield return null;
		}

		player = Configure.Instance.CurrentLevel.LocalPlayer.transform;
	}

	void Update () {
		// Nothing moves until WaitForLocalPlayer has found the player.
		if (!player) {
			return;
		}

		if(Configure.Instance.RotateMinimapValue) {
			UpdateRotateMap();
		} else {
			UpdateDefault();
		}

		// Offline, enemyMarkers stays null until MakeAIMarkers runs, so this check is needed.
		if (enemyMarkers != null && enemyMarkers.Length > 0) {
			for (int i = 0; i < enemyMarkers.Length; i++) {
				if (enemies[i] != null) {
					enemyMarkers[i].localPosition = WorldToMap(enemies[i].position);
				}
			}
		}
 	}

	void UpdateDefault () {
		// Update position indicator
		locationMarker.localPosition = WorldToMap(player.position);

		// Projects the player's facing onto the map plane, with world z as map y, and points the
		// marker's up axis along it.
		Vector3 dir = new Vector3(player.forward.x, player.forward.z, 0f).normalized;
		locationMarker.LookAt(locationMarker.position + Vector3.forward, dir);

		// Calculate mask position to center the indicator
		Vector3 maskaPos = new Vector3();
		// Shifts the map so the player's point lands at the mask's center. For example, a marker
		// at (300,200) under a 200×200 mask gives (-200,-100).
		maskaPos.x = -locationMarker.localPosition.x + maskRect.rect.width / 2f;
		maskaPos.y = -locationMarker.localPosition.y + maskRect.rect.height / 2f;

		// Clamp the mask position so the size difference isn't visible when there's nothing to reveal
		maskaPos.x = Mathf.Clamp(maskaPos.x, -mapRect.rect.width + maskRect.rect.width, 0f);
		maskaPos.y = Mathf.Clamp(maskaPos.y, -mapRect.rect.height + maskRect.rect.height, 0f);

		// The offset assumes the map pivot sits at its lower-left corner, which SetupRotatingMap
		// sets in fixed mode.
		mapRect.localPosition = maskaPos;
	}

	/// <summary>
	/// Clearing the rotation first lets marker positions and pivot be worked out in the map's
	/// unrotated frame before the map is turned again.
	/// </summary>
	void UpdateRotateMap () {
		// Reset map rotation temporarily
		mapRect.rotation = Quaternion.identity;

		// Update position indicator
		locationMarker.localPosition = WorldToMap(player.position);

		Vector3 dir = new Vector3(player.forward.x, player.forward.z, 0f).normalized;
		locationMarker.LookAt(locationMarker.position + Vector3.forward, dir);


		// Negated signed angle between map north and the camera's ground-plane heading. It is
		// treated as radians, as the Rad2Deg conversion below shows.
		float signedAngle = -MathExt.AngleSigned(Vector2.up, new Vector2(mainCam.forward.x, mainCam.forward.z));

		// Calculate mask position to center the indicator
		Vector3 maskaPos = new Vector3();
		maskaPos.x = -locationMarker.localPosition.x + maskRect.rect.width / 2f;
		maskaPos.y = -locationMarker.localPosition.y + maskRect.rect.height / 2f;

		// Clamp the mask position so the size difference isn't visible when there's nothing to reveal
		maskaPos.x = Mathf.Clamp(maskaPos.x, -mapRect.rect.width + maskRect.rect.width, 0f);
		maskaPos.y = Mathf.Clamp(maskaPos.y, -mapRect.rect.height + maskRect.rect.height, 0f);

		// Normalized position

		float normX = locationMarker.localPosition.x / mapRect.rect.width;
		float normY = locationMarker.localPosition.y / mapRect.rect.height;

		// Clamps the pivot so half the mask always stays inside the map. A 600-wide map with a
		// 200-wide mask keeps x between 1/6 and 5/6.
		float size = 0.5f * maskRect.rect.width / mapRect.rect.width;
		float max = (mapRect.rect.width - 0.5f * maskRect.rect.width)/mapRect.rect.width;

		normX = Mathf.Clamp(normX, size, max);

		size = 0.5f * maskRect.rect.height / mapRect.rect.height;
		max = (mapRect.rect.height - 0.5f * maskRect.rect.height)/mapRect.rect.height;
		normY = Mathf.Clamp(normY, size, max);

		// With the pivot on the player's normalized point, the rotation turns the map around the
		// player. Zeroing localPosition then puts that point at the parent's origin.
		mapRect.pivot = new Vector2(normX, normY);

		mapRect.Rotate(0, 0, signedAngle * Mathf.Rad2Deg, Space.Self);

		mapRect.localPosition = Vector3.zero;

		// Reset every frame so these icons stay unrotated while the map turns.
		marketMarker.rotation = Quaternion.identity;
		startMarker.rotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Sets the second circle in normalized terrain coordinates, using only terrain width for the
	/// radius. For example, radius 200 at x 500 on a 1000-unit terrain gives radius 0.2 and center
	/// x 0.5. Values go to both the base material and the rendered material, which can be a
	/// separate copy.
	/// </summary>
	public void ShowStormTarget(Vector3 worldPos, float radius) {
		radius /= terrainSize.x;
		float normX = worldPos.x / terrainSize.x;
		float normY = worldPos.z / terrainSize.z;

		stormWarningMaterial.SetFloat("_Radius2", radius);
		stormWarningMaterial.SetVector("_Center2", new Vector4(normX, normY));

		stormAreaWarning.materialForRendering.SetFloat("_Radius2", radius);
		stormAreaWarning.materialForRendering.SetVector("_Center2", new Vector4(normX, normY));
	}

	/// <summary>
	/// Same conversion for the first circle, with the radius taken as half the visualizer's x
	/// scale: a scale of 400 on a 1000-wide terrain gives 0.2.
	/// </summary>
	public void UpdateStormMarker (Transform visualizer) {
		float radius = visualizer.localScale.x * .5f / terrainSize.x;
		float normX = visualizer.position.x / terrainSize.x;
		float normY = visualizer.position.z / terrainSize.z;

		stormWarningMaterial.SetFloat("_Radius", radius);
		stormWarningMaterial.SetVector("_Center", new Vector4(normX, normY));

		stormAreaWarning.materialForRendering.SetFloat("_Radius", radius);
		stormAreaWarning.materialForRendering.SetVector("_Center", new Vector4(normX, normY));
	}

	/// <summary>
	/// Takes the first free slot. If every slot is taken, the new player gets no marker.
	/// </summary>
	public void AddEnemy(Player enemy) {
		for (int i = 0; i < enemies.Length; i++) {
			if (enemies[i] == null) {
				enemies[i] = enemy.transform;
				return;
			}
		}
	}

	/// <summary>
	/// Clears each slot that holds this player's transform and parks its marker off the map.
	/// </summary>
	public void RemoveEnemy(Player enemy) {
		for (int i = 0; i < enemies.Length; i++) {
			if (enemies[i] == enemy.transform) {
				enemies[i] = null;
				enemyMarkers[i].localPosition = Vector3.up * -10000f;
			}
		}
	}

	/// <summary>
	/// Scales world x and z by map size over terrain size, and z of the result stays zero. For
	/// example, x 250 on a 1000-wide terrain with a 400-wide map gives 100.
	/// </summary>
	Vector3 WorldToMap (Vector3 worldPos) {
		return new Vector3 {
			x = worldPos.x / terrainSize.x * mapRect.rect.width,
			y = worldPos.z / terrainSize.z * mapRect.rect.height
		};
	}

	/// <summary>
	/// Ignores any step that would leave the 0 to 3 range. The map size is the mask size plus (0.5
	/// + level) × zoomAmount: a 200 mask at level 1 with zoomAmount 100 gives 350.
	/// </summary>
	public void Zoom (int direction) {
		if (zoomLevel + direction < 0 || zoomLevel + direction > 3) {
			return;
		}

		zoomLevel += direction;
		mapRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maskRect.rect.height + (0.5f + zoomLevel) * zoomAmount);
		mapRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maskRect.rect.width + (0.5f + zoomLevel) * zoomAmount);

		// Recalculate positions
		if(marketMarker) {
			marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		}
		startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);
	}
}
