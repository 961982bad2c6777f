/*
 * Plays streamed voice through a looping 120-second AudioClip used as a ring buffer. OnReceive
 * decodes packets into a queue. Each Update moves queued samples into the buffer while less than
 * maxUnplayTime is waiting and writes the whole buffer into the clip. It starts the looping source
 * once more than a second is cached, and stops and resets when playback catches up with what was
 * written. Write and play loop counters turn clip positions into continuous time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoiceChat
{
    [RequireComponent(typeof(AudioSource))]
    public class VoiceChatPlayer : MonoBehaviour
    {
        private const int sourceTotalSecond = 120;
        private static AudioSource source;
        private AudioClip clip;
        private List<float[]> packetList = new List<float[]>();

        private float[] voiceBuffer;
        private int voiceBufferEndIndex;
        private int playLoopCount;
        private int playedLoopCount;
        private float playedClipTime;

        private int frequency;
        /// <summary>
        /// Seconds of audio written since the last Stop, compared against the played position to
        /// tell when everything cached has been played.
        /// </summary>
        private float cacheTime;
        private float unPlayTime;
        private float maxUnplayTime;

        private bool shouldPlay;

        void Start()
        {
            Init();
        }

        void Update()
        {
            if (shouldPlay)
            {
                LoadDataToClip();
                if (source.isPlaying)
                {
                    //循环的clip每播完一遍，time回到0
                    if (source.time < playedClipTime)
                    {
                        playedLoopCount++;
                    }
                    playedClipTime = source.time;
                    // This is the played position in continuous time. Once it reaches what was
                    // written, the buffer is exhausted, and Stop rewinds so new data starts at the
                    // clip's beginning.
                    if(source.time + playedLoopCount * clip.length >= cacheTime)
                    {
                        Stop();
                    }
                }
                else
                {
                    // Playback waits for more than one second of buffered audio before starting,
                    // so short gaps in arrival do not stall it at once.
                    if (cacheTime > 1)
                    {
                        source.Play();
                    }
                }
            }
        }

        private void Stop()
        {
            cacheTime = 0;
            unPlayTime = 0;
            voiceBufferEndIndex = 0;
            playLoopCount = 0;
            playedLoopCount = 0;
            playedClipTime = 0;
            source.time = 0;
            source.Stop();
            Debug.Log("VoiceChatPlayer Stop");
        }

        private void LoadDataToClip()
        {
            while (packetList.Count > 0 && unPlayTime < maxUnplayTime)
            {
                var first = packetList.First();
                AddToBuffer(first);
                packetList.Remove(first);
            }
        }

        private void AddToBuffer(float[] packet)
        {
            var space = voiceBuffer.Length - voiceBufferEndIndex;
            // Wrap-around example: with a 2,646,000-sample buffer, an end index of 2,645,000 and a
            // 5120-sample packet, 1000 samples go to the end and 4120 to the start, and the end
            // index becomes 4120.
            if (space < packet.Length)
            {
                Array.Copy(packet, 0, voiceBuffer, voiceBufferEndIndex, space);
                var overflow = packet.Length - space;
                Array.Copy(packet, space, voiceBuffer, 0, overflow);
                voiceBufferEndIndex = overflow;
                playLoopCount += 1;
                
                print("VoiceChatPlayer +loop");
            }
            else
            {
                Array.Copy(packet, 0, voiceBuffer, voiceBufferEndIndex, packet.Length);
                voiceBufferEndIndex += packet.Length;
            }

            // The whole buffer is rewritten into the clip from offset 0 on every packet.
            source.clip.SetData(voiceBuffer, 0);
            cacheTime += packet.Length / (float)clip.frequency;
            unPlayTime = cacheTime - (source.time + playLoopCount * clip.length);
        }

        public void Play()
        {
            shouldPlay = true;
        }

        public void Init()
        {
            frequency = VoiceChatSetting.RecordFrequency;
            source = GetComponent<AudioSource>();
            source.loop = true;
            source.clip = clip = AudioClip.Create("source", frequency * sourceTotalSecond, VoiceChatSetting.Channels, frequency, false);
            voiceBuffer = new float[clip.samples];
            packetList.Clear();
            shouldPlay = false;
            Stop();
        }

        public void OnReceive(VoiceChatPacket packet)
        {
            var codec = VoiceChatSetting.GetCodec(packet.Type);
            var raw = codec.Decode(packet);
            packetList.Add(raw);

            if(clip)
            {
                float packTime = raw.Length/(float)clip.frequency;
                // This keeps room for one more packet in the 120-second clip. A packet of 5120
                // samples at 22050 Hz lasts about 0.23 s, giving a limit of about 119.77 s, and
                // the limit only ever grows.
                maxUnplayTime = Math.Max(sourceTotalSecond - packTime, maxUnplayTime);
            }
        }

        public void Mute(bool mute)
        {
            if (!source)
            {
                source = GetComponent <AudioSource>();
			}
			source.mute = mute;
		}
    }
}
