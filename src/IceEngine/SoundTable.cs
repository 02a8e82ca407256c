using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// The game's sound clips; it sits on the SoundEffects prefab.
    /// </summary>
    public class SoundTable : MonoBehaviour
    {
        public static SoundTable Instance { get; private set; }

        public AudioClip[] music;

        void Awake()
        {
            Instance = this;
        }

        public void PlayMusic(int index, float volume)
        {
            SoundManager.Instance.PlayMusic(music[index], volume);
        }
    }
}
