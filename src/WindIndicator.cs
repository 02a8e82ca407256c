/*
 * Shows wind speed as text and turns a pointer to the wind direction. Start takes the online game
 * manager's current values, and its change events update them while enabled. Each frame, Update
 * combines the compass needle's rotation with the stored wind angle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class WindIndicator : MonoBehaviour {
	public Image pointer;
	public Compass compass;
	public Text windSpeed;
	float currentWindRotation;

	int wind;

	void OnEnable () {
		OnlineGameManager.onWindDirChange += SetWindDir;
		OnlineGameManager.onWindStrChange += SetWindStr;
	}

	void OnDisable () {
		OnlineGameManager.onWindDirChange -= SetWindDir;
		OnlineGameManager.onWindStrChange -= SetWindStr;
	}

	void Start () {
		if(!OnlineGameManager.Instance) {
			return;
		}

		SetWindDir(OnlineGameManager.Instance.WindRotation);
		SetWindStr(OnlineGameManager.Instance.WindSpeed);
	}

	/// <summary>
	/// The angle is only stored here, and Update applies it every frame so the pointer follows the
	/// compass.
	/// </summary>
	void SetWindDir (short rotation) {
		currentWindRotation = rotation;
	}

	void SetWindStr (short str) {
		// Metric mode shows the raw value in m/s. Otherwise Formatter.Distance converts the value,
		// and only "/s" is appended.
		if(!Configure.Instance.DistanceInFeet) {
			windSpeed.text = string.Format("{0:F0} m/s", str);
		} else {
			windSpeed.text = string.Format("{0:F0}/s", Formatter.Distance(str));
		}
		
	}

	void Update () {
		if(compass != null) {
			// Starting from the needle's rotation makes the wind angle relative to the compass;
			// without a compass it starts from no rotation.
			pointer.transform.localRotation = compass.needle.rotation;
		} else {
			pointer.transform.localRotation = Quaternion.identity;
		}
		
		pointer.transform.Rotate(0, 0, currentWindRotation, Space.World);
	}
}
