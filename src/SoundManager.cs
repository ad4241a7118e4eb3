using UnityEngine;

namespace Game
{
    /// <summary>
    /// Plays sounds and music through AudioSources of its own object, made on first use and kept
    /// across scene loads. Sounds play over the music; new music replaces the old and loops.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        static SoundManager _instance;

        AudioSource _soundSource;
        AudioSource _musicSource;

        static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var obj = new GameObject("SoundManager");
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<SoundManager>();
                    _instance._soundSource = obj.AddComponent<AudioSource>();
                    _instance._musicSource = obj.AddComponent<AudioSource>();
                    _instance._musicSource.loop = true;
                }
                return _instance;
            }
        }

        public static void PlaySound(AudioClip clip, float volume = 1f)
        {
            Instance._soundSource.PlayOneShot(clip, volume);
        }

        public static void PlayMusic(AudioClip clip)
        {
            Instance._musicSource.clip = clip;
            Instance._musicSource.Play();
        }
    }
}
