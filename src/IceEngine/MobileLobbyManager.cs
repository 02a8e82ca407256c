namespace IceEngine
{
    /// <summary>
    /// The lobby manager that Game attaches to itself.
    /// </summary>
    public class MobileLobbyManager : LobbyManager
    {
    }
}
