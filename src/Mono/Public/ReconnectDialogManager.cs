/*
 * Disconnect dialog. On Start it hides the loading overlay, shows a fixed network-failure message,
 * leaves the voice room when in the Game scene and records an analytics event. Its buttons reload
 * the Welcome scene to reconnect or quit the app.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Client.Mono.Game;
using VoiceChat;

namespace Game.Client.Mono.Public
{
    public class ReconnectDialogManager : DialogBase
    {
        public Text Content;

        void Start()
        {
            base.Start();
            MessageBoxManager.HideLoading();
            Content.text = "连接服务器失败，请检查您的网络设置";
            if (SceneController.CurrentScene == SceneType.Game)
            {
                VoiceChatManager.QuitRoom();
            }
            AnalyticCustom.NetWork("出现断线对话框");
        }

        public void HandleReConnect()
        {
            AnalyticCustom.NetWork("点击重连");
            SceneController.LoadScene(SceneType.Welcome);
        }
        public void HandleExit()
        {
            AnalyticCustom.NetWork("点击退出游戏");
            Application.Quit();
        }


    }
}
