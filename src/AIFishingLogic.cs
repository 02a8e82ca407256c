using UnityEngine;

/// <summary>
/// An AI player's fishing, with the player's own luck as its bonus.
/// </summary>
public class AIFishingLogic : PlayerFishingLogic
{
    public float miscBonus;

    /// <summary>
    /// A random luck bonus for a new AI player, always above zero.
    /// </summary>
    public static float GetMiscBonus()
    {
        return Random.Range(0.8f, 1.2f);
    }

    public static AIFishingLogic AttachToPlayer(AIPlayer player, float miscBonus)
    {
        AIFishingLogic logic = player.gameObject.AddComponent<AIFishingLogic>();
        logic.miscBonus = miscBonus;
        return logic;
    }
}
