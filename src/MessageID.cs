/// <summary>
/// Ids of the game's network messages.
/// </summary>
public static class MessageID
{
    /// <summary>
    /// Server and clients register handlers under these ids. LobbyReady, Chat and BattleAreas are
    /// sent in both directions.
    /// </summary>
    public const short RequestStartGame = 100;
    public const short CompetitionSetup = 101;
    public const short LobbyReady = 102;
    public const short Chat = 103;
    public const short PlayerPrefab = 104;
    public const short CompetitionSyncTime = 105;
    public const short CompetitionSyncState = 106;
    public const short BattleAreas = 107;
    public const short CheckRoundStarted = 203;
    public const short JoinedLobby = 212;
}
