using UnityEngine;
using UnityEngine.Networking;

namespace IceEngine
{
    /// <summary>
    /// Tells whether an online lobby has been opened by hosting. It lives on across scene loads,
    /// and with it the object it is attached to.
    /// </summary>
    public class LobbyManager : MonoBehaviour
    {
        public static LobbyManager Instance { get; private set; }

        public bool Initiated => NetworkServer.active;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
