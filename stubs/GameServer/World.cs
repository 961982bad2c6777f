// Stand-in for the game server: its data file (world.json) and the users and tables it keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Werewolf;

public class World
{
    public List<RoomData> rooms = new List<RoomData>();
    public List<TableConfig> tableConfigs = new List<TableConfig>();
    public TableConfig userDefined = new TableConfig();
    public List<PropData> props = new List<PropData>();
    public List<GoodsData> goods = new List<GoodsData>();
    public List<AchieveData> achieves = new List<AchieveData>();
    public string notice = string.Empty;
    public ServerConfigMessage config = new ServerConfigMessage();
    public UserData newUser = new UserData();
    public Dictionary<int, int> newUserBag = new Dictionary<int, int>();
    public Dictionary<int, byte> newUserTitles = new Dictionary<int, byte>();
    public short inviteDiamond, inviteVipDays, invitedDiamond;
    public short winGold, loseGold;
    public string feedbackReply = string.Empty;

    public static World Load(string path)
    {
        var options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
        options.Converters.Add(new JsonStringEnumConverter());
        return JsonSerializer.Deserialize<World>(File.ReadAllText(path), options);
    }
}

// A table type's WerewolfConfig and seconds (TableTypeData on the wire carries neither).
public class TableConfig
{
    public int id;
    public byte villagers, werewolves;
    public Role[] roles = new Role[0];
    public byte speak = 60, night = 30, daylight = 30, werewolf = 45;
}

public class User
{
    public UserData data;
    public Dictionary<int, int> bag;
    public Dictionary<int, byte> titles;
    public List<int> favorites = new List<int>();
    public List<FeedbackData> feedbacks = new List<FeedbackData>();
    public InviteInfoMessage invite = new InviteInfoMessage();
    public GameServer.Conn conn;
    public Table table;
    public int loginTimes, signDays;
    public DateTime lastSign;
    public int Id { get { return data._id; } }
}

public class Table
{
    public TableData data;
    public WerewolfConfig config;
    public int[] seats;
    public bool[] ready;
    public List<User> members = new List<User>();
    public List<int> mic = new List<int>();
    public List<KeyValuePair<User, GameActionMessage>> held = new List<KeyValuePair<User, GameActionMessage>>(); // police joins and votes, for the next stage
    public DateTime micStart;
    public bool playing;
    public int innings;
    public List<Role> roles, left;
    public byte thief = 0xff;
    public WerewolfClientData game;

    public Table(TableData data)
    {
        this.data = data;
        config = new WerewolfConfig(data._config);
        seats = new int[config.UserCount];
        ready = new bool[config.UserCount];
    }

    public int Id { get { return data._id; } }
    public int ChairOf(User u) { return Array.IndexOf(seats, u.Id); }
}
