using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Attach to a canvas and this canvas will magically display player's names. Probably...
/// </summary>
public class PlayerNamesCanvas : MonoBehaviour {

	private Dictionary<Transform, Text> names;
	public GameObject textPrefab;
	private Camera cam;

	public float maxDistance = 150f;

	void Awake () {
		if(!Configure.Instance.IsOnline) {
			Destroy(gameObject);
			return;
		}

		names = new Dictionary<Transform, Text>();

		LevelScene.onPlayerJoined += AddPlayer;
		LevelScene.onPlayerleft += RemovePlayer;

		cam = Camera.main;
	}

	void OnDestroy () {
		LevelScene.onPlayerJoined -= AddPlayer;
		LevelScene.onPlayerleft -= RemovePlayer;
	}

	void AddPlayer (Player player) {
		if(names.ContainsKey(player.transform)) {
			Debug.LogWarning("Names list already contains player " + player.playerName);
			return;
		}

		var label = Instantiate(textPrefab);
		label.transform.SetParent(transform, false);
		Text text = label.GetComponent<Text>();
		text.text = player.playerName;
		names.Add(player.transform, text);

	}

	void RemovePlayer (Player player) {

		if(!names.ContainsKey(player.transform)) {
			Debug.Log("Names doesn't contain player " + player, player);
			return;
		}

		Destroy(names[player.transform].gameObject);
		names.Remove(player.transform);
	}

	void LateUpdate () {

		foreach (var label in names) {

			if(
				// Is the camera on?
				cam.gameObject.activeInHierarchy &&
				// Is the player in view?
				Vector3.Angle(cam.transform.forward, label.Key.position - cam.transform.position) <= cam.fieldOfView &&
				// Is the player inside max distance?
				Vector3.Distance(cam.transform.position, label.Key.position) <= maxDistance) {
				// Then display the label.
				label.Value.rectTransform.anchoredPosition = cam.WorldToScreenPoint(label.Key.position + Vector3.up * .65f);
			} else {
				// Move off screen, because Text.enable=false causes weird black artifact on UI.
				label.Value.rectTransform.anchoredPosition = Vector3.up * 99999f;
			}
		}
	}
}
