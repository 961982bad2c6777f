/*
 * Plays game sound through one persistent AudioManager whose state is all static. The first Awake
 * keeps its GameObject across scene loads, takes two AudioSource components and preloads the clips
 * into clipMap, keyed by SourceType. Every static call therefore needs that Awake to have run
 * first. Judge cues play on one source and short effects on the other. PlayJudgeAudio with an
 * array chains cues by starting one delayed coroutine per clip, and ClearJudgeAudio cancels a
 * chain that is still pending.
 */
using Game.Client.Mono.Public;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Client.Mono.Public
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        static GameObject instanceGameobject;

        static AudioManager instance;

        private static Dictionary<SourceType, AudioClip> clipMap = new Dictionary<SourceType, AudioClip>();

        private static AudioSource judgeSource;

        private static AudioSource oneShotSource;

        void Awake()
        {
            // A later AudioManager returns here and leaves the first instance's static state in
            // place.
            if (instanceGameobject)
            {
                return;
            }
            instanceGameobject = gameObject;
            Init();
            DontDestroyOnLoad(gameObject);
        }

        void Init()
        {
            // The object needs at least two AudioSource components. [RequireComponent] guarantees
            // only one, and sources[1] throws IndexOutOfRangeException without a second.
            AudioSource[] sources = GetComponents<AudioSource>();

            judgeSource = sources[0];
            oneShotSource = sources[1];
            judgeSource.loop = false;
            judgeSource.playOnAwake = false;

            instance = this;

            // Enum values strictly between each Begin and End marker get clips. Judge clips load
            // by their enum number, and one-shot clips load by their offset from OneShotBegin, so
            // the value right after OneShotBegin loads "Audios/OneShot/1". Resources.Load yields
            // null for a missing asset but the key is still stored, which is why PlayJudgeAudio
            // checks for null separately.
            for (int i = (int)SourceType.JuddgeAudioBegin + 1; i < (int)SourceType.JuddgeAudioEnd; i++)
            {
                clipMap[(SourceType)i] = Resources.Load<AudioClip>("Audios/Judge/" + i);
            }
            for (int i = (int)SourceType.OneShotBegin + 1; i < (int)SourceType.OneShotEnd; i++)
            {
                clipMap[(SourceType)i] = Resources.Load<AudioClip>("Audios/OneShot/" + (i - (int)SourceType.OneShotBegin));
            }
        }

        public static void Mute(bool mute)
        {
            judgeSource.mute = mute;
            oneShotSource.mute = mute;
        }
        /// <summary>
        /// 播放键盘，发送时间等单声道音乐
        /// </summary>
        /// <param name="type">音乐类型</param>
        public static void PlayOneShot(SourceType type)
        {
            if (!clipMap.ContainsKey(type))
            {
                Debug.LogWarningFormat("clipMap didn't contain type={0}", type);
                return;
            }
            if (LocalStorage.IsAudioOpen)
            {
                oneShotSource.PlayOneShot(clipMap[type]);
            }
        }

        /// <summary>
        /// 播放判断时间条状音乐
        /// </summary>
        /// <param name="type">音乐类型</param>
        public static float PlayJudgeAudio(SourceType type)
        {
            if (!clipMap.ContainsKey(type))
            {
                Debug.LogWarningFormat("clipMap didn't contain type={0}", type);
                return 0;
            }
            if (LocalStorage.IsAudioOpen)
            {
                judgeSource.PlayOneShot(clipMap[type]);
            }
            // The clip length is returned even when audio is off, so callers that wait on it keep
            // the same timing either way.
            if (clipMap[type] != null)
            {
                return clipMap[type].length;
            }
            else
            {
                Debug.LogWarningFormat("AudioManager clipMap[{0}] is null", type);
                return 0;
            }
        }

        public static void ClearJudgeAudio()
        {
            // Stops every coroutine on the instance, which cancels cues of a chain that have not
            // yet started, then cuts the cue that is playing.
            instance.StopAllCoroutines();
            judgeSource.Stop();
        }

        public static float PlayJudgeAudio(SourceType[] types)
        {
            //先清理播放
            ClearJudgeAudio();

            // Each cue starts after the total length of the cues before it. Clips of 1.5 and 2.0
            // seconds are scheduled at 0 and 1.5 seconds, and the method returns 3.5. A missing or
            // null clip adds nothing to the delay, but its coroutine is still started and fires
            // later.
            float audioTotaltime = 0;
            foreach (var type in types)
            {
                instance.StartCoroutine(instance.PlayAudioCoroutine(type, audioTotaltime));
                if (!clipMap.ContainsKey(type))
                {
                    Debug.LogWarningFormat("clipMap didn't contain type={0}", type);
                    continue;
                }
                if (clipMap[type] != null)
                {
                    audioTotaltime += clipMap[type].length;
                }
                else
                {
                    Debug.LogWarningFormat("AudioManager clipMap[{0}] is null", type);
                    continue;
                }
            }
            return audioTotaltime;
        }

        IEnumerator PlayAudioCoroutine(SourceType type, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            PlayJudgeAudio(type);
        }
    }
}
