/*
 * Enumerates target OS and payment channel, and defines an Order record of goods, user, channel,
 * device and version fields.
 */
using UnityEngine;

namespace Purchase
{
	public enum OSType{
		Android,
		IOS
	}

	public enum PurchaseType{
		Wechat,
		UnityIAP,
        IAppPay
	}

	public struct Order{
		public int GoodsID;
		public int UserID;
		public string OpenID;
		public string ChannelID;
		public string MacAddress;
        public byte OS;
        public string GameVersion;
	}
}
