using UnityEngine;

/// <summary>
/// Keeps the player's achievement counters.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance { get; private set; }

    public int MoneyEarned { get; set; }
    public int MoneyUsed { get; set; }

    protected virtual void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Records that the campfire of a level has been lit.
    /// </summary>
    public void AddCampfireFromMap(string levelId)
    {
        PlayerPrefs.SetInt("Campfire" + levelId, 1);
    }
}
