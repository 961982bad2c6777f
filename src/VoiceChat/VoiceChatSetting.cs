/*
 * Holds static voice settings: 22050 Hz mono recording, 640-sample Speex fragments and 5120-sample
 * recorder snips. The static constructor runs Init, so GetCodec() returns the shared instance
 * built there, while GetCodec(CodecType) builds a new SpeexCodec on every call, whatever type is
 * passed. Calling Init with another type keeps the fragment size and codec from the previous call.
 */
namespace VoiceChat
{
    public class VoiceChatSetting
    {
        public static int RecordFrequency
        {
            get { return 22050; }
        }

        public static int Channels
        {
            get { return 1; }
        }

        public static int SnipFragmentLength
        {
            // Eight fragments per snip: 640 × 8 = 5120 samples.
            get { return samplesPerFragment * 8; }
        }

        private static bool hasInit;
        private static CodecType codecType;
        private static ICodec codec;
        private static int samplesPerFragment;
        private static int quality = 10;

        static VoiceChatSetting()
        {
            Init(CodecType.Speex);
        }

        public static void Init(CodecType type = CodecType.Speex)
        {
            hasInit = true;
            codecType = type;
            switch (codecType)
            {
                case CodecType.Speex:
                    samplesPerFragment = 640;
                    codec = new SpeexCodec(samplesPerFragment, 1, Channels, quality);
                    break;
                default:
                    break;
            }
        }

        public static ICodec GetCodec()
        {
            if (!hasInit)
            {
                Init(CodecType.Speex);
            }
            return codec;
        }

        public static ICodec GetCodec(CodecType codecType)
        {
            return new SpeexCodec(samplesPerFragment, 1, Channels, quality);
        }
    }
}
