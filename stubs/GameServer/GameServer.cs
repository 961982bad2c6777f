// Stand-in for the game server and its voice server: answers the client's messages with the project's own
// message classes, keeps the world of world.json plus the users and tables made while it runs, and takes
// console commands (push, end). No werewolf rules: stages and results come from the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Werewolf;

public class GameServer
{
    public class Conn
    {
        public Socket socket;
        public bool voice;
        public User user;
        public int voiceTable;
        public DataBuffer buffer = new DataBuffer(new byte[65536]);
    }

    readonly int port;
    readonly bool gcloud; // Tencent's GCloud voice (world.json's app id and key) instead of its own voice server
    readonly object world = new object();
    readonly World w;
    readonly Dictionary<int, User> users = new Dictionary<int, User>();
    readonly Dictionary<string, User> byCode = new Dictionary<string, User>();
    readonly Dictionary<int, Table> tables = new Dictionary<int, Table>();
    readonly List<Conn> conns = new List<Conn>();
    readonly Random random = new Random();
    TcpListener gameListener, voiceListener;
    Timer timer;
    int nextUser = 10001, nextTable = 1001, nextFeedback = 1;

    public GameServer(int port, bool gcloud = false)
    {
        this.port = port;
        this.gcloud = gcloud;
        w = World.Load(Path.Combine(AppContext.BaseDirectory, "world.json"));
        if (!gcloud) w.config._tencentVoiceAppId = w.config._tencentVoiceAppKey = string.Empty;
    }

    public void Start()
    {
        gameListener = new TcpListener(IPAddress.Loopback, port);
        voiceListener = new TcpListener(IPAddress.Loopback, port + 1);
        gameListener.Start();
        voiceListener.Start();
        new Thread(() => AcceptLoop(gameListener, false)) { IsBackground = true }.Start();
        new Thread(() => AcceptLoop(voiceListener, true)) { IsBackground = true }.Start();
        timer = new Timer(_ => { lock (world) MicTick(); }, null, 1000, 1000);
    }

    public void Stop()
    {
        timer.Dispose();
        gameListener.Stop();
        voiceListener.Stop();
        lock (world)
            foreach (Conn c in conns.ToList())
                c.socket.Close();
    }

    static void Log(string line) { System.Console.WriteLine(line); }

    #region network

    void AcceptLoop(TcpListener listener, bool voice)
    {
        try
        {
            while (true)
            {
                Conn c = new Conn { socket = listener.AcceptSocket(), voice = voice };
                lock (world) conns.Add(c);
                new Thread(() => ReadLoop(c)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (InvalidOperationException) { } // stopped before this thread first accepted
    }

    void ReadLoop(Conn c)
    {
        DataBuffer buffer = new DataBuffer(new byte[65536]);
        try
        {
            while (ReadFull(c.socket, buffer.GetBuffer(), 0, 4))
            {
                buffer.Seek(0);
                int length = buffer.ReadInt();
                if (length < 8 || length > buffer.GetBuffer().Length || !ReadFull(c.socket, buffer.GetBuffer(), 4, length - 4))
                    break;
                buffer.Seek(0);
                IMessage m = MessageFactory.ParseMessage(buffer);
                lock (world)
                {
                    if (m == null) { Log(string.Format("<- {0} unknown message", Who(c))); continue; }
                    if (m._header._id != (int)MessageID.Heart && m._header._id != (int)MessageID.VoiceServer_Data)
                        Log(string.Format("<- {0} {1}", Who(c), m.GetType().Name));
                    try
                    {
                        if (c.voice) OnVoice(c, m); else OnMessage(c, m);
                    }
                    catch (Exception e) { Log("error: " + e); }
                }
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        lock (world) Drop(c);
    }

    static bool ReadFull(Socket s, byte[] bytes, int offset, int count)
    {
        while (count > 0)
        {
            int n = s.Receive(bytes, offset, count, SocketFlags.None);
            if (n <= 0) return false;
            offset += n;
            count -= n;
        }
        return true;
    }

    void Drop(Conn c)
    {
        conns.Remove(c);
        c.socket.Close();
        User u = c.user;
        if (u != null && u.conn == c)
        {
            u.conn = null;
            Leave(u, -1);
        }
    }

    static string Who(Conn c)
    {
        return c.user != null ? c.user.Id.ToString() : (c.voice ? "voice" : "new");
    }

    void Send(Conn c, IMessage m)
    {
        if (c == null) return;
        try
        {
            lock (c)
            {
                c.buffer.Seek(0);
                m.WriteToBuffer(c.buffer);
                c.socket.Send(c.buffer.GetBuffer(), 0, c.buffer.Tell(), SocketFlags.None);
            }
            if (m._header._id != (int)MessageID.Heart && m._header._id != (int)MessageID.VoiceServer_Data)
                Log(string.Format("-> {0} {1}", Who(c), m.GetType().Name));
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    void Send(User u, IMessage m) { if (u != null) Send(u.conn, m); }

    void ToTable(Table t, IMessage m, User except = null)
    {
        foreach (User o in t.members.ToList())
            if (o != except) Send(o, m);
    }

    void Toast(User u, string text)
    {
        Send(u, new NotifyMessage { MessageType = 5, MessageString = text });
    }

    #endregion

    #region game port

    void OnMessage(Conn c, IMessage msg)
    {
        switch (msg)
        {
            case BaseInfoMessage _:
                w.config._serverTime = DateTime.Now;
                w.config._serverIP = "127.0.0.1";
                w.config._serverPort = port;
                Send(c, w.config);
                return;
            case HeartMessage _:
                Send(c, new HeartMessage());
                return;
            case LoginMessage _:
                Login(c, NewUser());
                return;
            case ThirdPartyLoginMessage m:
                if (string.IsNullOrWhiteSpace(m._code))
                {
                    Send(c, new ThirdPartyLoginMessage { _type = m._type, _result = 1 });
                    return;
                }
                string key = m._type + ":" + m._code;
                if (!byCode.ContainsKey(key)) byCode[key] = NewUser();
                Login(c, byCode[key]);
                return;
        }
        User u = c.user;
        if (u == null) return;
        Table t = u.table;
        switch (msg)
        {
            case TablesMessage m:
                short size = m._pageSize > 0 ? m._pageSize : (short)40, page = Math.Max((short)1, m._pageNumber);
                Send(u, new TablesMessage
                {
                    _roomId = m._roomId, _pageSize = size, _pageNumber = page,
                    _tables = tables.Values.Where(x => x.data._roomId == m._roomId).OrderBy(x => x.Id)
                        .Skip((page - 1) * size).Take(size).Select(x => x.data).ToList()
                });
                break;
            case CreateTableMessage m: CreateTable(u, m); break;
            case JoinGameByShareMessage m: Join(u, Find(m._tableId), new JoinGameByShareMessage()); break;
            case JoinGameMessage m:
                if (m._tableId > 0) Join(u, Find(m._tableId), new JoinGameMessage());
                else Leave(u, m._tableId);
                break;
            case FollowMessage m:
                Send(u, m);
                if (users.ContainsKey(m._userId) && users[m._userId].table != null)
                    Join(u, users[m._userId].table, new JoinGameMessage());
                break;
            case SitMessage m: if (t != null) Sit(u, t, m._chairId); break;
            case StandMessage _:
                if (t != null && !t.playing && t.ChairOf(u) >= 0)
                {
                    Stand(u, t, t.ChairOf(u));
                    SitCounts(t);
                }
                break;
            case ReadyMessage _: if (t != null) Ready(u, t); break;
            case ChatMessage m: if (t != null) ToTable(t, m, u); break;
            case GameActionMessage m:
                if (t != null)
                {
                    Track(t, m);
                    Relay(t, u, m);
                }
                break;
            case InteractionMessage m: Interaction(u, m); break;
            case MicrophoneActionMessage m:
                if (t == null) break;
                int was = t.mic.Count > 0 ? t.mic[0] : 0;
                if (m._action == 1 && !t.mic.Contains(u.Id)) t.mic.Add(u.Id);
                if (m._action == 0) t.mic.Remove(u.Id);
                if (t.mic.Count > 0 && t.mic[0] != was) t.micStart = DateTime.Now;
                MicSequence(t);
                break;
            case UsersInfoRequestMessage m:
                Send(u, new UsersInfoResponseMessage { _usersId = m._usersId.Where(users.ContainsKey).Select(x => users[x].data).ToList() });
                break;
            case UpdateNickNameMessage m:
                if (u.bag.ContainsKey(MyPropUpdateMessage.PropID_UpdateNameCard)) Award(u, MyPropUpdateMessage.PropID_UpdateNameCard, -1);
                u.data._nickname = m._newNickName;
                m._userId = u.Id;
                Send(u, m);
                break;
            case UpdateSexMessage m: u.data._sex = m._newUserSex; m._userId = u.Id; Send(u, m); break;
            case UpdateHeadImageMessage m: u.data._headImageIndex = m._newPropId; m._userId = u.Id; Send(u, m); break;
            case UpdateSkinMessage m: u.data._skinIndex = m._newPropId; m._userId = u.Id; Send(u, m); break;
            case UpdateTitleMessage m: u.data._titleIndex = m._newTitle; m._userId = u.Id; Send(u, m); break;
            case UserFavoriteMessage m: Favorite(u, m); break;
            case UserFansInfoMessage m:
                byte fansSize = m._pageSize > 0 ? m._pageSize : (byte)20;
                m._pageNo = Math.Max((short)1, m._pageNo);
                m._usersId = users.Values.Where(x => x.favorites.Contains(u.Id)).OrderBy(x => x.Id)
                    .Skip((m._pageNo - 1) * fansSize).Take(fansSize).Select(x => x.data).ToList();
                Send(u, m);
                break;
            case GoodsBuyMessage m:
                GoodsData g = w.goods.Find(x => x._id == m._goodsId);
                int count = Math.Max((short)1, m._count);
                if (g == null || g._priceType == 0 || !Pay(u, g._priceType == 2, g._price * count))
                {
                    Toast(u, "购买失败");
                    break;
                }
                Award(u, g._id, count);
                Send(u, m);
                break;
            case MyPropUseMessage m:
                int have;
                u.bag.TryGetValue(m._propId, out have);
                if (have > 0) Award(u, m._propId, -Math.Min(have, Math.Max((short)1, m._count)));
                break;
            case SignMessage _: Sign(u); break;
            case FeedbackMessage m: Feedback(u, m); break;
            case InviteSetMessage m:
                User inviter = users.ContainsKey(m._myInvitationUserId) ? users[m._myInvitationUserId] : null;
                if (u.invite._myInvitationUserId == 0 && inviter != null && inviter != u)
                {
                    u.invite._myInvitationUserId = inviter.Id;
                    inviter.invite._inviteCount++;
                    inviter.invite._awardDiamond += w.inviteDiamond;
                    inviter.invite._awardVIP += w.inviteVipDays;
                    Send(inviter, inviter.invite);
                    Send(u, new UsersInfoMessage { _UserData = inviter.data });
                }
                Send(u, u.invite);
                break;
            case BeInvitedAwardMessage _:
                if (u.invite._myInvitationUserId >= 10000 && u.invite._invitedAward == 0)
                {
                    u.invite._invitedAward = 1;
                    Award(u, MyPropUpdateMessage.PropID_Diamond, w.invitedDiamond);
                }
                Send(u, u.invite);
                break;
            case InviteAwardMessage _:
                if (u.invite._awardDiamond > 0) Award(u, MyPropUpdateMessage.PropID_Diamond, u.invite._awardDiamond);
                if (u.invite._awardVIP > 0) Award(u, MyPropUpdateMessage.PropID_VipTime, u.invite._awardVIP);
                u.invite._awardedDiamond += u.invite._awardDiamond;
                u.invite._awardedVIP += u.invite._awardVIP;
                u.invite._awardDiamond = u.invite._awardVIP = 0;
                Send(u, u.invite);
                break;
        }
    }

    User NewUser()
    {
        int id = nextUser++;
        UserData d = w.newUser;
        User u = new User
        {
            data = new UserData
            {
                _id = id, _nickname = "玩家" + id, _sex = d._sex, _money = d._money, _diamond = d._diamond,
                _headImageIndex = d._headImageIndex, _skinIndex = d._skinIndex, _titleIndex = d._titleIndex
            },
            bag = new Dictionary<int, int>(w.newUserBag),
            titles = new Dictionary<int, byte>(w.newUserTitles),
        };
        users[id] = u;
        return u;
    }

    void Login(Conn c, User u)
    {
        if (u.conn != null && u.conn != c) u.conn.user = null;
        c.user = u;
        u.conn = c;
        u.loginTimes++;
        Send(u, new LoginInfoMessage(u.data, SignedDays(u)) { _loginTimes = u.loginTimes });
        Send(u, new RoomsMessage { _rooms = w.rooms });
        Send(u, new PropsListMessage { _props = w.props.ToDictionary(x => x._id) });
        Send(u, new GoodsListMessage(w.goods));
        Send(u, new AllTitlesMessage { _allAchieves = w.achieves });
        Send(u, new MyTitlesMessage { _myTitles = u.titles });
        Send(u, new MyPropsListMessage { _props = u.bag });
        Send(u, new UserFavoriteListMessage { _users = u.favorites.ToList() });
        VoiceServersMessage voice = new VoiceServersMessage();
        if (!gcloud) voice._servers.Add(new VoiceServerData { _id = 1, _ip = "127.0.0.1", _port = port + 1 });
        Send(u, voice);
        Send(u, new NotifyMessage { MessageType = (byte)NotifyMessage.TYPE.SYSTEM_MSG, MessageString = w.notice });
        Send(u, u.invite);
        Table t = tables.Values.FirstOrDefault(x => x.playing && x.game._users.Contains(u.Id));
        if (t != null) ContinuePlay(u, t);
    }

    // days signed in a row: negative when today is signed already
    int SignedDays(User u)
    {
        if (u.lastSign == DateTime.Today) return -u.signDays;
        return u.lastSign == DateTime.Today.AddDays(-1) ? u.signDays % 7 : 0;
    }

    void Sign(User u)
    {
        int days = SignedDays(u);
        if (days >= 0)
        {
            u.signDays = days + 1;
            u.lastSign = DateTime.Today;
            List<Dictionary<int, int>> awards = w.config.parseTheAward();
            if (awards.Count >= u.signDays)
                foreach (var award in awards[u.signDays - 1])
                    Award(u, award.Key, award.Value);
        }
        Send(u, new SignMessage { _continueDays = days >= 0 ? -u.signDays : 0 });
    }

    void Feedback(User u, FeedbackMessage m)
    {
        List<FeedbackData> answer = new List<FeedbackData>();
        foreach (FeedbackData d in m._data)
        {
            FeedbackData mine = new FeedbackData { _id = nextFeedback++, _content = d._content, _time = DateTime.Now };
            answer.Add(mine);
            answer.Add(new FeedbackData { _id = nextFeedback++, _replyId = mine._id, _content = w.feedbackReply, _time = DateTime.Now });
        }
        u.feedbacks.AddRange(answer);
        if (m._data.Count == 0) answer = u.feedbacks.Where(x => x._id > m._feedbackId).ToList();
        Send(u, new FeedbackMessage { _userId = u.Id, _feedbackId = m._feedbackId, _data = answer });
    }

    void Favorite(User u, UserFavoriteMessage m)
    {
        User to = users.ContainsKey(m._toUserId) ? users[m._toUserId] : null;
        if (to == null || to == u) m._action = 0;
        else if (m._action == 1 && !u.favorites.Contains(to.Id)) { u.favorites.Add(to.Id); to.data._fansCount++; }
        else if (m._action == 2 && u.favorites.Remove(to.Id)) to.data._fansCount--;
        else m._action = 0;
        m._fromUserId = u.Id;
        Send(u, m);
    }

    // gold (true) or diamonds (false)
    bool Pay(User u, bool gold, int price)
    {
        if ((gold ? u.data._money : u.data._diamond) < price) return false;
        if (price > 0) Award(u, gold ? MyPropUpdateMessage.PropID_GoldCoin : MyPropUpdateMessage.PropID_Diamond, -price);
        return true;
    }

    // adds count (may be negative) of a prop, gold (-1), diamonds (-2), experience (-3), glamour (-4) or VIP days (-5)
    void Award(User u, int propId, int count)
    {
        UserData d = u.data;
        int real;
        if (propId == MyPropUpdateMessage.PropID_GoldCoin) real = d._money += count;
        else if (propId == MyPropUpdateMessage.PropID_Diamond) real = d._diamond += count;
        else if (propId == MyPropUpdateMessage.PropID_Exp) real = d._experience += count;
        else if (propId == MyPropUpdateMessage.PropID_Glamour) real = d._glamour += count;
        else if (propId == MyPropUpdateMessage.PropID_VipTime)
        {
            d._vipDueTime = (d._vipDueTime > DateTime.Now ? d._vipDueTime : DateTime.Now).AddDays(count);
            real = (int)(d._vipDueTime - DateTime.Now).TotalSeconds;
        }
        else if (!w.props.Exists(x => x._id == propId)) return;
        else
        {
            int have;
            u.bag.TryGetValue(propId, out have);
            real = have + count;
            if (real > 0) u.bag[propId] = real; else u.bag.Remove(propId);
        }
        Send(u, new MyPropUpdateMessage(propId, count, real));
    }

    void Interaction(User u, InteractionMessage m)
    {
        GoodsData g = w.goods.Find(x => x._id == m._propId);
        int count = Math.Max((short)1, m._count);
        if (g != null && !Pay(u, g._priceType != 1, g._price * count)) return;
        m._from = u.Id;
        if (users.ContainsKey(m._to)) Award(users[m._to], MyPropUpdateMessage.PropID_Glamour, count);
        if (u.table != null) ToTable(u.table, m);
        else
        {
            Send(u, m);
            if (users.ContainsKey(m._to) && users[m._to] != u) Send(users[m._to], m);
        }
    }

    #endregion

    #region tables

    Table Find(int id)
    {
        return tables.ContainsKey(id) ? tables[id] : null;
    }

    void CreateTable(User u, CreateTableMessage m)
    {
        RoomData room = w.rooms.Find(x => x._id == m._roomId);
        TableData d = null;
        if (room != null && room._type == 0)
        {
            d = m._tableData;
            TableConfig s = w.userDefined;
            if (d._secondsSpeak == 0) d._secondsSpeak = s.speak;
            d._secondsNight = s.night;
            d._secondsDaylight = s.daylight;
            d._secondsWerewolf = s.werewolf;
        }
        else if (room != null)
        {
            TableTypeData type = room._tableTypes.Find(x => x._id == m._roomTypeId);
            TableConfig s = w.tableConfigs.Find(x => x.id == m._roomTypeId);
            if (type != null && s != null && !Pay(u, type._priceType == 0, type._price))
                Toast(u, type._priceType == 0 ? "您的金币不足" : "您的钻石不足");
            else if (type != null && s != null)
                d = new TableData
                {
                    _name = type._name, _config = WerewolfConfig.GetTheConfig(s.villagers, s.werewolves, s.roles),
                    _secondsSpeak = s.speak, _secondsNight = s.night, _secondsDaylight = s.daylight, _secondsWerewolf = s.werewolf
                };
        }
        if (d == null || new WerewolfConfig(d._config).UserCount == 0)
        {
            m._tableData = new TableData();
            Send(u, m);
            return;
        }
        d._id = nextTable++;
        d._roomId = room._id;
        d._password = d._password ?? string.Empty;
        d._name = d._name ?? string.Empty;
        d._sitCount = 0;
        d._stage = 0;
        Table t = new Table(d);
        tables[d._id] = t;
        m._tableData = d;
        Send(u, m);
        Join(u, t, new JoinGameMessage());
    }

    void Join(User u, Table t, TableMessageBase fail)
    {
        int chair = t == null || t.playing ? -1 : Array.IndexOf(t.seats, 0);
        if (chair < 0)
        {
            fail._userId = u.Id;
            fail._tableId = -1;
            Send(u, fail);
            return;
        }
        if (u.table != null) Leave(u, -1);
        Send(u, new TablesMessage { _roomId = -1, _tables = { t.data } });
        foreach (User o in t.members)
        {
            Send(u, new UsersInfoMessage { _UserData = o.data });
            Send(o, new UsersInfoMessage { _UserData = u.data });
        }
        t.seats[chair] = u.Id;
        t.ready[chair] = false;
        t.members.Add(u);
        u.table = t;
        ToTable(t, new JoinGameMessage { _userId = u.Id, _tableId = t.Id, _chairId = (short)chair });
        for (short i = 0; i < t.seats.Length; i++)
        {
            if (t.seats[i] == 0) continue;
            Send(u, new SitMessage(t.seats[i], t.Id, i));
            if (t.ready[i]) Send(u, new ReadyMessage { _userId = t.seats[i], _tableId = t.Id, _chairId = i });
        }
        if (t.mic.Count > 0) MicSequence(t);
        SitCounts(t);
    }

    // tableId -1: left (or lost) before or during the game, -2: escaped from a game
    void Leave(User u, int tableId)
    {
        Table t = u.table;
        if (t == null) return;
        int chair = t.ChairOf(u);
        ToTable(t, new JoinGameMessage { _userId = u.Id, _tableId = Math.Min(tableId, -1), _chairId = (short)chair });
        t.members.Remove(u);
        u.table = null;
        if (chair >= 0 && t.playing)
        {
            if (tableId == -2) t.game._status[chair].Escape = true;
            else t.game._status[chair].Offline = true;
        }
        else if (chair >= 0)
        {
            t.seats[chair] = 0;
            t.ready[chair] = false;
        }
        if (t.mic.Remove(u.Id))
        {
            t.micStart = DateTime.Now;
            MicSequence(t);
        }
        if (t.members.Count == 0 && !t.playing) tables.Remove(t.Id);
        SitCounts(t);
    }

    void SitCounts(Table t)
    {
        t.data._sitCount = t.seats.Count(x => x != 0);
        TablesDataUpdateMessage m = new TablesDataUpdateMessage();
        m._userCount[t.Id] = tables.ContainsKey(t.Id) ? t.data._sitCount : 0;
        foreach (User o in users.Values)
            if (o.conn != null) Send(o, m);
    }

    void Sit(User u, Table t, short to)
    {
        int old = t.ChairOf(u);
        if (t.playing || to < 0 || to >= t.seats.Length || t.seats[to] != 0)
        {
            if (old >= 0) Send(u, new SitMessage(u.Id, t.Id, (short)old));
            return;
        }
        if (old >= 0) Stand(u, t, old);
        t.seats[to] = u.Id;
        ToTable(t, new SitMessage(u.Id, t.Id, to));
        SitCounts(t);
    }

    void Stand(User u, Table t, int chair)
    {
        t.seats[chair] = 0;
        t.ready[chair] = false;
        ToTable(t, new StandMessage { _userId = u.Id, _tableId = t.Id, _chairId = (short)chair });
    }

    void Ready(User u, Table t)
    {
        int chair = t.ChairOf(u);
        if (chair < 0 || t.playing) return;
        t.ready[chair] = true;
        ToTable(t, new ReadyMessage { _userId = u.Id, _tableId = t.Id, _chairId = (short)chair });
        if (t.ready.All(x => x)) StartGame(t);
    }

    void StartGame(Table t)
    {
        int n = t.seats.Length;
        List<Role> cards = t.config.GetAllCards().OrderBy(x => random.Next()).ToList();
        t.playing = true;
        t.innings++;
        t.roles = cards.Take(n).ToList();
        t.left = cards.Skip(n).ToList();
        t.thief = (byte)t.roles.IndexOf(Role.Thief);
        t.game = new WerewolfClientData
        {
            _roomId = t.data._roomId, _tableId = t.Id, _users = t.seats.ToList(), _currentChairId = -1,
            _stage = (short)Stage.Deal, _inningId = t.Id + "-" + t.innings,
            _status = t.roles.Select(r => new Status { BeWerewolf = r == Role.Werewolf }).ToList()
        };
        t.data._stage = (short)Stage.Deal;
        t.mic.Clear();
        t.held.Clear();
        ToTable(t, new StartGameMessage { _roomId = t.data._roomId, _tableId = t.Id, _status = StartGameMessage.Status.BeginGame, _inningId = t.game._inningId });
        foreach (User o in t.members.ToList())
        {
            int chair = t.ChairOf(o);
            if (chair < 0) continue;
            for (int i = 0; i < n; i++)
                if (i == chair || t.roles[chair] == Role.Werewolf && t.roles[i] == Role.Werewolf)
                    Send(o, new GameActionMessage { _stage = (short)Stage.Deal, _action = (byte)GameAction.Deal, _to0 = (byte)i, _to1 = (byte)t.roles[i] });
        }
        Log(string.Format("table {0} starts {1}: {2}; left: {3}", t.Id, t.game._inningId,
            string.Join(", ", t.roles.Select((r, i) => i + "=" + r)), string.Join(", ", t.left)));
        SitCounts(t);
    }

    // A night's own choice goes back to the one who made it (the witch's save names the one the Witch stage named),
    // a werewolf's pick to the werewolves, a hunter's shot at nobody to no one, a police join or vote to its sender
    // (the others' buttons stay), the rest to the table.
    void Relay(Table t, User u, GameActionMessage m)
    {
        switch (t.playing ? (GameAction)m._action : GameAction.StageChanged)
        {
            case GameAction.Save:
                m._to0 = (byte)t.game._currentChairId;
                Send(u, m);
                break;
            case GameAction.Select: case GameAction.Loves: case GameAction.Recognize: case GameAction.Guard: case GameAction.See: case GameAction.Poison:
                Send(u, m);
                break;
            case GameAction.Kill:
                foreach (User o in t.members.ToList())
                    if (o == u || t.ChairOf(o) >= 0 && t.game._status[t.ChairOf(o)].BeWerewolf) Send(o, m);
                break;
            case GameAction.Fire when m._to0 == byte.MaxValue:
                break;
            case GameAction.Police_Join: case GameAction.Police_Vote: // the rest of the table gets it when the stage moves on
                Send(u, m);
                t.held.Add(new KeyValuePair<User, GameActionMessage>(u, m));
                break;
            default:
                ToTable(t, m);
                break;
        }
    }

    // keeps what a rejoining player and the game end need from the actions passing through
    void Track(Table t, GameActionMessage m)
    {
        if (!t.playing) return;
        List<Status> st = t.game._status;
        switch ((GameAction)m._action)
        {
            case GameAction.StageChanged:
                foreach (var held in t.held) ToTable(t, held.Value, held.Key);
                t.held.Clear();
                t.game._stage = t.data._stage = m._stage;
                t.game._currentChairId = m._from;
                break;
            case GameAction.Dead:
                if (m._from < st.Count) st[m._from].Dead = true;
                break;
            case GameAction.Deal: // a pushed deal changes a role
                if (m._to0 >= st.Count || m._to1 >= (byte)Role.End) break;
                t.roles[m._to0] = (Role)m._to1;
                st[m._to0].BeWerewolf = m._to1 == (byte)Role.Werewolf;
                if (m._to1 == (byte)Role.Thief) t.thief = m._to0;
                break;
            case GameAction.Loves:
                if (m._to0 < st.Count && m._to1 < st.Count) t.game.OnMessage(m);
                break;
            case GameAction.Select:
                if (m._from == t.thief && m._to0 > 0 && m._to0 < (byte)Role.End)
                {
                    t.roles[m._from] = (Role)m._to0;
                    st[m._from].BeWerewolf = m._to0 == (byte)Role.Werewolf;
                }
                break;
        }
    }

    void ContinuePlay(User u, Table t)
    {
        int chair = t.game._users.IndexOf(u.Id);
        if (u.table != null) Leave(u, -1);
        Send(u, new TablesMessage { _roomId = -1, _tables = { t.data } });
        foreach (int id in t.game._users)
            if (id != u.Id && users.ContainsKey(id)) Send(u, new UsersInfoMessage { _UserData = users[id].data });
        t.game._status[chair].Offline = false;
        WerewolfClientData g = t.game;
        Send(u, new ContinuePlayMessage
        {
            _data = new WerewolfClientData
            {
                _roomId = g._roomId, _tableId = g._tableId, _users = g._users, _role = t.roles[chair], _chairId = (short)chair,
                _currentChairId = g._currentChairId, _stage = g._stage, _inningId = g._inningId,
                // only a werewolf sees the werewolves
                _status = g._status.Select(x => new Status(x.Value) { BeWerewolf = x.BeWerewolf && t.roles[chair] == Role.Werewolf }).ToList()
            }
        });
        ToTable(t, new JoinGameMessage { _userId = u.Id, _tableId = t.Id, _chairId = (short)chair });
        t.members.Add(u);
        u.table = t;
    }

    void End(Table t, Role winner)
    {
        foreach (User o in t.members.ToList())
        {
            int chair = t.ChairOf(o);
            EndGameMessage e = new EndGameMessage(winner, t.roles, t.config.HasRole(Role.Cupido), t.game._status, t.thief)
            {
                _roomId = t.data._roomId, _tableId = t.Id, _chairId = (byte)chair
            };
            e._money = chair < 0 ? (short)0 : e.isWin((byte)chair) ? w.winGold : w.loseGold;
            if (e._money != 0) Award(o, MyPropUpdateMessage.PropID_GoldCoin, e._money);
            Send(o, e);
        }
        t.playing = false;
        t.data._stage = 0;
        for (int i = 0; i < t.seats.Length; i++)
        {
            t.ready[i] = false;
            if (!t.members.Exists(x => x.Id == t.seats[i])) t.seats[i] = 0;
        }
        if (t.members.Count == 0) tables.Remove(t.Id);
        SitCounts(t);
    }

    void MicSequence(Table t)
    {
        int left = t.mic.Count == 0 ? 0 : Math.Max(0, t.data._secondsSpeak - (int)(DateTime.Now - t.micStart).TotalSeconds);
        ToTable(t, new MicrophoneSequenceMessage { _leftSeconds = (byte)left, _speakSeconds = t.data._secondsSpeak, _users = t.mic.ToList() });
    }

    // the first in a queue speaks for the table's speak seconds, then the next one
    void MicTick()
    {
        foreach (Table t in tables.Values)
            if (t.mic.Count > 0 && (DateTime.Now - t.micStart).TotalSeconds >= t.data._secondsSpeak)
            {
                t.mic.RemoveAt(0);
                t.micStart = DateTime.Now;
                MicSequence(t);
            }
    }

    #endregion

    #region voice port

    void OnVoice(Conn c, IMessage msg)
    {
        switch (msg)
        {
            case VoiceServer_EnterTableMessage m:
                c.voiceTable = m._tableId;
                Send(c, m);
                break;
            case VoiceServer_DataMessage m:
                foreach (Conn o in conns)
                    if (o.voice && o != c && c.voiceTable != 0 && o.voiceTable == c.voiceTable) Send(o, m);
                break;
            case VoiceServer_LeaveTableMessage _:
                c.voiceTable = 0;
                break;
        }
    }

    #endregion

    #region console

    public void Console(string line)
    {
        List<string> args = Regex.Matches(line, "(?:[^\\s\"]+|\"[^\"]*\")+").Select(x => x.Value.Replace("\"", "")).ToList();
        if (args.Count == 0) return;
        lock (world)
        {
            try
            {
                if (args[0] == "push" && args.Count > 1) Push(args.Skip(1).ToList());
                else if (args[0] == "end" && args.Count == 3)
                {
                    Table t = Find(int.Parse(args[1]));
                    if (t == null || !t.playing) Log("no game at table " + args[1]);
                    else End(t, (Role)Enum.Parse(typeof(Role), args[2], true));
                }
                else Log("commands: push MESSAGE [@USERID] field=value ..., end TABLE WINNER");
            }
            catch (Exception e) { Log("error: " + e.Message); }
        }
    }

    void Push(List<string> args)
    {
        string to = args.FirstOrDefault(x => x.StartsWith("@"));
        args.Remove(to);
        string name = args[0];
        Type type = typeof(IMessage).Assembly.GetTypes().FirstOrDefault(x => x.IsSubclassOf(typeof(IMessage)) && !x.IsAbstract
            && x.GetConstructor(Type.EmptyTypes) != null
            && (string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(x.Name, name + "Message", StringComparison.OrdinalIgnoreCase)));
        if (type == null) throw new ArgumentException("no message class " + name);
        IMessage m = (IMessage)Activator.CreateInstance(type);
        foreach (string arg in args.Skip(1))
        {
            int eq = arg.IndexOf('=');
            if (eq <= 0) throw new ArgumentException("not field=value: " + arg);
            string field = arg.Substring(0, eq), value = arg.Substring(eq + 1);
            var f = type.GetField(field) ?? type.GetField("_" + field);
            if (f == null) throw new ArgumentException(type.Name + " has no field " + field);
            f.SetValue(m, Convert(value, f.FieldType));
        }
        List<User> targets = to == null ? users.Values.Where(x => x.conn != null).ToList()
            : new List<User> { users[int.Parse(to.Substring(1))] };
        if (m is GameActionMessage g)
            foreach (Table t in targets.Where(x => x.table != null).Select(x => x.table).Distinct().ToList())
                Track(t, g);
        foreach (User u in targets) Send(u, m);
        if (to == null) foreach (Conn c in conns.Where(x => !x.voice && x.user == null).ToList()) Send(c, m);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(bool)) return value == "1" || value != "0" && bool.Parse(value);
        if (type == typeof(DateTime)) return DateTime.Parse(value, CultureInfo.InvariantCulture);
        if (type == typeof(List<int>)) return value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    #endregion
}
