// Part of the stand-in for the Unity engine: AudioClip and AudioSource (a silent device: a clip holds its samples, a source keeps the play time by the clock).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data = new float[0];
        // A clip that Resources gives (a placeholder for the audio of the assets) is a second of silence.
        public int samples { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        // Both wrap round the clip's end.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this == Microphone.clip) Microphone.Fill();
            lock (this.data) for (int i = 0; i < data.Length && this.data.Length > 0; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            lock (this.data) for (int i = 0; i < data.Length && this.data.Length > 0; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        readonly Stopwatch clock = new Stopwatch();
        float startTime;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        float elapsed => startTime + (float)clock.Elapsed.TotalSeconds;
        float clipLength => clip == null ? 0 : clip.length;
        public bool isPlaying => clock.IsRunning && (loop ? clipLength > 0 : elapsed < clipLength);

        public float time
        {
            get => loop && clipLength > 0 ? elapsed % clipLength : Math.Min(elapsed, clipLength);
            set { startTime = value; if (clock.IsRunning) clock.Restart(); else clock.Reset(); }
        }

        public void Play() => clock.Restart();
        public void Stop() { startTime = 0; clock.Reset(); }
        public void PlayOneShot(AudioClip clip) { }
    }
}
