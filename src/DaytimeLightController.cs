using UnityEngine;

/// <summary>
/// Lights of a map, one group per time of day; only the current competition's group is on.
/// </summary>
public class DaytimeLightController : MonoBehaviour
{
    public GameObject[] lights;

    public void RefreshDaytimeLights()
    {
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].SetActive(i == (int)Game.CurrentCompetition.timeOfDay);
        }
    }
}
