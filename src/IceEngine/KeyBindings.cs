using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// Keyboard shortcuts, polled once a frame by Game.
    /// </summary>
    public class KeyBindings
    {
        static KeyBindings instance;

        public static KeyBindings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new KeyBindings();
                }
                return instance;
            }
        }

        /// <summary>
        /// Escape is the back button of the top screen.
        /// </summary>
        public void Update()
        {
            GameScreen screen = ScreenManager.Instance.PeekScene();
            if (Input.GetKeyDown(KeyCode.Escape) && screen)
            {
                screen.OnBackButton();
            }
        }
    }
}
