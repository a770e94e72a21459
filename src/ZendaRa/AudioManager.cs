using UnityEngine;

namespace ZendaRa
{
    public enum MusicType
    {
        Music_HomeScene,
        Music_CompoundView
    }

    public enum ToneType
    {
        UI_Click,
        UI_Warning,
        UI_ComposeSuccess,
        UI_ComposeFail
    }

    /// <summary>
    /// Plays the music and the short tones, from Resources/Audio/Music and Resources/Audio/Tone. It
    /// makes its own object the first time it is asked for, and that object outlives scene loads.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager instance;
        private AudioSource music;
        private AudioSource tone;

        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("AudioManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<AudioManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            music = gameObject.AddComponent<AudioSource>();
            music.loop = true;
            tone = gameObject.AddComponent<AudioSource>();
        }

        public void PlayMusic(MusicType type)
        {
            music.clip = Resources.Load<AudioClip>("Audio/Music/" + type);
            music.Play();
        }

        public void StopMusic()
        {
            music.Stop();
        }

        public void PlayTone(ToneType type)
        {
            tone.PlayOneShot(Resources.Load<AudioClip>("Audio/Tone/" + type));
        }
    }
}
