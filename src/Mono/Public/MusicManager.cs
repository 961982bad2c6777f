/*
 * Keeps one persistent background-music player whose AudioSource is stored statically, so the
 * static methods control playback from anywhere once Start has run. Start saves the inspector clip
 * as the hall music, and ChangeMusic and ToggleBackgroundMusic swap clips by scene or music type
 * while respecting the stored music setting.
 */
using UnityEngine;

namespace Game.Client.Mono.Public
{
    [RequireComponent(typeof(AudioSource))]
    class MusicManager : MonoBehaviour
    {
        static GameObject instance;

        static AudioClip HallClip;
        static AudioSource source;

        void Start()
        {
            // A later instance destroys the earlier one and takes over, so the newest copy is the
            // one kept across scene loads.
            if (instance)
            {
                Destroy(instance);
            }

            instance = gameObject;

            source = GetComponent<AudioSource>();
            if (LocalStorage.IsMusicOpen)
            {
                source.Play();
            }
            else
            {
                source.Stop();
            }

            HallClip = source.clip;
            DontDestroyOnLoad(gameObject);
        }

        public static void Open()
        {
            if (!source.isPlaying)
            {
                source.Play();
            }
        }

        public static void ChangeMusic()
        {
            if (SceneController.CurrentScene == SceneType.Game)
            {
                source.clip = null;
            }
            else
            {
                source.clip = HallClip;
                if (LocalStorage.IsMusicOpen)
                {
                    source.Play();
                    source.mute = false;
                }
            }
        }

        public static void ToggleBackgroundMusic(MusicType type)
        {
            switch (type)
            {
                case MusicType.DarkNight:
                    source.clip = Resources.Load<AudioClip>("Audios/DarkNight");
                    break;
                case MusicType.None:
                    source.clip = null;
                    break;
                default:
                    break;
            }
            // MusicType values other than the two cases keep the current clip but still restart
            // playback.
            if (LocalStorage.IsMusicOpen)
            {
                source.Play();
            }
        }

        public static void Mute(bool mute)
        {
            // Muting keeps the source playing silently, whereas Close stops it.
            source.mute = mute;
        }

        public static void Close()
        {
            source.Stop();
        }
    }
}
