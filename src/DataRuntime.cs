/*
 * Keeps the client's single TCP connection and its runtime game data as static state.
 * ConnectServer starts an asynchronous connect, and its callback, which can run on a thread-pool
 * thread, sets _status to ConnectOK and sends a BaseInfoMessage carrying the device info. A caller
 * polls OnSceneUpdate. In the ConnectOK state each poll checks the send/receive timeout, sends a
 * heartbeat if one is due and advances a two-step receive state machine by one step. Parsed
 * messages go to MessageManager first and then, by message id, to components registered through
 * AddObserver. Sending and receiving each reuse one fixed 40960-byte buffer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Client;
using Game.Client.Mono;
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;

/// <summary>
/// 负责所有的网络连接逻辑，和游戏运行时的数据
/// </summary>
internal static class DataRuntime
{
    /// <summary>
    /// Beginning means the connect has not completed yet. OnSceneUpdate picks what to do each poll
    /// from this value.
    /// </summary>
    public enum NetStatus { Beginning, ConnectOK, ConnectError }
    /// <summary>
    /// Written by ConnectCallBack, SendMessage, the timeout check and the receive path, and read on
    /// every OnSceneUpdate poll.
    /// </summary>
    public static NetStatus _status = NetStatus.Beginning;
    public static bool CanLogin = false;

    public static Socket _socket = null;
    public static int _sceneID = 0;
    public static readonly double WelcomeSceneWaitSeconds = 0;

    public static bool hasLogin = false;

    /// <summary>
    /// A heartbeat goes out once more than this many seconds have passed since the last send.
    /// Because heartbeats keep LastSendTime moving, a server that stops answering makes the
    /// send-minus-receive gap grow until it passes MAX_TIME_OUT.
    /// </summary>
    public const int HEART_FREQ = 5;

    /// <summary>可接受最大超时时间（秒）</summary>
    private const int MAX_TIME_OUT = 40;

	/// <summary>
	/// Read-once value: the getter hands back the stored string and clears it, so a second read
	/// returns empty until the setter is used again.
	/// </summary>
	public static string OpenUri
	{
		get {
			string uri = openUri;
			openUri = string.Empty;
			return uri;
		}
		set {
			openUri = value;
		}
	}
	private static string openUri = string.Empty;

    /// <summary>
    /// LastSendTime drives the heartbeat and LastReceiveTime the timeout. ConnectServer and
    /// ConnectCallBack reset both so a new connection starts with a zero gap.
    /// </summary>
    public static DateTime _startTime = DateTime.Now;
    public static DateTime LastSendTime = DateTime.Now;
    public static DateTime LastReceiveTime = DateTime.Now;

    public static int LoginCount { get; set; }

    public static int PayAmount { get; set; }

    public static string CurrentNotice { get; set; }

    public static LocationInfo Location { get; set; }

    /// <summary>
    /// 计算服务端现在的时间
    /// </summary>
    public static DateTime ServerTimeNow
    {
        // For example, a ServerTimeDiff of 1500 with a local time of 12:00:00.000 gives
        // 12:00:01.500. A negative difference moves the result earlier.
        get { return DateTime.Now.AddMilliseconds(ServerTimeDiff); }
    }

    // Socket读写数据缓存
    public static DataBuffer _writeBuffer = new DataBuffer(new byte[40960]);
    /// <summary>
    /// Holds one packet at a time, with the 4-byte length at offsets 0–3 and the body from offset
    /// 4. The length check in ReceiveMessage keeps a packet within this array.
    /// </summary>
    public static DataBuffer _readBuffer = new DataBuffer(new byte[40960]);
    /// <summary>
    /// Framing state: true means waiting for the 4-byte length prefix, false means waiting for the
    /// remaining _headLength - 4 body bytes.
    /// </summary>
    public static bool _readHeader = true;
    public static int _headLength = 0;

    public static UserData UserData = new UserData();
    public static Werewolf.ContinuePlayMessage ContinuePlayMessageCache = null;
    public static InviteInfoMessage InviteInfo = null;                              //当前记录的没有回复的邀请信息

    public static List<AchieveData> AchieveList = new List<AchieveData>();			//成就数据列表
    public static Dictionary<int, TitleData> TitleMap = new Dictionary<int, TitleData>();	
    public static Dictionary<int, byte> MyTitles = new Dictionary<int, byte>();

    public static Dictionary<int, RoomData> RoomMap = new Dictionary<int, RoomData>();		//房间类型集合
    public static Dictionary<int, TableData> tableMap = new Dictionary<int, TableData>();           //房间列表
    public static Dictionary<int, UserData> UserDataMap = new Dictionary<int, UserData>();          //用户数据集合(用于让玩家看到彼此间的信息的查询)
    public static Dictionary<int, VoiceServerData> VoiceServerMap = new Dictionary<int, VoiceServerData>();
    public static Dictionary<int, GoodsData> GoodsMap = new Dictionary<int, GoodsData>();		//商品列表
    public static Dictionary<int, PropData> PropMap = new Dictionary<int, PropData>();		//道具数据集合
    public static Dictionary<int, int> MyBagMap = new Dictionary<int, int>();                 //背包信息
    public static List<int> UserFavoriteList = new List<int>();                               //关注的人的id集合

    public static int ContinueCheckInDay = 0;
    public static List<Dictionary<int, int>> CheckedInPrize = new List<Dictionary<int, int>>();     //连续的签到天数和奖励
    /// <summary>与服务器的时差（毫秒）</summary>
    public static double ServerTimeDiff = 0;


    public static string ShareLink_Table
    {
        // Appends the query key and the current table id passed through Utilities.EncryptWithURL,
        // so the link changes whenever RoomManager.TableID does.
        get { return shareLink_table + "?" + AppConfig.URI_TABLEID_KEY + "=" + Utilities.EncryptWithURL(RoomManager.TableID.ToString()); }
        set { shareLink_table = value; }
    }
    public static string ShareTitle_Table
    {
        get { return ReplacePlaceHolder(shareTitle_Table); }
        set { shareTitle_Table = value; }
    }
    public static string ShareContent_Table
    {
        get { return ReplacePlaceHolder(shareContent_Table); }
        set { shareContent_Table = value; }
    }

    public static string ShareLink_Invite
    {
        // Unlike the table link, the user id is appended as plain text.
        get { return shareLink_Invite + "?" + AppConfig.URI_INVITE_USER_ID_KEY + "=" + UserData._id; }
        set { shareLink_Invite = value; }
    }
    public static string ShareTitle_Invite
    {
        get { return ReplacePlaceHolder(shareTitle_Invite); }
        set { shareTitle_Invite = value; }
    }
    public static string ShareContent_Invite
    {
        get { return ReplacePlaceHolder(shareContent_Invite); }
        set { shareContent_Invite = value; }
    }

    public static string InviteGift_Description
    {
        get { return ReplacePlaceHolder(inviteGift_Description); }
        set { inviteGift_Description = value; }
    }

    private static string shareLink_table = string.Empty;
    private static string shareTitle_Table = string.Empty;
    private static string shareContent_Table = string.Empty;
    private static string shareLink_Invite = string.Empty;
    private static string shareTitle_Invite = string.Empty;
    private static string shareContent_Invite = string.Empty;
    private static string inviteGift_Description = string.Empty;

    /// <summary>
    /// Fills five tokens from the current room and user. {tablename} becomes empty when the current
    /// table id has no entry in tableMap. The template must be non-null, since Replace is called on
    /// it directly.
    /// </summary>
    private static string ReplacePlaceHolder(string str)
    {
        return str.Replace("{role}", RoomManager.PlayerRole)
            .Replace("{userid}", UserData._id.ToString())
            .Replace("{tablename}", tableMap.ContainsKey(RoomManager.TableID) ? tableMap[RoomManager.TableID]._name : string.Empty)
            .Replace("{tableid}", RoomManager.TableID.ToString())
            .Replace("{username}", UserData._nickname);
    }

    // 断线后尝试重连次数
    public static byte ReConnectCount = 0;
    public static DateTime _lastUpdateTime;

    /// <summary>
    /// 在_socket.Connect连接的时候，会出现
    /// ”无法连接到服务器“的Exception，连接超时在15秒左右。造成卡顿。
    /// 所以尝试把连接服务器放在一个线程里，这样就不卡了。
    /// </summary>
    public static NetStatus OnSceneUpdate()
    {
        // Beginning does nothing and returns Beginning. ConnectOK runs one network tick.
        // ConnectError only logs. An exception returns ConnectError to the caller but leaves
        // _status unchanged.
        try
        {
            switch (_status)
            {
                case NetStatus.Beginning:
                    break;

                case NetStatus.ConnectOK:
                    OnConnectOK();
                    return NetStatus.ConnectOK;
                case NetStatus.ConnectError:
                    Debug.LogWarning("Fail to connect server");
                    return NetStatus.ConnectError;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return NetStatus.ConnectError;
        }
        return NetStatus.Beginning;
    }

    /// <summary>
    /// 连接Login服务器成功后的逻辑
    /// </summary>
    public static void OnConnectOK()
    {
        // If the last receive was at 0 s and heartbeats keep going out, the first send after 40 s
        // makes the gap exceed 40. That sets ConnectError and restamps both times.
        if (LastSendTime.Subtract(LastReceiveTime).TotalSeconds > MAX_TIME_OUT)
        {
            Debug.LogWarning("Server Time out");
            _status = NetStatus.ConnectError;
            LastReceiveTime = DateTime.Now;
            LastSendTime = DateTime.Now;
            return;
        }

        // Each call runs one receive step, either the header or the body, so a packet needs at
        // least two polls to arrive.
        SendHeartMessage();
        ReceiveMessage();
        _lastUpdateTime = DateTime.Now;
    }

    public static void ConnectServer()
    {
        try
        {
            Debug.Log("******Begin connect server");

            IPAddress ip = AppConfig.ServerIP;
            int port = AppConfig.ServerPort;
            _socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            LastReceiveTime = DateTime.Now;
            LastSendTime = DateTime.Now;
            Debug.LogFormat("ServerIP={0}, ServerPort={1}, AddressFamily={2}", ip, port, ip.AddressFamily);
            // Returns at once. _status stays Beginning until ConnectCallBack decides the outcome.
            _socket.BeginConnect(ip, port, new AsyncCallback(ConnectCallBack), null);
        }
        catch (SocketException ex)
        {
            _status = NetStatus.ConnectError;
            Debug.LogError("服务器连接失败：" + ex.Message);
        }
    }
    private static void ConnectCallBack(IAsyncResult ar)
    {

        // Success is judged only by _socket.Connected. The BaseInfoMessage sent here is the first
        // message on every new connection.
        if (_socket.Connected)
        {
            LastReceiveTime = DateTime.Now;
            LastSendTime = DateTime.Now;
            // Makes framing on the new connection start at a packet boundary.
            _readHeader = true;
            _status = NetStatus.ConnectOK;
            ReConnectCount = 0;
            Debug.Log("******Connect server OK");
            BaseInfoMessage msg = new BaseInfoMessage(string.Empty);
            msg._baseInfo = LocalStorage.DeviceInfo;
            SendMessage(msg);
            Debug.LogFormat("Send BaseInfoMessage. _baseInfo={0}", msg._baseInfo);
        }
        else
        {
            _status = NetStatus.ConnectError;
        }
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="msg"></param>
    public static void SendMessage(IMessage msg)
    {
        try
        {
            // A null message or a missing or unconnected socket drops the send silently, and
            // LastSendTime is left as it was.
            if (msg != null && _socket != null && _socket.Connected)
            {
                LastSendTime = DateTime.Now;
                // Rewinds the shared buffer, serialises the message into it and sends exactly
                // Tell() bytes with a blocking Send, so a whole message has to fit in 40960 bytes.
                _writeBuffer.Seek(0);
                msg.WriteToBuffer(_writeBuffer);
                _socket.Send(_writeBuffer.GetBuffer(), _writeBuffer.Tell(), SocketFlags.None);
                if (msg._header._id != (int)MessageID.Heart)
                {
                    Debug.Log("--------Send " + msg.GetType() + ", Time=" + DateTime.Now.ToString("yyyyMMdd-HH:mm:ss.FFF"));
                }
            }
        }
        catch (SocketException)
        {
            // A SocketException only flips the status. Any other exception type propagates to the
            // caller.
            _status = NetStatus.ConnectError;
        }
    }

    //心跳计时
    public static void SendHeartMessage()
    {
        DateTime now = DateTime.Now;
        // For example, a last send at 10.0 s and now at 15.2 s gives 5.2 > 5, so a heartbeat is
        // sent. Exactly 5.0 is not enough.
        if ((now - LastSendTime).TotalSeconds > HEART_FREQ)
        {
            LastSendTime = DateTime.Now;
            SendMessage(new HeartMessage());
        }
    }

	/*
	*	接收读取操作包
	*/
	private static void ReceiveMessage()
	{
		try 
		{
			if (_readHeader) 
			{
				// The length prefix counts itself, so the body is _headLength - 4 bytes. For
				// example, 20 means waiting for 16 more bytes, which are read into offsets 4–19.
				if (_socket.Available >= 4) 
				{ // 包头信息(包长度）
					_readHeader = false;
					_socket.Receive(_readBuffer.GetBuffer(), 0, 4, SocketFlags.None); 
					_readBuffer.Seek (0);
					_headLength = _readBuffer.ReadInt ();
					// Rejects negative lengths, lengths of 1 to 3 and lengths larger than the
					// buffer by setting ConnectError. A length of 0 passes and makes the next step
					// a no-op that just resets to header mode.
					if (_headLength < 0 || (_headLength > 0 && _headLength < 4) || _headLength > _readBuffer.GetBuffer().Length)
					{
						Debug.LogWarningFormat("Invalid packet length: {0}", _headLength);
						_readHeader = true;
						_headLength = 0;
						_status = NetStatus.ConnectError;
						return;
					}
				}
			} 
			else 
			{
				// With _headLength 0 the threshold is -4, so this is always true.
				if (_socket.Available >= (_headLength - 4)) 
				{ // 包体信息
					_readHeader = true;		// 读取完毕，重置读取状态将会读取下一个包信息
					if (_headLength > 0) 
					{
						_socket.Receive (_readBuffer.GetBuffer(), 4, _headLength - 4, SocketFlags.None);
						// Rewinds so the parser sees the header and body from offset 0.
						_readBuffer.Seek (0);
						IMessage msg = MessageFactory.ParseMessage(_readBuffer);
						if (msg != null) {
                            // Only messages that parse refresh LastReceiveTime, so unknown packets
                            // do not hold off the timeout.
                            LastReceiveTime = DateTime.Now;
                            MessageManager.OnMessage(msg);
                            PostNotification(msg);
						} else {
							// The header is read again here only to log the id of the message the
							// factory could not parse.
							_readBuffer.Seek (0);
							MessageHeader header = new MessageHeader (_readBuffer);
							Debug.LogWarningFormat("null, head_id={0}", header._id);
						}
					}
				}
			}
		} 
		catch(Exception ex) 
		{ 
			// Logs and swallows the exception without changing _status.
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Maps an int message id to a List&lt;Component&gt;. The Hashtable indexer returns null for a
	/// missing key, and AddObserver relies on that to create lists lazily.
	/// </summary>
	private static Hashtable _notifications = new Hashtable();
    public static void AddObserver(Component observer, int msgId)
    {
        int key = msgId;
        if (_notifications[key] == null)
        {
            _notifications[key] = new List<Component>();
        }
        List<Component> observerList = _notifications[key] as List<Component>;
        // The same component registered twice for one id is stored once.
        if (!observerList.Contains(observer))
        {
            observerList.Add(observer);
        }
    }
    public static void AddObserver(Component observer, MessageID msgId)
    {
        int key = (int)msgId;
        if (_notifications[key] == null)
        {
            _notifications[key] = new List<Component>();
        }
        List<Component> observerList = _notifications[key] as List<Component>;
        if (!observerList.Contains(observer))
        {
            observerList.Add(observer);
        }
    }
    public static void RemoveObserver(Component observer, MessageID msgId)
    {
        int key = (int)msgId;
        List<Component> observerList = _notifications[key] as List<Component>;
        if (observerList != null)
        {
            if (observerList.Contains(observer))
            {
                observerList.Remove(observer);
            }
            // An emptied list is dropped, so PostNotification then logs that the id was not found.
            if (observerList.Count == 0)
            {
                _notifications.Remove(key);
            }
        }
    }

    /// <summary>发送服务器数据消息</summary>
    private static void PostNotification(IMessage msg)
    {
		if (_notifications == null) {
			Debug.Log ("_notifications is null ");
			return;
		}
		if (msg == null) {
			Debug.Log ("msg is null ");
			return;
		}
        // Heartbeats still reach MessageManager.OnMessage but never reach observers.
        if (msg._header._id == (int)MessageID.Heart)
        {
            return;
        }
        List<Component> observerList = _notifications[msg._header._id] as List<Component>;
        if (observerList == null)
        {
            Debug.Log("在PostNotification的通知列表中未找到: " + msg._header._id);
            return;
        }
        List<Component> removeList = new List<Component>();
        // Loops over a copy, so observers that register or unregister inside OnMessage do not
        // disturb the iteration.
        foreach (Component component in observerList.ToArray())
        {
            // Unity's bool conversion is false for destroyed components. These are collected and
            // removed only after the loop.
            if (!component)
            {
                removeList.Add(component);
                continue;
            }
            // Unity calls OnMessage on every script of the component's GameObject that has one,
            // and skips the rest without error because of DontRequireReceiver.
            component.SendMessage("OnMessage", msg, SendMessageOptions.DontRequireReceiver);
        }
        foreach (Component component in removeList)
        {
            observerList.Remove(component);
        }
    }
}
