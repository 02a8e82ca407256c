/// <summary>
/// Facts about the fish species.
/// </summary>
public static class FishStats
{
    /// <summary>
    /// The number of species in Fishes.
    /// </summary>
    public const int FISH_TYPE_COUNT = 13;
}
