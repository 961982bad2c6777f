/*
 * Defines client messages that each pass a fixed number to the IMessage base constructor and turn
 * their public fields into buffer data and back. WriteBody and ReadBody in every class handle the
 * fields in the same order, so each pair stays symmetric: login details with a nested UserData,
 * lists of servers, rooms and tables, a shared per-table user-count map, and a table/chair base
 * that JoinGameMessage reuses without adding fields.
 */
using System.Collections.Generic;

public class LoginInfoMessage : IMessage
{
    public UserData _userData;
    public int _continueSignedDays;//连续登陆天数    
    public int _loginTimes;//总登录次数
    public int _totalPay;//总充值金额

    /// <summary>
    /// Leaves _userData null; ReadBody creates a fresh UserData before filling it, so this
    /// constructor suits decoding.
    /// </summary>
    public LoginInfoMessage() : base(265)
    {
    }

    /// <summary>
    /// Only the user data and consecutive-day count are set here; _loginTimes and _totalPay stay 0
    /// unless assigned afterwards.
    /// </summary>
    public LoginInfoMessage(UserData userData,int continueLoginDays) : base(265)
    {
        this._userData = userData;
        this._continueSignedDays = continueLoginDays;
    }

    public override void WriteBody(DataBuffer buffer)
    {
        // The nested user data goes first, then three ints, matching the order ReadBody consumes
        // them.
        _userData.WriteToBuffer(buffer);
        buffer.WriteInt(_continueSignedDays);
        buffer.WriteInt(_loginTimes);
        buffer.WriteInt(_totalPay);

    }

    public override void ReadBody(DataBuffer buffer)
    {
        _userData = new UserData();
        _userData.ReadFromBuffer(buffer);

        _continueSignedDays = buffer.ReadInt();
        _loginTimes = buffer.ReadInt();
        _totalPay = buffer.ReadInt();
    }
}

public class VoiceServersMessage : IMessage
{
	public VoiceServersMessage() : base(19)
	{
	}

    public List<VoiceServerData> _servers = new List<VoiceServerData>();

	public override void WriteBody(DataBuffer buffer)
	{
	    buffer.WriteList(_servers);
	}
	
	public override void ReadBody(DataBuffer buffer)
	{
	    // Replaces the list instance with the one ReadList returns rather than filling the
	    // existing list.
	    this._servers = buffer.ReadList<VoiceServerData>();
	}
}

public class RoomsMessage : IMessage
{
    public RoomsMessage() : base(769)
    {
    }

    public List<RoomData> _rooms = new List<RoomData>(); 

    public override void WriteBody(DataBuffer buffer)
    {
        buffer.WriteList(_rooms);
    }

    public override void ReadBody(DataBuffer buffer)
    {
       _rooms=buffer.ReadList<RoomData>();
    }
}

public class TablesMessage : IMessage
{
    public TablesMessage() : base(770)
    {
        
    }
    

    public int _roomId;
    public short _pageSize;
    public short _pageNumber;
    public List<TableData> _tables = new List<TableData>();

    public override void WriteBody(DataBuffer buffer)
    {
        // Paging header (int room id, short page size, short page number) precedes the table list,
        // and ReadBody reads the same sequence.
        buffer.WriteInt(_roomId);
        buffer.WriteShort(_pageSize);
        buffer.WriteShort(_pageNumber);
        buffer.WriteList(_tables);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        _roomId = buffer.ReadInt();
        _pageSize = buffer.ReadShort();
        _pageNumber = buffer.ReadShort();
        _tables = buffer.ReadList<TableData>();
    }
}

// 每一个房间里桌子上的人数数据
public class TablesDataUpdateMessage : IMessage
{
    public TablesDataUpdateMessage() : base(771)
    {
        
    }
    /// <summary>
    /// Both fields are static, so every caller shares one lock object and one instance of this
    /// message.
    /// </summary>
    public static object SynsRoot= new object();
    public static TablesDataUpdateMessage TheOnly = new TablesDataUpdateMessage();

    public Dictionary<int,int> _userCount=new Dictionary<int, int>();

    public override void WriteBody(DataBuffer buffer)
    {
        // Writes the entry count as a short, then each key and value as ints; two entries give a
        // short 2 followed by four ints.
        buffer.WriteShort((short)_userCount.Count);
        foreach (var pair in _userCount)
        {
            buffer.WriteInt(pair.Key);
            buffer.WriteInt(pair.Value);
        }
    }
    
    public override void ReadBody(DataBuffer buffer)
    {
        // Decoding is delegated to ReadDictionary_IntByInt, which replaces the dictionary
        // instance.
        _userCount = buffer.ReadDictionary_IntByInt();
    }
}

public class TableMessageBase : IMessage
{
    public int _userId; // 产生这个消息的用户，发送此消息可以不用这个
    public int _tableId;
    public short _chairId;
    public TableMessageBase(int messageId) : base(messageId)
    {
        // Table and chair start at -1 until assigned or read, while _userId stays 0.
        _tableId = -1;
        _chairId = -1;
    }

    public override void WriteBody(DataBuffer buffer)
    {
        // Body is int user id, int table id, short chair id, read back in the same order.
        buffer.WriteInt(_userId);
        buffer.WriteInt(_tableId);
        buffer.WriteShort(_chairId);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        _userId = buffer.ReadInt();
        _tableId = buffer.ReadInt();
        _chairId = buffer.ReadShort();
    }
}
    
/// <summary>
/// Adds no fields, so its body is exactly the base table layout under id 773.
/// </summary>
public class JoinGameMessage : TableMessageBase
{
    public JoinGameMessage() : base(773)
    {

    }
}
