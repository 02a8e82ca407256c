using NorvaDex;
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

        /// <summary>
        /// Shows the popup prefab of that name from Resources, with its title, text and extra
        /// line translated.
        /// </summary>
        public PopupScreen PushPopup(string name, string title = "", string text = "", string extra = "")
        {
            var popup = Instantiate(Resources.Load<GameObject>(name)).GetComponent<PopupScreen>();
            popup.transform.SetParent(transform, false);
            popup.SetTexts(title, text, extra);
            return popup;
        }
    }
}
