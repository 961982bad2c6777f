/*
 * Converts float audio to concatenated narrowband Speex fragments and back. Encode scales samples
 * to 16-bit, encodes them in blocks of samplesPerFragment and copies each result into one packet,
 * taking the first block's byte length as the length of every block. Decode walks the packet in
 * FragmentLength steps and scales the samples back to floats. Pooled scratch buffers are reused
 * between calls.
 */
using NSpeex;

namespace VoiceChat
{
    public class SpeexCodec : ICodec
    {
        /// <summary>
        /// Sample scratch buffers hold 15 fragments; with 640 samples per fragment that is 9600
        /// shorts, so rawData must not be longer than that.
        /// </summary>
        const int SAMPLE_RATIO = 15;

        private int samplesPerFragment;
        private BufferPool<byte> fragmentPool;
        private BufferPool<short> samplePool;

        private SpeexEncoder encoder;
        private SpeexDecoder decoder;

        public SpeexCodec(int samplesPerFragment, int mode, int channels = 1, int quality = 10)
        {
            this.samplesPerFragment = samplesPerFragment;

            // Encoded-fragment scratch is sized to samplesPerFragment bytes, which is also the
            // output limit passed to the encoder.
            fragmentPool = new BufferPool<byte>(samplesPerFragment);
            samplePool = new BufferPool<short>(samplesPerFragment * SAMPLE_RATIO);

            encoder = new SpeexEncoder(BandMode.Narrow);
            decoder = new SpeexDecoder(BandMode.Narrow, true);
        }

        private int Encode(short[] sample, byte[] fragmentBuffer, ref int sampleOffset)
        {
            int fragmentLength = encoder.Encode(sample, sampleOffset, samplesPerFragment, fragmentBuffer, 0, samplesPerFragment);
            sampleOffset += samplesPerFragment;
            return fragmentLength;
        }

        private int Decode(byte[] packet, short[] sampleBuffer, int fragmentLength, ref int packetOffset, ref int sampleOffset)
        {
            int size = decoder.Decode(packet, packetOffset, fragmentLength, sampleBuffer, sampleOffset, false);
            packetOffset += fragmentLength;
            sampleOffset += size;
            return size;
        }

        private void DumpToPacketData(byte[] packetData, byte[] fragmentBuffer, int fragmentLength, ref int packetOffset)
        {
            System.Array.Copy(fragmentBuffer, 0, packetData, packetOffset, fragmentLength);
            packetOffset += fragmentLength;
        }

        public VoiceChatPacket Encode(float[] rawData)
        {
            short[] sampleBuffer = samplePool.Get();
            byte[] fragmentBuffer = fragmentPool.Get();

            for (int i = 0; i < rawData.Length; i++)
            {
                sampleBuffer[i] = (short)(rawData[i] * short.MaxValue);
            }
            int sampleOffset = 0;
            int fragmentLength = Encode(sampleBuffer, fragmentBuffer, ref sampleOffset);
            // Every block is taken to encode to the same byte length. For 5120 samples at 640 per
            // fragment, the packet is 8 times the first fragment's length.
            int packetLength = rawData.Length * fragmentLength / samplesPerFragment;
            int packetOffset = 0;
            byte[] packet = new byte[packetLength];
            DumpToPacketData(packet, fragmentBuffer, fragmentLength, ref packetOffset);

            // The first block was already encoded above to learn its size; this loop encodes the
            // rest.
            while (sampleOffset < rawData.Length)
            {
                Encode(sampleBuffer, fragmentBuffer, ref sampleOffset);
                DumpToPacketData(packet, fragmentBuffer, fragmentLength, ref packetOffset);
            }

            samplePool.Return(sampleBuffer);
            fragmentPool.Return(fragmentBuffer);

            return new VoiceChatPacket { Data = packet, FragmentLength = (short)fragmentLength, Type = CodecType.Speex };
        }

        public float[] Decode(VoiceChatPacket packet)
        {
            short[] sampleBuffer = samplePool.Get();
            int packetOffset = 0;
            int sampleOffset = 0;

            int sampleSize = Decode(packet.Data, sampleBuffer, packet.FragmentLength, ref packetOffset, ref sampleOffset);
            // The same equal-length rule applies in reverse: a packet holding 8 fragments yields 8
            // times the first fragment's sample count.
            int totalSampleSize = packet.Data.Length * sampleSize / packet.FragmentLength;
            while (packetOffset < packet.Data.Length)
            {
                Decode(packet.Data, sampleBuffer, packet.FragmentLength, ref packetOffset, ref sampleOffset);
            }

            float[] rawData = new float[totalSampleSize];
            for (int i = 0; i < rawData.Length; i++)
            {
                // Dividing by short.MaxValue undoes the scaling applied in Encode.
                rawData[i] = sampleBuffer[i] / (float) short.MaxValue;
            }
            samplePool.Return(sampleBuffer);

            return rawData;
        }
    }
}
