using UnityEngine;

/// <summary>
/// A hole drilled in the ice; one player at a time fishes in it.
/// </summary>
public class DrillHole : MonoBehaviour
{
    public bool Occupied { get; set; }
}
