/// <summary>
/// Where a player's navigation stands. The values share their numbers with Player.PlayerState:
/// a player whose navigation is Starting is Running.
/// </summary>
public enum NavigationState
{
    Stopped = (int)Player.PlayerState.Idle,
    Starting = (int)Player.PlayerState.Running,
}
