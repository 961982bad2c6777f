/*
 * Defines messages for contact lists, contact details, fans paging, favorite add/remove, following
 * and joining a game by share. Id lists in the first two classes are written by hand as a short
 * count followed by that many ints, while UserData lists go through WriteList and ReadList. Every
 * class writes and reads its fields in the same order, and JoinGameByShareMessage reuses the
 * table/chair layout of TableMessageBase under its own id.
 */
using System.Collections.Generic;

// 获取联系人的列表
public class UserFavoriteListMessage : IMessage
{
    public List<int> _users = new List<int>();

    public UserFavoriteListMessage() : base(291)
    {
    }

    public override void WriteBody(DataBuffer buffer)
    {
        // Count goes first as a short, then each id; the list [5, 9] is written as 2, 5, 9.
        buffer.WriteShort((short)_users.Count);
        foreach (int userid in _users)
        {
            buffer.WriteInt(userid);
        }
        
    }

    public override void ReadBody(DataBuffer buffer)
    {
        // Clearing first keeps a reused instance from piling old ids onto the ones just read; this
        // list is filled in place rather than replaced.
        _users.Clear();
        short count = buffer.ReadShort();
        for (int i = 0; i < count; i++)
        {
            int userid=buffer.ReadInt();
            _users.Add(userid);
        }
    }
}
// 获取联系人的详细信息
public class UsersInfoRequestMessage : IMessage
{
    public List<int> _usersId = new List<int>();

    public UsersInfoRequestMessage() : base(292)
    {
    }

    public override void WriteBody(DataBuffer buffer)
    {
        buffer.WriteShort((short)_usersId.Count);
        foreach (int userid in _usersId)
        {
            buffer.WriteInt(userid);
        }

    }

    public override void ReadBody(DataBuffer buffer)
    {
        _usersId.Clear();
        short count = buffer.ReadShort();
        for (int i = 0; i < count; i++)
        {
            // Same short-count-plus-ints format as the contact list message.
            _usersId.Add(buffer.ReadInt());
        }
    }
}


public class UsersInfoResponseMessage : IMessage
{
    public List<UserData> _usersId = new List<UserData>();

    public UsersInfoResponseMessage() : base(293)
    {
    }

    public override void WriteBody(DataBuffer buffer)
    {
        buffer.WriteList<UserData>(_usersId);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        // Replaces the list with the one ReadList builds.
        _usersId = buffer.ReadList<UserData>();
    }
}

// 获取联系人的列表
public class UserFansInfoMessage : IMessage
{
    #region fields
    public byte _sortType;
    public byte _pageSize;
    public short _pageNo;
    public string _searchKey;
    public List<UserData> _usersId = new List<UserData>();
    #endregion

    public UserFansInfoMessage() : base(294)
    {
    }

    public override void WriteBody(DataBuffer buffer)
    {
        // Order is byte sort type, byte page size, short page number, string search key, then the
        // user list; a byte page size holds 0 to 255.
        buffer.WriteByte(_sortType);
        buffer.WriteByte(_pageSize);
        buffer.WriteShort(_pageNo);
        buffer.WriteString(_searchKey);
        buffer.WriteList<UserData>(_usersId);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        _sortType = buffer.ReadByte();
        _pageSize = buffer.ReadByte();
        _pageNo = buffer.ReadShort();
        _searchKey = buffer.ReadString();
        _usersId = buffer.ReadList<UserData>();
    }
}


public class UserFavoriteMessage : IMessage
{
    public enum ACTION : byte { ADD = 1, REMOVE = 2 }
    /// <summary>
    /// Stored as a plain byte, not the enum; the default 1 equals ACTION.ADD.
    /// </summary>
    public byte _action = 1;
    public int _fromUserId;
    public int _toUserId;

    public UserFavoriteMessage() : base(295)
    {
    }

    public override void WriteBody(DataBuffer buffer)
    {
        buffer.WriteByte(_action);
        buffer.WriteInt(_fromUserId);
        buffer.WriteInt(_toUserId);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        _action=buffer.ReadByte();
        _fromUserId = buffer.ReadInt();
        _toUserId = buffer.ReadInt();
    }
}


public class FollowMessage : IMessage
{
	#region
    // 跟随的人的ID
    public int _userId;
	#endregion

	/// <summary>
	/// Body is a single int user id.
	/// </summary>
	public FollowMessage() : base(296)
    {
	}
	
	public override void WriteBody(DataBuffer buffer)
    {
        buffer.WriteInt(_userId);
    }

    public override void ReadBody(DataBuffer buffer)
    {
        _userId = buffer.ReadInt();
	}
}


public class JoinGameByShareMessage : TableMessageBase
{
    /// <summary>
    /// Same three-field body as JoinGameMessage, but sent under id 297.
    /// </summary>
    public JoinGameByShareMessage() : base(297)
    {
        
    }
}
