// Part of the stand-in for the Unity engine: Microphone. It records the WAV file named by Microphone.WavFile
// (16-bit PCM, first channel, resampled by nearest sample) into a looping clip at the pace of the game clock
// (Time.time: real time at the player's 30 frames a second), else silence.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Microphone
    {
        /// <summary>Stand-in only: the WAV file the microphone hears; null or missing means silence.</summary>
        public static string WavFile;
        internal static AudioClip clip;
        static float[] sound = new float[0];
        static float startTime;
        static bool recording;
        static long written;

        public static string[] devices => new[] { "Microphone" };

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            sound = WavFile != null && File.Exists(WavFile) ? ReadWav(File.ReadAllBytes(WavFile), frequency) : new float[0];
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            written = 0;
            startTime = Time.time;
            recording = true;
            return clip;
        }

        public static void End(string deviceName) { Fill(); recording = false; }


        public static int GetPosition(string deviceName)
        {
            if (!recording) return 0;
            Fill();
            return (int)(written % clip.samples);
        }

        // Writes into the clip the samples heard since the last call.
        internal static void Fill()
        {
            if (!recording) return;
            long now = (long)((Time.time - startTime) * clip.frequency);
            var part = new float[Math.Min(now - written, clip.samples)];
            for (int i = 0; i < part.Length; i++)
            {
                long n = now - part.Length + i;
                part[i] = n < sound.Length ? sound[n] : 0;
            }
            clip.SetData(part, (int)((now - part.Length) % clip.samples));
            written = now;
        }

        static float[] ReadWav(byte[] b, int frequency)
        {
            int channels = 1, rate = frequency, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                pos += 8;
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, pos + 2);
                    rate = BitConverter.ToInt32(b, pos + 4);
                }
                else if (id == "data")
                {
                    int frames = Math.Min(size, b.Length - pos) / 2 / channels;
                    var result = new float[(long)frames * frequency / rate];
                    for (int i = 0; i < result.Length; i++)
                        result[i] = BitConverter.ToInt16(b, pos + (int)((long)i * rate / frequency) * 2 * channels) / 32768f;
                    return result;
                }
                pos += size + (size & 1);
            }
            return new float[0];
        }
    }
}
