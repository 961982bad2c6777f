namespace Game.Client.Mono.PlatformSpecific
{
	/// <summary>
	/// 平台相关的工具
	/// </summary>
	public static class PlatformUtilities
	{
		/// <summary>
		/// 渠道号
		/// </summary>
		public static string GetChannelID()
		{
			// This build always reports the same channel.
			return "Official";
		}
	}
}
