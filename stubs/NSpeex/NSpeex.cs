// Stands in for the NSpeex codec library (not served here): the members that
// src/VoiceChat/SpeexCodec.cs calls. It hands the real encoding and
// decoding on to Concentus (Opus): narrowband, 8 kHz mono, fixed 160-sample frames
// (20 ms, Speex's narrowband frame), constant bitrate so every frame has the same size,
// lowest complexity so that it keeps up with real time.
using Concentus;
using Concentus.Enums;

namespace NSpeex
{
    public enum BandMode { Narrow }

    static class Narrowband
    {
        public const int SampleRate = 8000;
        public const int FrameSize = 160;
        public const int FrameBytes = 40; // 16 kbit/s
    }

    public class SpeexEncoder
    {
        private readonly IOpusEncoder opus;

        /// <summary>
        /// Mode is ignored; the output is Opus, not a Speex bitstream.
        /// </summary>
        public SpeexEncoder(BandMode mode)
        {
            opus = OpusCodecFactory.CreateEncoder(Narrowband.SampleRate, 1, OpusApplication.OPUS_APPLICATION_VOIP);
            opus.Bitrate = Narrowband.FrameBytes * 8 * Narrowband.SampleRate / Narrowband.FrameSize;
            opus.UseVBR = false;
            opus.Complexity = 0;
        }

        /// <summary>Encodes inCount samples (whole frames) into outData; returns the bytes written.</summary>
        public int Encode(short[] inData, int inOffset, int inCount, byte[] outData, int outOffset, int outCount)
        {
            int written = 0;
            for (int i = 0; i + Narrowband.FrameSize <= inCount; i += Narrowband.FrameSize)
            {
                written += opus.Encode(new System.ReadOnlySpan<short>(inData, inOffset + i, Narrowband.FrameSize), Narrowband.FrameSize,
                    new System.Span<byte>(outData, outOffset + written, Narrowband.FrameBytes), Narrowband.FrameBytes);
            }
            return written;
        }
    }

    public class SpeexDecoder
    {
        private readonly IOpusDecoder opus;

        /// <summary>
        /// Both arguments are ignored; NSpeex uses enhanced to turn on perceptual enhancement.
        /// </summary>
        public SpeexDecoder(BandMode mode, bool enhanced)
        {
            opus = OpusCodecFactory.CreateDecoder(Narrowband.SampleRate, 1);
        }

        /// <summary>Decodes inCount bytes (whole frames) into outData; returns the samples written.</summary>
        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            int samples = 0;
            for (int i = 0; i + Narrowband.FrameBytes <= inCount; i += Narrowband.FrameBytes)
            {
                System.ReadOnlySpan<byte> frame = lostFrame ? System.ReadOnlySpan<byte>.Empty : new System.ReadOnlySpan<byte>(inData, inOffset + i, Narrowband.FrameBytes);
                samples += opus.Decode(frame, new System.Span<short>(outData, outOffset + samples, Narrowband.FrameSize), Narrowband.FrameSize, false);
            }
            return samples;
        }
    }
}
