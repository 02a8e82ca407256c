/*
 * Shows the temperature and a sky icon. Start sets them from the online game manager's current
 * values if a manager exists; while enabled, its change events update them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class WeatherIndicator : NetworkBehaviour {

	public Text temperatureLabel;
	public Image weatherIcon;
	public Sprite spriteSunny, spriteCloudy, spriteHalfCloudy, spriteSnowing;

	static int startTemp = 0;

	void Start () {
		if(!OnlineGameManager.Instance) {
			return;
		}

		SetSky((short)OnlineGameManager.Instance.Sky);
		SetTemp(OnlineGameManager.Instance.Temperature);
	}

	public void OnEnable () {
		OnlineGameManager.onSkyChange += SetSky;
		OnlineGameManager.onTemperatureChange += SetTemp;
	}

	void OnDisable () {
		OnlineGameManager.onSkyChange -= SetSky;
		OnlineGameManager.onTemperatureChange -= SetTemp;
	}

	void SetTemp (short temp) {
		// A value of -999 leaves the current label text unchanged.
		if(temp != -999) {
			temperatureLabel.text = Formatter.Temperature(temp);
		}
	}

	void SetSky (short weather) {

		// Skipped in VR or when no icon is assigned. Sky values outside the listed cases keep the
		// current sprite.
		if(Configure.Instance.VR || !weatherIcon) {
			return;
		}

		switch ((WeatherType)weather) {
			case WeatherType.Sunny:
				weatherIcon.sprite = spriteSunny;
				break;
			case WeatherType.HalfCloudy:
				weatherIcon.sprite = spriteHalfCloudy;
				break;
			case WeatherType.Cloudy:
				weatherIcon.sprite = spriteCloudy;
				break;
			case WeatherType.Snowing:
			case WeatherType.HeavySnow:
				weatherIcon.sprite = spriteSnowing;
				break;
		}
	}
}
