using UnityEngine;
using UnityEngine.EventSystems;

namespace IceEngine
{
    /// <summary>
    /// Holds the UI event system and the default sound manager.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        static ScreenManager instance;

        public static ScreenManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("ScreenManager");
                    DontDestroyOnLoad(go);
                    go.AddComponent<EventSystem>();
                    go.AddComponent<StandaloneInputModule>();
                    go.AddComponent<SoundManager>();
                    go.AddComponent<AudioListener>();
                    instance = go.AddComponent<ScreenManager>();
                }
                return instance;
            }
        }

        public EventSystem EventSystem => GetComponent<EventSystem>();
    }
}
