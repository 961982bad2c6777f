/*
 * Offers static voice-chat controls over one IVoiceManager at a time: GCloudVoiceManager when
 * joining by room name, MyVoiceManager when joining by host and port. Join and quit results update
 * isInRoom. In the Game scene a failed join is retried after a growing delay, up to
 * MAX_JOIN_ROOM_COUNT times. Work that shows dialogs or sends analytics is put in joinRoomHandler
 * and run in the next Update. The coroutines need the instance set in Start, so this component
 * must be in a scene before JoinRoom is called.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace VoiceChat
{
    public class VoiceChatManager : MonoBehaviour
    {
        private const int MAX_JOIN_ROOM_COUNT = 6;
        private static VoiceChatManager instance;
        /// <summary>
        /// Goes up after each scheduled rejoin and is reset on a successful join, a successful
        /// quit, or when the cap is reached.
        /// </summary>
        static int joinRoomCount = 0;

        static IVoiceManager manager;
        static bool isInRoom = false;
        /// <summary>
        /// Records that the microphone was wanted, so it is opened again after a later successful
        /// join.
        /// </summary>
        static bool shouldOpenMic= false;
        /// <summary>
        /// A one-shot action that Update runs once and then clears.
        /// </summary>
        static UnityAction joinRoomHandler;

        /// <summary>
        /// Works only while in a room; outside one it logs a warning and leaves shouldOpenMic
        /// unchanged.
        /// </summary>
        public static void OpenMicrophone()
        {
            if (isInRoom == true)
            {
                manager.OpenMicrophone();
                shouldOpenMic = true;
            }
            else
            {
                Debug.LogWarning("Isnot in Voice Room");
            }
        }

        public static void CloseMicrophone()
        {
            if (isInRoom == true)
            {
                manager.CloseMicrophone();
                shouldOpenMic = false;
            }
        }

        static void OpenSpeaker()
        {
            if (isInRoom == true)
                manager.OpenSpeaker();
        }

        static void CloseSpeaker()
        {
            if (isInRoom == true)
                manager.CloseSpeaker();
        }


        public static void JoinRoom(string room)
        {
            // If a room is still set, it is left first and this call returns without joining; only
            // in the Game scene is a rejoin scheduled, and at the cap the counter is reset
            // instead.
            if (manager != null && string.IsNullOrEmpty(manager.CurrentRoom) == false) //已进入房间，需要退出
            {
                Debug.LogWarning("GVoice CurrentRoom!=null. CurrentRoom=" + manager.CurrentRoom);
                manager.QuitRoom(manager.CurrentRoom);
                if (Game.Client.SceneController.CurrentScene == Game.Client.SceneType.Game)
                {
                    if (joinRoomCount < MAX_JOIN_ROOM_COUNT)
                        instance.StartCoroutine(instance.ReJoinRoom(room));
                    else
                    {
                        Debug.LogWarning("joinRoomCount=" + joinRoomCount);
                        joinRoomCount = 0;
                    }
                }
                return;
            }
            

            // Replaces the previous manager; AddHandler then attaches the callbacks to the new
            // one.
            manager = new GCloudVoiceManager(DataRuntime.UserData._id.ToString(), instance);

            manager.JoinRoom(room);

            AddHandler(room);
        }
        /// <summary>
        /// The room name is built as host + "-" + port and is used both to join and to store as
        /// CurrentRoom.
        /// </summary>
        public static void JoinRoom(string ip, int port)
        {
            manager = new MyVoiceManager(DataRuntime.UserData._id, Game.Client.Mono.Game.RoomManager.SeatID, Game.Client.Mono.Game.RoomManager.TableID);
            manager.JoinRoom(ip + "-" + port);
            AddHandler(ip + "-" + port);
        }


        public static void Mute(bool mute)
        {
            Debug.Log("Mute, mute=" + mute);
            manager.Mute(mute);
        }

        /// <summary>
        /// isInRoom is not changed here; it is updated when the quit callback reports back.
        /// </summary>
        public static void QuitRoom()
        {
            if (manager != null)
            {
                manager.QuitRoom(null);
                shouldOpenMic = false;
            }
        }




        /// <summary>
        /// room is captured so that a successful join can store it as CurrentRoom and a failed one
        /// can be retried with the same name.
        /// </summary>
        static void AddHandler(string room)
        {
            manager.OnJoinRoomComplete = (success, code) => 
            {
                isInRoom = success;

                if (success == true)
                {
                    Debug.Log("Join room success");
                    manager.CurrentRoom = room;
                    joinRoomCount = 0;

                    // OpenMicrophone sets shouldOpenMic again, so the wish carries over to the
                    // next rejoin.
                    if (shouldOpenMic)
                        OpenMicrophone();
                    OpenSpeaker();

                    joinRoomHandler = () =>
                    {
                        AnalyticCustom.Voice(success, "腾讯语音");
                    };
                }
                else
                {
                    Debug.LogWarningFormat("Join room failed. joinRoomCount={0}, Time={1}", joinRoomCount, System.DateTime.Now.ToString("hh:mm:ss.FFF"));
                    // Retries happen only in the Game scene; elsewhere a failure is logged and
                    // nothing else happens.
                    if (Game.Client.SceneController.CurrentScene == Game.Client.SceneType.Game)
                    {
                        if (joinRoomCount < MAX_JOIN_ROOM_COUNT)
                        {
                            instance.StartCoroutine(instance.ReJoinRoom(room));
                        }
                        else
                        {
                            // At the cap, the next Update shows a dialog with the error code whose
                            // button leaves the game and resets the counter.
                            joinRoomHandler = () =>
                            {
                                Game.Client.Mono.Public.MessageBoxManager.ShowMessageDialog("连接语音服务器失败("+code+")", () => 
                                {
                                    Game.Client.SceneController.QuitGame();
                                    joinRoomCount = 0;
                                }, "退出房间", true);

                                AnalyticCustom.Voice(success, "腾讯语音");
                            };

                        }
                    }
                }
            };

            manager.OnQuitRoomComplete = (success, code) =>
            {
                // A failed quit is taken to mean the client is still in the room.
                isInRoom = !success;
                if (success == true)
                {
                    Debug.Log("Quit room success");
                    manager.CurrentRoom = string.Empty;
                    joinRoomCount = 0;
                }
                else
                {
                    Debug.LogWarning("Quit room failed");
                }
            };
        }

        IEnumerator ReJoinRoom(string room)
        {
            // The delay is 2 × joinRoomCount seconds, so attempts wait 0, 2, 4, 6, 8 and then 10
            // s; the counter goes up only after JoinRoom has been called.
            yield return new WaitForSeconds(2 * joinRoomCount);
            JoinRoom(room);
            joinRoomCount++;
        }

        /// <summary>
        /// The first instance is kept across scene loads; any later copy returns without replacing
        /// it.
        /// </summary>
        void Start()
        {
            if (instance)
            {
                return;
            }

            instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if(manager != null)
            {
                // The active manager is pumped every frame.
                manager.OnSceneUpdate();
            }

            if(joinRoomHandler != null)
            {
                joinRoomHandler();
                joinRoomHandler = null;
            }
        }

        void OnApplicationPause(bool pause)
        {
            if(manager != null)
            {
                manager.OnApplicationPause(pause);
            }
        }

        /// <summary>
        /// Leaves any current room when the application quits.
        /// </summary>
        void OnApplicationQuit()
        {
            if(manager != null)
            {
                Debug.Log("OnApplicationQuit");
                manager.QuitRoom(null);
            }
        }
    }

}
