/*
 * Keeps player settings, login and server values, a capped feedback history and pending Apple
 * receipt records in Unity PlayerPrefs. Scalar values are cached in static fields. The static
 * constructor loads them once on first access and builds DeviceInfo. Each setter writes
 * PlayerPrefs and then the field, so getters never read PlayerPrefs again. The two lists are each
 * stored as one JSON string under a single key via JsonHelper, and every add or remove reads the
 * whole list, changes it in memory and writes it back.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Game.Client.Mono.Public
{
	/// <summary>
	/// 本地存储
	/// </summary>
	internal static class LocalStorage
	{
		[DllImport("__Internal")]
		private static extern string getUDID();

		/// <summary>
		/// In-memory copies of the PlayerPrefs values; they stay in step only while every change
		/// goes through the matching property setter.
		/// </summary>
		private static bool isAudioOpen;
		private static bool isMusicOpen;
		private static bool showEnterMessage;
		private static bool showSitMessage;
		private static bool showSpeakMessage;
		private static int lastRoomID;
		private static string wechatCode;
		private static string serverIP;
		private static int serverPort;
		private static int lastLoginType;

		static LocalStorage()
		{
			// A default of 1 makes every display and sound switch start on when its key has never
			// been written.
			isAudioOpen = PlayerPrefs.GetInt("OpenAudio", 1) == 1 ? true : false;
			// Unlike the other lines, this one assigns through the property, so the setter also
			// writes the loaded value back to "OpenMusic".
			IsMusicOpen = PlayerPrefs.GetInt("OpenMusic", 1) == 1 ? true : false;
			showEnterMessage = PlayerPrefs.GetInt("ShowEnterMessage", 1) == 1 ? true : false;
			showSitMessage = PlayerPrefs.GetInt("ShowSitMessage", 1) == 1 ? true : false;
			showSpeakMessage = PlayerPrefs.GetInt("ShowSpeakMessage", 1) == 1 ? true : false;
			// -1 is the value when no room has been stored yet; LastLoginType below uses the same
			// default.
			lastRoomID = PlayerPrefs.GetInt("LastRoomID", -1);
			wechatCode = PlayerPrefs.GetString("WechatCode", string.Empty);
			lastLoginType = PlayerPrefs.GetInt("LastLoginType", -1);
			// Port 0 and an empty IP are what callers get before any server has been saved.
			serverPort = PlayerPrefs.GetInt("ServerPort", 0);
			serverIP = PlayerPrefs.GetString("ServerIP", string.Empty);
			// DeviceInfo is built only here, so it describes the device and version as they were
			// on first access to this class.
			DeviceInfo = GetDeviceInfo();
		}

		/// <summary>
		/// 声音是否开启
		/// </summary>
		public static bool IsAudioOpen
		{
			get { return isAudioOpen; }
			set
			{
				// The setter stores 1 or 0 because PlayerPrefs holds ints, not bools; no Save call
				// is made, so flushing to disk is left to Unity.
				PlayerPrefs.SetInt("OpenAudio", value ? 1 : 0);
				isAudioOpen = value;
			}
		}

		/// <summary>
		/// 音乐是否开启
		/// </summary>
		public static bool IsMusicOpen
		{
			get { return isMusicOpen; }
			set
			{
				PlayerPrefs.SetInt("OpenMusic", value ? 1 : 0);
				isMusicOpen = value;
			}
		}

		/// <summary>
		/// 最后一次房间id
		/// </summary>
		public static int LastRoomID
		{
			get { return lastRoomID; }
			set
			{
				PlayerPrefs.SetInt("LastRoomID", value);
				lastRoomID = value;
			}
		}

		/// <summary>
		/// 是否显示进入房间的提示
		/// </summary>
		public static bool ShowEnterMessage
		{
			get { return showEnterMessage; }
			set
			{
				PlayerPrefs.SetInt("ShowEnterMessage", value ? 1 : 0);
				showEnterMessage = value;
			}
		}
		/// <summary>
		/// 是否现在入座的提示
		/// </summary>
		public static bool ShowSitMessage
		{
			get { return showSitMessage; }
			set
			{
				PlayerPrefs.SetInt("ShowSitMessage", value ? 1 : 0);
				showSitMessage = value;
			}
		}

		/// <summary>
		/// 是否显示发言的提示
		/// </summary>
		public static bool ShowSpeakMessage
		{
			get { return showSpeakMessage; }
			set
			{
				PlayerPrefs.SetInt("ShowSpeakMessage", value ? 1 : 0);
				showSpeakMessage = value;
			}
		}

		/// <summary>
		/// 微信登录的Code
		/// </summary>
		public static string WechatCode
		{
			get { return wechatCode; }
			set
			{
				PlayerPrefs.SetString("WechatCode", value);
				wechatCode = value;
			}
		}
		/// <summary>
		/// 设备信息
		/// </summary>
		public static string DeviceInfo { get; private set; }

		/// <summary>
		/// 服务器IP
		/// </summary>
		public static string ServerIP
		{
			get { return serverIP; }
			set
			{
				PlayerPrefs.SetString("ServerIP", value);
				serverIP = value;
			}
		}

		/// <summary>
		/// 服务器端口
		/// </summary>
		public static int ServerPort
		{
			get { return serverPort; }
			set
			{
				PlayerPrefs.SetInt("ServerPort", value);
				serverPort = value;
			}
		}

		/// <summary>
		/// 最后一次登录类型
		/// </summary>
		public static int LastLoginType
		{
			get { return lastLoginType; }
			set
			{
				PlayerPrefs.SetInt("LastLoginType", value);
				lastLoginType = value;
			}
		}

		/// <summary>
		/// 留言建议信息
		/// </summary>
		[System.Serializable]
		public struct Feedback
		{
			/// <summary>
			/// 是否是我的信息
			/// </summary>
			public bool IsMine;
			/// <summary>
			/// 内容
			/// </summary>
			public string Content;
			/// <summary>
			/// 用户ID
			/// </summary>
			public int userID;
			/// <summary>
			/// 留言建议ID
			/// </summary>
			public int id;
			/// <summary>
			/// 时间
			/// </summary>
			public System.DateTime time;
			/// <summary>
			/// 回复留言建议ID
			/// </summary>
			public int replyID;
		}


		/// <summary>
		/// 所有历史留言建议
		/// </summary>
		/// <returns></returns>
		public static List<Feedback> GetHistoryFeedback(bool onlyMe = true)
		{
			// A missing key yields an empty string, which returns a fresh empty list rather than
			// parsing.
			string v = PlayerPrefs.GetString("Feedback");
			if (string.IsNullOrEmpty(v))
			{
				return new List<Feedback>();
			}
			else
			{
				if (onlyMe)
				{
					// Only entries whose userID matches the current user are kept, sorted oldest
					// first; the unfiltered branch keeps stored order and mixes all users.
					return JsonHelper.FromJson<Feedback>(v).Where(x => x.userID == DataRuntime.UserData._id).OrderBy(x => x.time).ToList();
				}
				else
				{
					return JsonHelper.FromJson<Feedback>(v);
				}
			}
		}

		/// <summary>
		/// 添加一条留言建议
		/// </summary>
		public static void AddFeedback(bool isMine, string content, int replyID, int id)
		{
			// The unfiltered list is loaded so that other users' entries survive the rewrite.
			List<Feedback> feedbacks = GetHistoryFeedback(false);
			// The entry is stamped with the current user and local time; id and replyID are stored
			// exactly as passed.
			feedbacks.Add(new Feedback() { IsMine = isMine, Content = content, replyID = replyID, userID = DataRuntime.UserData._id, time = System.DateTime.Now, id = id });
			// Only the newest 50 entries across all users are kept: with 51 entries, Skip(1) drops
			// the oldest; with 30, Skip(-20) skips nothing and all 30 remain.
			string newHistory = JsonHelper.ToJson(feedbacks.Skip(feedbacks.Count - 50).Take(50).ToList(), false);
			PlayerPrefs.SetString("Feedback", newHistory);
		}


		/// <summary>
		/// 未验证的苹果支付记录
		/// </summary>
		[System.Serializable]
		public struct UnVerifyReceiptApple
		{
			public int userID;
			public string goodsID;
			public string receipt;
		}

		/// <summary>
		/// 获取未验证的苹果支付记录
		/// </summary>
		public static List<UnVerifyReceiptApple> GetUnVerifyReceiptApple(bool onlyMe = true)
		{
			// Receipts use their own key and the same empty-string check as the feedback list.
			string v = PlayerPrefs.GetString("UnVerifyReceiptApple");
			if (string.IsNullOrEmpty(v))
			{
				return new List<UnVerifyReceiptApple>();
			}
			else
			{
				if (onlyMe)
				{
					// With onlyMe, only the current user's receipts are returned; stored order is
					// kept and there is no sorting.
					return JsonHelper.FromJson<UnVerifyReceiptApple>(v).Where(x => x.userID == DataRuntime.UserData._id).ToList();
				}
				else
				{
					return JsonHelper.FromJson<UnVerifyReceiptApple>(v);
				}
			}
		}

		/// <summary>
		/// 添加一条未验证的苹果支付记录
		/// </summary>
		public static void AddUnVerifyReceiptApple(string goodsID, string receipt)
		{
			// The check below runs on the unfiltered list, so a receipt already held for any user
			// is treated as a duplicate.
			List<UnVerifyReceiptApple> list = GetUnVerifyReceiptApple(false);
			if (list.Where(x => x.receipt == receipt).Count() > 0)
			{
				// On a duplicate, the method warns and returns without writing anything.
				Debug.LogWarning("has contain this receipt");
				return;
			}
			list.Add(new UnVerifyReceiptApple()
			{
				userID = DataRuntime.UserData._id,
				goodsID = goodsID,
				receipt = receipt,
			});

			// The receipt list has no size cap, unlike the feedback history.
			string newData = JsonHelper.ToJson(list, false);
			PlayerPrefs.SetString("UnVerifyReceiptApple", newData);
		}

		/// <summary>
		/// 移除某条未验证的苹果支付记录
		/// </summary>
		public static void RemoveUnVerifyReceiptApple(string receipt)
		{
			List<UnVerifyReceiptApple> list = GetUnVerifyReceiptApple(false);
			// Every entry with this receipt string is dropped, whatever its user; if none matches,
			// the list is written back unchanged.
			string newData = JsonHelper.ToJson(list.Where(x => x.receipt != receipt).ToList(), false);
			PlayerPrefs.SetString("UnVerifyReceiptApple", newData);
		}

		private static string GetDeviceUDID()
		{
			// Gives Unity's own device identifier; this is the DeviceID value placed first in
			// DeviceInfo.
			return SystemInfo.deviceUniqueIdentifier;
		}

		private static string GetDeviceInfo()
		{
			// Builds one comma-separated string of Key=Value pairs describing hardware, graphics
			// and app build.
			StringBuilder localStr = new StringBuilder();
			localStr.Append("DeviceID=");
			localStr.Append(GetDeviceUDID());
			localStr.Append(",DeviceName=");
			localStr.Append(SystemInfo.deviceName);
			localStr.Append(",DeviceModel=");
			localStr.Append(SystemInfo.deviceModel);
			localStr.Append(",OS=Unity3D,System=");
			localStr.Append(SystemInfo.operatingSystem);

			localStr.Append(",CPU=");
			localStr.Append(SystemInfo.processorType);
			localStr.Append(",CPUFrequency=");
			localStr.Append(SystemInfo.processorFrequency.ToString());
			localStr.Append(",CPUCount=");
			localStr.Append(SystemInfo.processorCount.ToString());
			localStr.Append(",MemorySize=");
			localStr.Append(SystemInfo.systemMemorySize.ToString());

			localStr.Append(",GraphicsID=");
			localStr.Append(SystemInfo.graphicsDeviceID.ToString());
			localStr.Append(",GraphicsName=");
			localStr.Append(SystemInfo.graphicsDeviceName);
			localStr.Append(",GraphicsVersion=");
			localStr.Append(SystemInfo.graphicsDeviceVersion);
			localStr.Append(",GraphicsMemorySize=");
			localStr.Append(SystemInfo.graphicsMemorySize.ToString());
			localStr.Append(",GraphicsVendor=");
			localStr.Append(SystemInfo.graphicsDeviceVendor);
			localStr.Append(",GraphicsVendorID=");
			localStr.Append(SystemInfo.graphicsDeviceVendorID.ToString());
			localStr.Append(",GraphicsLevel=");
			localStr.Append(SystemInfo.graphicsShaderLevel.ToString());
			localStr.Append(",SupportsShadows=");
			localStr.Append(SystemInfo.supportsShadows.ToString());
			localStr.Append(",SupportsRenderTextures=");
			// A fixed True is written here instead of a value queried from SystemInfo, because
			// Append(bool) prints "True".
			localStr.Append(true);
			localStr.Append(",SupportsImageEffects=");
			localStr.Append(SystemInfo.supportsImageEffects.ToString());
			localStr.Append(",SupportedRenderTargetCount=");
			localStr.Append(SystemInfo.supportedRenderTargetCount.ToString());
			// Version and ChannelID come last and are joined by string concatenation rather than a
			// separate Append.
			localStr.Append(",Version=" + Application.version);
			localStr.Append(",ChannelID=" + AppConfig.ChannelID);

			return localStr.ToString();
		}
	}
}
