/*
 * Static helpers for display and links: they shorten large numbers, pull the first number out of
 * text, give the great-circle distance to the current user, count character width, and make a
 * URL-safe Base64 round trip.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Game.Client.Mono.Public
{
	/// <summary>
	/// 通用工具
	/// </summary>
	internal static class Utilities
	{
		/// <summary>
		/// 数字显示：过万以“万”为单位，过亿以“亿”为单位
		/// </summary>
		public static string FormatNum(long num)
		{
			if (num >= 100000000)
			{
				// '0.#' keeps at most one decimal and drops a zero one, so 123456789 shows as 1.2
				// and 100000000 as 1.
				return (num / 100000000f).ToString("0.#") + "亿";
			}
			if (num >= 10000)
			{
				return (num / 10000f).ToString("0.#") + "万";
			}
			return num.ToString();
		}

		/// <summary>
		/// 取出字符串里的数字，如“3号”为3；没有数字为0
		/// </summary>
		public static int StringToInt(string str)
		{
			Match match = Regex.Match(str ?? string.Empty, @"\d+");
			// Only the first run of digits counts, so "a13b5" gives 13; a run too long for int
			// makes int.Parse throw.
			return match.Success ? int.Parse(match.Value) : 0;
		}

		/// <summary>
		/// 自己与某个玩家的距离
		/// </summary>
		public static string CalculateDistance(double longitude, double latitude)
		{
			double myLongitude = DataRuntime.UserData._longitude;
			double myLatitude = DataRuntime.UserData._latitude;
			if ((longitude == 0 && latitude == 0) || (myLongitude == 0 && myLatitude == 0))
			{
				return "未知";
			}
			double rad = Math.PI / 180;
			double a = Math.Pow(Math.Sin((latitude - myLatitude) * rad / 2), 2)
				+ Math.Cos(latitude * rad) * Math.Cos(myLatitude * rad) * Math.Pow(Math.Sin((longitude - myLongitude) * rad / 2), 2);
			// Haversine with an earth radius of 6371 km; 0.5 km shows as 500m and 2.345 km as
			// 2.3km.
			double km = 2 * 6371 * Math.Asin(Math.Sqrt(a));
			return km < 1 ? string.Format("{0}m", (int)(km * 1000)) : string.Format("{0:0.#}km", km);
		}

		/// <summary>
		/// 字符长度：英文为1，中文等为2
		/// </summary>
		public static int CalculateCharLength(string str)
		{
			int length = 0;
			foreach (char c in str)
			{
				// Any char above 126 counts as 2, not only Chinese ones.
				length += c > 126 ? 2 : 1;
			}
			return length;
		}

		/// <summary>
		/// 加密后可放在链接里的字符串
		/// </summary>
		public static string EncryptWithURL(string str)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(str)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>
		/// 解密链接里的字符串（EncryptWithURL的逆运算）
		/// </summary>
		public static string DecryptWithURL(string str)
		{
			str = str.Replace('-', '+').Replace('_', '/');
			// Restores the padding that encoding stripped: a length of 6 gets 2 '=' to reach 8,
			// and a multiple of 4 gets none.
			return Encoding.UTF8.GetString(Convert.FromBase64String(str.PadRight(str.Length + (4 - str.Length % 4) % 4, '=')));
		}

		/// <summary>
		/// 在parent下创建预设体的实例
		/// </summary>
		public static GameObject CreateInstantiate(GameObject prefab, Transform parent)
		{
			return UnityEngine.Object.Instantiate(prefab, parent);
		}
	}
}
