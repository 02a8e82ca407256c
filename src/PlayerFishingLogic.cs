using UnityEngine;

/// <summary>
/// The fishing of the player on the same object.
/// </summary>
public class PlayerFishingLogic : MonoBehaviour
{
    public enum RodState { Up, Down }

    protected Player player;

    void Awake()
    {
        player = GetComponent<Player>();
    }

    /// <summary>
    /// Ends the player's fishing at once, as when the storm reaches the hole.
    /// </summary>
    public void ForceStopFishing()
    {
        player.ExitFishing();
    }
}
