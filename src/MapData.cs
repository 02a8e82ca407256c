/*
 * Keeps a single MapData in the scene, in edit mode too, and gives static access to a depth colour
 * gradient, a snapshot light and daytime light refresh. Each static call goes through
 * LoadInstance, which finds or instantiates the Levels/MapData prefab, or else reloads the
 * gradient from that prefab.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapData : MonoBehaviour
{
	public Gradient depthGradient;
	public GameObject snapshotLight;

	DaytimeLightController daytimeLights;
	private static MapData instance;
	public static MapData Instance
	{
		get { return instance; }
	}

	public void OnEnable()
	{
		// A second enabled copy destroys its whole GameObject, so the first one stays registered.
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
		instance.RefreshGradient();
		this.daytimeLights = GetComponent<DaytimeLightController>();
	}

	void OnDestroy()
	{
		// Clearing the reference makes the next LoadInstance search again.
		if (instance == this)
			instance = null;
	}

	public static Color DepthColor(float depthValue)
	{
		LoadInstance();
		return instance.depthGradient.Evaluate(depthValue);
	}

	public static Gradient DepthGradient()
	{
		LoadInstance();
		return instance.depthGradient;
	}

	static void LoadInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<MapData>();
			if (!instance)
			{
				GameObject mapData = Instantiate(Resources.Load("Levels/MapData")) as GameObject;
				instance = mapData.GetComponent<MapData>();
				mapData.name = "MapData";
			}
		}
		else
			instance.RefreshGradient();
	}

	public static void RefreshDaytimeLights()
	{
		LoadInstance();
		instance.daytimeLights.RefreshDaytimeLights();
	}

	public void RefreshGradient()
	{
		if (instance == null)
			instance = this;
		// The gradient always comes from the prefab resource, replacing this object's own value.
		instance.depthGradient = (Resources.Load("Levels/MapData") as GameObject).GetComponent<MapData>().depthGradient;
	}

	public static void SnapshotLightActive(bool active)
	{
		LoadInstance();
		instance.snapshotLight.SetActive(active);
	}
}
