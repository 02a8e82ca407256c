/// <summary>
/// Kinds of chat message: a player's own line or an announcement.
/// </summary>
public enum ChatMessageType
{
    Player,
    Announcement
}
