using UnityEngine;

/// <summary>
/// The level's fishing areas: each child is the centre of one, with the same radius for all.
/// </summary>
public class FishingPosition : MonoBehaviour
{
    public float radius = 5f;

    public static FishingPosition Instance { get; private set; }

    public int AreasAmount => transform.childCount;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A random point of the area.
    /// </summary>
    public Vector3 GetPosition(int areaIndex)
    {
        return transform.GetChild(areaIndex).position + Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward * Random.Range(0f, radius);
    }

    /// <summary>
    /// A hole in the area that nobody fishes in, or null.
    /// </summary>
    public DrillHole GetAvailableHole(int areaIndex)
    {
        Vector3 centre = transform.GetChild(areaIndex).position;
        foreach (DrillHole hole in FindObjectsOfType<DrillHole>())
        {
            Vector3 offset = hole.transform.position - centre;
            if (!hole.Occupied && new Vector2(offset.x, offset.z).magnitude <= radius)
            {
                return hole;
            }
        }
        return null;
    }
}
