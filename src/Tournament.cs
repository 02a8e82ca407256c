/// <summary>
/// A tournament in progress (Game.CurrentTournament).
/// </summary>
public class Tournament
{
}
