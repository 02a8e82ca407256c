using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// The loading screen shown while the next scene loads. Scenes load by the frame after they
    /// are asked for, so it closes itself when it starts.
    /// </summary>
    public class LoadingScene : MonoBehaviour
    {
        public static void Load()
        {
            var go = Instantiate(Resources.Load<GameObject>("LoadingScene"));
            DontDestroyOnLoad(go);
        }

        void Start()
        {
            Destroy(gameObject);
        }
    }
}
