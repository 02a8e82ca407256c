using UnityEngine.Networking;

/// <summary>
/// The game's network manager, loaded from the MyNetworkManager prefab.
/// </summary>
public class MyNetworkManager : NetworkManager
{
    public PlayerManager playerManager = new PlayerManager();
}
