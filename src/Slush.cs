using UnityEngine;

/// <summary>
/// The slush of ice in the hole; the more of it, from 0 to 1, the slower the line moves through it.
/// </summary>
public class Slush : MonoBehaviour
{
    public float SlushPercent { get; set; }
}
