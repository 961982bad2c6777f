// Stands in for Tencent's GCloud voice SDK (namespace gcloud_voice): the engine and the
// handlers and codes that src/VoiceChat/GCloudVoiceManager.cs uses; its
// error and mode enums are the project's own (src/gcloud_voice/gcloud_voice.cs).
// Plain: a join or quit is answered on the next Poll(); JoinFails (stand-in only) makes joins fail.
using System.Collections.Generic;

namespace gcloud_voice
{
    public abstract class IGCloudVoice
    {
        public enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SUCC = 1,
            GV_ON_JOINROOM_TIMEOUT,
            GV_ON_QUITROOM_SUCC,
        }

        public delegate void JoinRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);
        public delegate void QuitRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public abstract event JoinRoomCompleteHandler OnJoinRoomComplete;
        public abstract event QuitRoomCompleteHandler OnQuitRoomComplete;

        public abstract int SetAppInfo(string appID, string appKey, string openID);
        public abstract int Init();
        public abstract int SetMode(GCloudVoiceMode mode);
        public abstract int JoinTeamRoom(string roomName, int msTimeout);
        public abstract int QuitRoom(string roomName, int msTimeout);
        public abstract int OpenMic();
        public abstract int CloseMic();
        public abstract int OpenSpeaker();
        public abstract int CloseSpeaker();
        public abstract int Poll();
    }

    public static class GCloudVoice
    {
        /// <summary>Stand-in only: when set, every join is answered with a failure.</summary>
        public static bool JoinFails;

        private static Engine engine;

        public static IGCloudVoice GetEngine()
        {
            return engine ?? (engine = new Engine());
        }

        private class Engine : IGCloudVoice
        {
            private readonly Queue<System.Action> answers = new Queue<System.Action>();
            private int memberID;

            public override event JoinRoomCompleteHandler OnJoinRoomComplete;
            public override event QuitRoomCompleteHandler OnQuitRoomComplete;

            public override int SetAppInfo(string appID, string appKey, string openID) { return 0; }
            public override int Init() { return 0; }
            public override int SetMode(GCloudVoiceMode mode) { return 0; }

            /// <summary>
            /// msTimeout is ignored in this stub, so a failing join is reported as a timeout on the
            /// next Poll however large it is, whereas the SDK waits up to msTimeout milliseconds
            /// before reporting a timeout.
            /// </summary>
            public override int JoinTeamRoom(string roomName, int msTimeout)
            {
                GCloudVoiceCompleteCode code = JoinFails ? GCloudVoiceCompleteCode.GV_ON_JOINROOM_TIMEOUT : GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC;
                int member = ++memberID;
                answers.Enqueue(() => OnJoinRoomComplete?.Invoke(code, roomName, member));
                return 0;
            }

            public override int QuitRoom(string roomName, int msTimeout)
            {
                int member = memberID;
                answers.Enqueue(() => OnQuitRoomComplete?.Invoke(GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, roomName, member));
                return 0;
            }

            /// <summary>
            /// These microphone and speaker calls touch no audio device in this stub and always
            /// return 0.
            /// </summary>
            public override int OpenMic() { return 0; }
            public override int CloseMic() { return 0; }
            public override int OpenSpeaker() { return 0; }
            public override int CloseSpeaker() { return 0; }

            public override int Poll()
            {
                for (int n = answers.Count; n > 0; n--)
                {
                    answers.Dequeue()();
                }
                return 0;
            }
        }
    }
}
