/*
 * Base contract for voice backends: joining and quitting rooms, microphone and speaker control, a
 * per-frame update hook, and join/quit result callbacks that take a success flag and a status
 * code. Mute only stores the flag, and each subclass decides how it affects playback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VoiceChat
{
    abstract class IVoiceManager
    {
        protected string userID;

        public UnityAction<bool, int> OnJoinRoomComplete { get; set; }
        public UnityAction<bool, int> OnQuitRoomComplete { get; set; }

        protected MonoBehaviour Manager;
        public string CurrentRoom = string.Empty;

        protected bool mute;

        public abstract void OpenMicrophone();
        public abstract void CloseMicrophone();
        public abstract void OpenSpeaker();
        public abstract void CloseSpeaker();
        public abstract void QuitRoom(string room = null);
        public virtual void JoinRoom(string room)
        {
            Debug.Log("JoinRoom, room=" + room);
        }

        public abstract void OnSceneUpdate();

        public virtual void OnApplicationPause(bool pause)
        {
            Debug.Log("OnApplicationPause, pause=" + pause);
        }

        public virtual void Mute(bool mute)
        {
            this.mute = mute;
        }
    }
}
