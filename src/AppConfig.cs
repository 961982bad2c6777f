/*
 * Holds client-wide settings: constants, role and announcer text tables, and static properties
 * with public setters for contact details, links and voice keys. Each read of ServerIP resolves
 * the server address again. It first tries an ip.txt override through GetFileIP, then DNS through
 * GetHostAddress, and finally a fixed address. GetHostAddress blocks the calling thread while it
 * retries and reports its outcome through AnalyticCustom.DnsParse. ChannelID and ServerPort read
 * platform and LocalStorage values, each with a fallback.
 */
using System.Net;
using System.IO;
using UnityEngine;
using Game.Client.Mono.Public;
using Game.Client.Mono.PlatformSpecific;
using System.Collections.Generic;
using System.Threading;

public static class AppConfig
{
    public const string URI_TABLEID_KEY = "t";
    public const string URI_INVITE_USER_ID_KEY = "iu";
    public const string URI_SCHEMES = "qmlrs";

    public const string WECHAT_APPID = "WECHAT_APP_ID";

    public const int CHANGE_NAME_CARD_PROP_ID = 201; //改名卡道具ID

    public const int MAX_NICKNAME_SIZE = 14;//昵称最大长度

    private static string channelID;

    public static int Min_Gold_Gift = 100;

    /// <summary>
    /// GetRoleAssetsName indexes this table by a role byte. Its 11 entries pair with RoleNameString
    /// in the same order, and entry 0 is the fallback for out-of-range values.
    /// </summary>
    static readonly string[] RoleAssetsNameString = new string[] {
        "Unknown", "Villager", "Werewolf", "Witch", "Seer", "Hunter", "Guardian", "Cupido", "Idiot", "Thief", "WildChild"
    };

    static readonly string[] RoleNameString = new string[] {
        "未知", "村民", "狼人", "女巫", "预言家", "猎人", "守卫", "丘比特", "白痴", "盗贼", "野孩子"
    };

    public static string[] SexString = new string[] {
        "Boy", "Girl"
    };

    /// <summary>
    /// Gives the Chinese text of each announcer cue, keyed by SourceType. Player1 to Player16 cover
    /// the seat numbers, and BeginDay and BeginDay2 share the same text.
    /// </summary>
    public static Dictionary<SourceType,string> JudgeAudioArray= new Dictionary<SourceType, string>()
    {
        { SourceType.BeginGame, "游戏开始了" },
        { SourceType.BeginNight, "天黑了" },
        { SourceType.OutThief, "盗贼出来，盗贼请选择身份" },
        { SourceType.OutCupido, "丘比特出来，丘比特请选择两个人成为情侣" },
        { SourceType.OutLover, "情侣出来，情侣请互认" },
        { SourceType.OutGuardian, "守卫出来，守卫请选择守护对象" },
        { SourceType.OutWerewolf, "狼人出来，狼人请执行动作，狼人请注意统一意见" },
        { SourceType.OutWitch, "女巫出来，女巫请执行动作" },
        { SourceType.OutSeer, "预言家出来，预言家请验人" },
        { SourceType.OutWildChild ,"野孩子出来，野孩子请选择榜样" },
        { SourceType.BearRoar, "昨晚熊咆哮了" },
        { SourceType.BearUnRoar, "昨晚熊没有咆哮"},
        { SourceType.WaitForSkill, "请其他玩家等待技能发动" },
        { SourceType.BeginPoliceElection, "现在开始警长竞选，请抓紧时间" },
        { SourceType.BeginPoliceVote, "现在开始警长投票，请抓紧时间" },
        { SourceType.BeginExileVote, "现在开始放逐投票，请抓紧时间" },
        { SourceType.BeginDay, "天亮了" },
        { SourceType.Player1,"1号玩家"},
        { SourceType.Player2,"2号玩家"},
        { SourceType.Player3,"3号玩家"},
        { SourceType.Player4,"4号玩家"},
        { SourceType.Player5,"5号玩家"},
        { SourceType.Player6,"6号玩家"},
        { SourceType.Player7,"7号玩家"},
        { SourceType.Player8,"8号玩家"},
        { SourceType.Player9,"9号玩家"},
        { SourceType.Player10,"10号玩家"},
        { SourceType.Player11,"11号玩家"},
        { SourceType.Player12,"12号玩家"},
        { SourceType.Player13,"13号玩家"},
        { SourceType.Player14,"14号玩家"},
        { SourceType.Player15,"15号玩家"},
        { SourceType.Player16,"16号玩家"},
        { SourceType.BeginDay2,"天亮了"},
        { SourceType.LastNight,"昨天晚上"},
        { SourceType.SilentNight,"平安夜"},
        { SourceType.PlayOut,"玩家出局"},
        { SourceType.HasLastWords,"请留遗言"},
        { SourceType.EndGame,"本局游戏结束"},
        { SourceType.WatchTime,"请注意时间"},
        { SourceType.WerewolvesWatchTime,"狼人请统一意见"},
        { SourceType.Speak,"请发言"},
        { SourceType.NonLastWords,"没有遗言"},
        { SourceType.Nonuser,"没有玩家"},
        { SourceType.PK,"现在进入平票PK环节"},
        { SourceType.UseSkill,"发动技能带走"},
        { SourceType.BePolice,"当选警长"},
        { SourceType.ChangePoliceBadge,"请移交警徽"},
        { SourceType.ScrapPoliceBadge,"撕毁警徽"},
        { SourceType.FlyPoliceBadgeTo,"飞警徽给"},
        { SourceType.GetOut,"出局"},
        { SourceType.GoodManWin,"好人阵营胜利"},
        { SourceType.WerewolfWin,"狼人阵营胜利"},
        { SourceType.ThirdPartyWin,"第三方胜利"},
    };


    /// <summary>
    /// Caches the platform's channel id on first read. A null or empty result is not kept, so
    /// PlatformUtilities.GetChannelID is called again on the next read.
    /// </summary>
    public static string ChannelID
    {
        get
        {
            if (string.IsNullOrEmpty(channelID))
            {
                return channelID = PlatformUtilities.GetChannelID();
            }
            else
            {
                return channelID;
            }
        }
    }

    /// <summary>
    /// A byte is never negative, so only the upper bound needs checking. Index 10 returns
    /// "WildChild", and 11 or more returns "Unknown".
    /// </summary>
    public static string GetRoleAssetsName(byte index)
    {
        if (index >= RoleAssetsNameString.Length)
        {
            return RoleAssetsNameString[0];
        }

        return RoleAssetsNameString[index];
    }

    /// <summary>
    /// Follows the same bounds rule as GetRoleAssetsName but returns the Chinese name, so index 4
    /// gives "预言家".
    /// </summary>
    public static string GetRoleName(byte index)
    {
        if (index >= RoleNameString.Length)
        {
            return RoleNameString[0];
        }

        return RoleNameString[index];
    }

    public static string ResourceWebSite { get; set; }

    /// <summary>
    /// The address is not cached. Each read repeats the file checks and, without an override file,
    /// up to three DNS attempts, so one read can take the lookup time plus up to 300 ms of sleeps.
    /// The fixed address is used only when both the file and DNS fail.
    /// </summary>
    public static IPAddress ServerIP
    {
        get
        {
            var fileIP = GetFileIP();
            if (fileIP != null)
            {
                Debug.Log("IP Mode=fileIP");
                return fileIP;
            }
            Debug.Log("IP Mode=RELEASE");
            return GetHostAddress() ?? IPAddress.Parse("203.0.113.54");
        }
    }

    private static IPAddress GetHostAddress()
    {
        // A non-empty ServerIP in LocalStorage replaces the default host name. It may be a host
        // name or a literal address, since Dns.GetHostAddresses accepts either.
        var url = string.IsNullOrEmpty(LocalStorage.ServerIP) ? "s.gameserver.example" : LocalStorage.ServerIP;
        Debug.Log("url=" + url);
        // Makes up to three attempts. An exception and an empty result both fall through to the
        // 100 ms sleep, which also runs after the third failure. DnsParse(true) is sent on the
        // first success, and DnsParse(false) is sent once after every attempt fails.
        for (int i = 0; i < 3; i++)
        {
            try
            {
                var addresses = Dns.GetHostAddresses(url);
                if (addresses != null && addresses.Length > 0)
                {
                    Debug.Log(url + "=> " + addresses[0]);
                    AnalyticCustom.DnsParse(true);
                    // Only the first address is used, so its address family follows the resolver's
                    // order.
                    return addresses[0];
                }
                Debug.Log(addresses == null ? "addresses is null" : "addresses.Length=" + addresses.Length);
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
            Debug.Log("i=" + (i + 1));
            Thread.Sleep(100);
        }
        AnalyticCustom.DnsParse(false);
        return null;
    }

    /// <summary>
    /// Tries three files in order: ip.txt in the working directory, then two external-storage
    /// paths. The first file that exists and whose trimmed text parses as an address wins. A read
    /// or parse error is swallowed and the next path is tried. When no file yields an address the
    /// method returns null, and ServerIP falls back to DNS.
    /// </summary>
    private static IPAddress GetFileIP()
    {
        var path = Directory.GetCurrentDirectory() + "\\ip.txt";
        if (File.Exists(path))
        {
            try
            {
                var addrString = File.ReadAllText(path);
                return IPAddress.Parse(addrString.Trim());
            }
            catch (System.Exception)
            {
            }
        }

        path = "/mnt/sdcard/ip.txt";
        if (File.Exists(path))
        {
            try
            {
                var addrString = File.ReadAllText(path);
                Debug.Log(addrString);
                return IPAddress.Parse(addrString.Trim());
            }
            catch (System.Exception)
            {
            }
        }
        path = "/storage/sdcard/ip.txt";
        if (File.Exists(path))
        {
            try
            {
                var addrString = File.ReadAllText(path);
                Debug.Log(addrString);
                return IPAddress.Parse(addrString.Trim());
            }
            catch (System.Exception)
            {
            }
        }
        return null;
    }

    public static int ServerPort
    {
        get
        {
            // A stored port of 0 falls back to 6060; any other stored value is used as is.
            return LocalStorage.ServerPort == 0 ? 6060 : LocalStorage.ServerPort;
        }
    }

    public static string GVoiceAppID { get; set; }

    public static string GVoiceAppKey { get; set; }

    public static string CompanyPhone { get; set; }

    public static string WechatPublic { get; set; }

    public static string PayUrl = "http://pay.gameserver.example:8080";

    public static string QQ { get; set; }

    public static string Email { get; set; }

    public static string DownloadUrl { get; set; }

    public static bool IsShowInviteGift { get; set; }
}
