/*
 * Captures microphone audio into a looping 120-second clip and sends it in fixed-size fragments.
 * Update turns the wrapping record position into a running total of recorded samples. A repeating
 * invoke, fired once per fragment duration, copies the next fragment from the clip, reports its
 * volume and queues a copy for encoding. Encoding and sending run as a chain of tasks, so
 * fragments go out in recording order. After StopRecord, the invoke keeps running until sent
 * samples catch up, then cancels itself and destroys the object.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace VoiceChat
{
    class VoiceChatRecorder : MonoBehaviour
    {
        public delegate void SendPacketHandler(VoiceChatPacket packet);

        public delegate void VolumnChangeHandler(float volume);

        private const int RECORD_SECOND = 120;
        private const float GET_PACKET_DELAY = 0f;

        private ICodec codec;
        private string device;
        private float[] snipFragment;
        private int frequency;
        private AudioClip audioClip;

        private int offsetSample;
        private int sendTotalCount;
        private int sampleTotalCount;
        private int microPhonePrePosition;

        private bool isRecording;
        private int recordLoopCount;

        public SendPacketHandler SendPacketCallback;
        public VolumnChangeHandler VolumnChangeCallback;

        private object encodeLock = new object();
        private Task encodeTask = Task.CompletedTask;   //按录音顺序依次编码发送

        private float transmitInterval
        {
            // Fragment duration in seconds: 5120 samples at 22050 Hz is about 0.232 s.
            get { return (float) snipFragment.Length/frequency; }
        }

        void Start()
        {
            codec = VoiceChatSetting.GetCodec();
            // A null device makes Unity's Microphone API use the default microphone.
            device = Microphone.devices.Length > 0 ? Microphone.devices[0] : null;
            snipFragment = new float[VoiceChatSetting.SnipFragmentLength];
            frequency = VoiceChatSetting.RecordFrequency;
            StartRecord();
        }

        void Update()
        {
            if (isRecording)
            {
                int currentPosition = Microphone.GetPosition(device);
                if (currentPosition < microPhonePrePosition)
                {
                    recordLoopCount++;
                }
                sampleTotalCount = recordLoopCount * audioClip.samples + currentPosition;
                microPhonePrePosition = currentPosition;
            }
        }

        private void StartRecord()
        {
            int minFreq, maxFreq;
            Microphone.GetDeviceCaps(device, out minFreq, out maxFreq);
            audioClip = Microphone.Start(device, true, RECORD_SECOND, frequency);
            if (audioClip)
            {
                InvokeRepeating("TransmitPacket", GET_PACKET_DELAY, transmitInterval);
                isRecording = true;
            }
            else
            {
                Debug.LogWarning("Microphone Start audioClip is null");
            }
        }

        private void TransmitPacket()
        {
            if (sendTotalCount < sampleTotalCount)
            {
                var overflow = audioClip.samples - offsetSample;
                // overflow is the number of samples left before the clip end; when fewer than a
                // fragment remain, the tail and the start of the clip are stitched together. With
                // 2000 left and 5120 needed, 2000 samples come from the end and 3120 from the
                // start, and offsetSample becomes 3120.
                if (overflow < snipFragment.Length)
                {
                    offsetSample = snipFragment.Length - overflow;
                    var temp = new float[offsetSample];
                    audioClip.GetData(snipFragment, audioClip.samples - overflow);
                    audioClip.GetData(temp, 0);
                    Array.Copy(temp, 0, snipFragment, overflow, offsetSample);
                }
                else
                {
                    audioClip.GetData(snipFragment, offsetSample);
                    offsetSample += snipFragment.Length;
                }

                VolumeChange(snipFragment);

                // The fragment is cloned because snipFragment is overwritten on the next invoke
                // while the encode may still be pending.
                object fragment = snipFragment.Clone();
                // ContinueWith runs each encode only after the previous one finishes, which
                // preserves the fragment order.
                encodeTask = encodeTask.ContinueWith(t => Encode(fragment));
            }
            else
            {
                if (!isRecording)
                {
                    CancelInvoke("TransmitPacket");
                    // The delay gives the object one more interval before it is destroyed.
                    Destroy(gameObject, transmitInterval);
                }
            }
        }

        private void Encode(object snipFragment)
        {
            lock (encodeLock)
            {
                var packet = codec.Encode(snipFragment as float[]);
                SendPacket(packet);
            }
        }

        private void VolumeChange(float[] snipFragment)
        {
            if (VolumnChangeCallback != null)
            {
                float totalValue = 0;
                for (int i = 0; i < snipFragment.Length; i++)
                {
                    totalValue += Math.Abs(snipFragment[i]);
                }
                float volume = totalValue / snipFragment.Length;
                VolumnChangeCallback(volume);
            }
        }

        private void Init()
        {
            offsetSample = 0;
            sendTotalCount = 0;
            sampleTotalCount = 0;
            microPhonePrePosition = 0;
            isRecording = false;
            recordLoopCount = 0;
        }

        private void SendPacket(VoiceChatPacket packet)
        {
            // Samples are counted only once their packet is encoded, and TransmitPacket compares
            // this count with sampleTotalCount.
            sendTotalCount += snipFragment.Length;
            if(SendPacketCallback != null)
            {
                SendPacketCallback(packet);
            }
        }

        public void StopRecord()
        {
            Microphone.End(device);
            // Clearing the flag freezes sampleTotalCount, so TransmitPacket can send the remaining
            // fragments and then shut down.
            isRecording = false;
        }
    }
}
