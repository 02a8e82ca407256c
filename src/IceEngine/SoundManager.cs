using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// Plays the music. The last one created is the one in use.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        AudioSource music;

        void Awake()
        {
            Instance = this;
            music = gameObject.AddComponent<AudioSource>();
            music.loop = true;
        }

        public void PlayMusic(AudioClip clip, float volume)
        {
            music.clip = clip;
            music.volume = volume * Configure.Instance.MusicVolume;
            music.Play();
        }
    }
}
