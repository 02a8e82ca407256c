using UnityEngine;

/// <summary>
/// The root component of a fishing level.
/// </summary>
public class LevelScene : MonoBehaviour
{
}
