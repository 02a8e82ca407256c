using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// Tracks whether an online lobby has been opened.
    /// </summary>
    public class LobbyManager : MonoBehaviour
    {
        public static LobbyManager Instance { get; private set; }

        public bool Initiated { get; set; }

        void Awake()
        {
            Instance = this;
        }
    }
}
