using UnityEngine;

/// <summary>
/// The root component of a fishing level.
/// </summary>
public class LevelScene : MonoBehaviour
{
    /// <summary>
    /// Whether the online round has started.
    /// </summary>
    public static bool HasStarted { get; set; }
}
