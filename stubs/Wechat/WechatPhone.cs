// Stands in for the phone's WeChat app (reached through its SDK by the project's
// Game.Client.Mono.PlatformSpecific.Wechat): installed or not, sign-in and share.
// Sign-in answers as the native side does in Unity: UnitySendMessage("CanvasWelcome", "BackFromWechatLogin", code).
using UnityEngine;

namespace WechatApp
{
    public static class WechatPhone
    {
        /// <summary>Whether the app is on the phone (stand-in switch).</summary>
        public static bool Installed = true;

        /// <summary>The code a sign-in answers with; empty when the user refuses (stand-in switch).</summary>
        public static string AuthCode = "wechat-auth-code";

        public static void SendAuth(string appId)
        {
            GameObject canvas = GameObject.Find("CanvasWelcome");
            if (canvas != null)
            {
                canvas.SendMessage("BackFromWechatLogin", AuthCode);
            }
        }

        public static void ShareWebpage(int scene, string url, string title, string description, string image)
        {
            Debug.Log(string.Format("WeChat share (scene {0}): {1} | {2} | {3}", scene, title, description, url));
        }
    }
}
