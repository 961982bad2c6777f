/*
 * Switches scenes and keeps the network and voice in step with them. Update polls
 * DataRuntime.OnSceneUpdate each frame and raises the reconnect dialog on a connect error.
 * LoadScene leaves voice when leaving the game scene, and closes the socket and resets the status
 * to Beginning on return to Welcome. It then records the scene, loads it by enum name, changes the
 * music, and joins voice on entering the game scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;
using Game.Client.Mono.Welcome;
using VoiceChat;

namespace Game.Client
{
    /// <summary>
    /// 场景控制：每个场景里都有，每帧读取网络，断线时提示重连；切换场景，进出房间时进出语音房间
    /// </summary>
    class SceneController : MonoBehaviour
    {
        public static SceneType CurrentScene { get; private set; }

        /// <summary>
        /// Set once and never reset here, so one controller shows the dialog at most once.
        /// </summary>
        private bool hasShowConnectDialog = false;

        void Update()
        {
            if (DataRuntime.OnSceneUpdate() == DataRuntime.NetStatus.ConnectError && !hasShowConnectDialog)
            {
                hasShowConnectDialog = true;
                MessageBoxManager.ShowConnectDialog();
            }
        }

        public static void LoadScene(SceneType scene)
        {
            if (CurrentScene == SceneType.Game && scene != SceneType.Game)
            {
                VoiceChatManager.QuitRoom();
            }
            if (scene == SceneType.Welcome && DataRuntime._socket != null)
            {
                //回到欢迎界面重新连接服务器
                DataRuntime._socket.Close();
                DataRuntime._status = DataRuntime.NetStatus.Beginning;
            }

            CurrentScene = scene;
            // The scene is found by the enum member's name, so each SceneType name must match a
            // scene in the build.
            SceneManager.LoadScene(scene.ToString());
            MusicManager.ChangeMusic();

            if (scene == SceneType.Game)
            {
                JoinVoiceRoom();
            }
        }

        /// <summary>
        /// 进入房间
        /// </summary>
        public static void JoinGame(int tableId, short chairId)
        {
            RoomManager.TableID = tableId;
            RoomManager.SeatID = chairId;
            // RoomID and RoomConfig are set only when the table is known locally; otherwise they
            // keep their earlier values.
            if (DataRuntime.tableMap.ContainsKey(tableId))
            {
                TableData table = DataRuntime.tableMap[tableId];
                RoomManager.RoomID = table._roomId;
                RoomManager.RoomConfig = new Werewolf.WerewolfConfig(table._config);
            }
            LoadScene(SceneType.Game);
        }

        /// <summary>
        /// 退出房间（房间里的退出按钮），服务器回复后CanvasGame返回大厅
        /// </summary>
        public static void QuitGame()
        {
            // SendMessage calls SendQuitRoom with the byte 0 on every script on the root canvas's
            // object.
            RoomManager.RootCanvas.SendMessage("SendQuitRoom", (byte)0);
        }

        /// <summary>
        /// 退出登录，回到欢迎界面
        /// </summary>
        public static void GoToWelcome()
        {
            CanvasWelcome.isLoginEver = false;
            LoadScene(SceneType.Welcome);
        }

        /// <summary>
        /// 进入以桌子命名的语音房间：有自己的语音服务器时用它，否则用腾讯语音
        /// </summary>
        static void JoinVoiceRoom()
        {
            // A voice server from DataRuntime.VoiceServerMap comes first. With none, the room is
            // named by the table id only when a voice app id is set; otherwise no room is joined.
            if (DataRuntime.VoiceServerMap.Count > 0)
            {
                VoiceServerData server = DataRuntime.VoiceServerMap.Values.First();
                VoiceChatManager.JoinRoom(server._ip, server._port);
            }
            else if (!string.IsNullOrEmpty(AppConfig.GVoiceAppID))
            {
                VoiceChatManager.JoinRoom(RoomManager.TableID.ToString());
            }
        }
    }
}
