using System.Collections.Generic;
using NorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace IceEngine
{
    /// <summary>
    /// Holds the UI event system, the default sound manager and the stack of screens. A screen is
    /// the GameScreen of a scene loaded through SceneManager; popups are shown above the top one.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        static ScreenManager instance;

        readonly List<GameScreen> screens = new List<GameScreen>();
        bool showPrevious;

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
        /// True while a scene asked for has not yet shown its screen.
        /// </summary>
        public bool Transition { get; private set; }

        /// <summary>
        /// Shows the popup prefab of that name from Resources above the current screen, with its
        /// title, text and extra line translated.
        /// </summary>
        public PopupScreen PushPopup(string name, string title = "", string text = "", string extra = "")
        {
            var popup = Instantiate(Resources.Load<GameObject>(name)).GetComponent<PopupScreen>();
            popup.transform.SetParent(PeekScene() ? PeekScene().transform : transform, false);
            popup.SetTexts(title, text, extra);
            return popup;
        }

        /// <summary>
        /// Loads a scene over the current screen, which is hidden unless showPrevious, behind the
        /// loading screen if showLoading.
        /// </summary>
        public void PushScene(string scene, bool showPrevious, bool showLoading)
        {
            this.showPrevious = showPrevious;
            Load(scene, LoadSceneMode.Additive, showLoading);
        }

        public void ReplaceScene(string scene)
        {
            screens.Clear();
            Load(scene, LoadSceneMode.Single, false);
        }

        public GameScreen PeekScene()
        {
            return screens.Count > 0 ? screens[screens.Count - 1] : null;
        }

        /// <summary>
        /// Closes the top screen and shows the one below it again.
        /// </summary>
        public void Back()
        {
            if (screens.Count < 2)
            {
                return;
            }
            GameScreen top = PeekScene();
            screens.Remove(top);
            Destroy(top.gameObject);
            GameScreen below = PeekScene();
            below.gameObject.SetActive(true);
            below.OnActivate();
        }

        public void ScreenStarted(GameScreen screen)
        {
            screens.RemoveAll(s => s == null);
            GameScreen below = PeekScene();
            if (below && below != screen)
            {
                below.OnDeactivate();
                below.gameObject.SetActive(showPrevious);
            }
            screens.Add(screen);
            Transition = false;
            screen.OnActivate();
        }

        void Load(string scene, LoadSceneMode mode, bool showLoading)
        {
            if (showLoading)
            {
                LoadingScene.Load();
            }
            Transition = true;
            SceneManager.LoadScene(scene, mode);
        }
    }
}
