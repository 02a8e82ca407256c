using UnityEngine;

/// <summary>
/// The level's area where the players start and where they gather at the end of the competition.
/// </summary>
public class StartEndArea : MonoBehaviour
{
    public Vector3 position;
    public float EndRadius = 10f;

    public bool EndAreaContains(Vector3 point)
    {
        return new Vector2(point.x - position.x, point.z - position.z).magnitude <= EndRadius;
    }
}
