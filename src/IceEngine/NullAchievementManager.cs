namespace IceEngine
{
    /// <summary>
    /// Achievement manager for platforms without an achievement service: counters only.
    /// </summary>
    public class NullAchievementManager : AchievementManager
    {
    }
}
