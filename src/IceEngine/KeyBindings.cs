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

        public void Update()
        {
        }
    }
}
