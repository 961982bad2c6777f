/*
 * Thin wrappers over WechatPhone that check whether the app is installed, request login
 * authorization with the configured app id, and share a webpage to a chat scene.
 */
using WechatApp;

namespace Game.Client.Mono.PlatformSpecific
{
	/// <summary>
	/// 微信：登录授权和分享
	/// </summary>
	public static class Wechat
	{
		public enum WXSceneId
		{
			WXSceneSession = 0,		//会话
			WXSceneTimeline = 1		//朋友圈
		}

		public static bool IsWechatInstalled()
		{
			return WechatPhone.Installed;
		}

		/// <summary>
		/// 请求微信授权，结果回调CanvasWelcome.BackFromWechatLogin(code)
		/// </summary>
		public static void SendAuthentication()
		{
			WechatPhone.SendAuth(AppConfig.WECHAT_APPID);
		}

		public static void ShareWebpage(WXSceneId scene, string url, string title, string description, string image)
		{
			// The scene goes across as its int value, 0 or 1.
			WechatPhone.ShareWebpage((int)scene, url, title, description, image);
		}
	}
}
