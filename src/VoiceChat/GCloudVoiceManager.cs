/*
 * Adapts a GCloud voice engine to the IVoiceManager contract for real-time room chat. The
 * constructor configures the engine and wires its join and quit completion events to the
 * base-class callbacks as a success flag plus the raw completion code. Room, speaker, microphone
 * and mute calls forward to the engine, each wrapped so that exceptions are only logged.
 * OnSceneUpdate must be called repeatedly so the engine gets polled.
 */
using System;
using System.Collections;
using gcloud_voice;
using UnityEngine;

namespace VoiceChat
{
    class GCloudVoiceManager : IVoiceManager
    {
        private const int TIME_OUT_MS = 30000;
        private string roomName;

        IGCloudVoice m_voiceengine;
        /// <summary>
        /// These are static so a later instance can unsubscribe the handlers the previous instance
        /// attached before adding its own. Without this, an engine shared between instances would
        /// fire each completion once per constructed manager.
        /// </summary>
        static IGCloudVoice.JoinRoomCompleteHandler joinComplete;
        static IGCloudVoice.QuitRoomCompleteHandler quitComplete;

        public GCloudVoiceManager(string userID, MonoBehaviour manager)
        {
            this.Manager = manager;
            try
            {
                this.userID = userID;
                m_voiceengine = GCloudVoice.GetEngine();
                int ret = m_voiceengine.SetAppInfo(AppConfig.GVoiceAppID, AppConfig.GVoiceAppKey, userID);
                Debug.Log("retFromSetAppInfo=" + ret);
                ret = m_voiceengine.Init();
                Debug.Log("retFromInit=" + ret);
                ret = m_voiceengine.SetMode(GCloudVoiceMode.RealTime);
                Debug.Log("retFromSetMode=" + ret);

                if (joinComplete != null)
                {
                    m_voiceengine.OnJoinRoomComplete -= joinComplete;
                    m_voiceengine.OnQuitRoomComplete -= quitComplete;
                }

                joinComplete =
                    (IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID) =>
                    {
                        Debug.LogFormat("OnJoinRoomComplete code={0}, roomName={1}, memberID={2}", code, roomName, memberID);
                        // Any code other than GV_ON_JOINROOM_SUCC reports false, and the enum
                        // value is passed on as an int either way.
                        OnJoinRoomComplete(code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC, (int) code);
                    };

                quitComplete =
                    (IGCloudVoice.GCloudVoiceCompleteCode code, String roomName, int memberID) =>
                    {
                        Debug.LogFormat("OnQuitRoomComplete code={0}, roomName={1}, memberID={2}", code, roomName, memberID);
                        OnQuitRoomComplete(code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, (int)code);
                    };

                m_voiceengine.OnJoinRoomComplete += joinComplete;
                m_voiceengine.OnQuitRoomComplete += quitComplete;
			}
			catch (Exception e)
			{
                Debug.LogException(e);
			}
		}

		public override void QuitRoom(string room = null)
		{
		    try
		    {
		       // The room argument is ignored; the name stored by the last JoinRoom is the one
		       // quit.
		       m_voiceengine.QuitRoom(roomName, TIME_OUT_MS);
		    }
		    catch (Exception e)
		    {
		        Debug.LogException(e);
		    }
		}

		public override void JoinRoom(string roomName)
		{
		    base.JoinRoom(roomName);
		    try
		    {
		        this.roomName = roomName;
		        // A nonzero return is only logged as a warning. The join result itself reaches
		        // OnJoinRoomComplete through the handler set up in the constructor.
		        int ret = m_voiceengine.JoinTeamRoom(roomName, TIME_OUT_MS);
		        if (ret == 0)
		        {
		            Debug.Log("ret JoinTeamRoom=" + ret);
		        } else
		        {
		            Debug.LogWarning("ret JoinTeamRoom=" + ret);
		        }
		    }
		    catch (Exception e)
		    {
		        Debug.LogException(e);
		    }
		}

		public override void OpenSpeaker()
		{
		    try
		    {
		        // While muted, the speaker stays closed; Mute relies on this after it updates the
		        // flag.
		        if (!mute)
		        {
		            m_voiceengine.OpenSpeaker();
		        }
		    }
		    catch (Exception e)
		    {
		        Debug.LogException(e);
		    }
		}

		public override void CloseSpeaker()
		{
		    try
		    {
		        int ret = m_voiceengine.CloseSpeaker();
		        Debug.Log("ret CloseSpeaker=" + ret);
		    }
		    catch (Exception e)
		    {
		        Debug.LogException(e);
		    }
		}

		public override void OnSceneUpdate()
		{
		    // The engine is null when the constructor failed before GetEngine returned. Other
		    // methods then hit a NullReferenceException, which their catch blocks log.
		    if (m_voiceengine != null)
		    {
                m_voiceengine.Poll();
            }
		}

		IEnumerator DoPoll()
		{
		    yield return null;
		    m_voiceengine.Poll();
		}

		public override void OpenMicrophone()
		{
			try
			{
				m_voiceengine.OpenMic();
			}
			catch (Exception e)
			{
                Debug.LogException(e);
			}
		}

		public override void CloseMicrophone()
		{
			try
			{
				m_voiceengine.CloseMic();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public override void Mute(bool mute)
		{
		    // The base call must come first because OpenSpeaker reads the mute flag it sets;
		    // otherwise unmuting would be ignored.
		    base.Mute(mute);
		    if (mute)
            {
                CloseSpeaker();
            }
            else
            {
                OpenSpeaker();
            }
		}

		public override void OnApplicationPause(bool pause)
		{
		    base.OnApplicationPause(pause);
		}
    }
}
