/*
 * Values for how the user logged in, each held in one byte.
 */
namespace Game.Client.Mono.Welcome
{
    /// <summary>
    /// 登录方式（存在LocalStorage.LastLoginType，-1为未登录）
    /// </summary>
    enum LoginType : byte
    {
        Visit = 0,
        Wechat = 1,
        Apple = 2
    }
}
