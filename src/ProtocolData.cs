/*
 * Data records carried inside messages, each with a paired WriteToBuffer and ReadFromBuffer. Every
 * read must take the fields in exactly the order and width its write puts them, because each side
 * only calls typed reads and writes in sequence. If one side changes without the other, every
 * later field shifts. Nested lists go through WriteList and ReadList, and times travel as the long
 * from DateTime.ToBinary.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A player's profile; UsersInfoMessage carries one, and Utilities.CalculateDistance reads
/// _longitude and _latitude from DataRuntime.UserData.
/// </summary>
public class UserData : ISerializable {

	public int _id;
	public string _nickname;
	public byte _sex;
	public int _money;
	public int _diamond;
	public int _glamour;
	public int _experience;
	/// <summary>
	/// Written with ToBinary and read with FromBinary, so the DateTimeKind comes back along with
	/// the ticks.
	/// </summary>
	public DateTime _vipDueTime;
	public int _headImageIndex;
	public int _skinIndex;
	public int _titleIndex;
	public int _fansCount;
	/// <summary>
	/// CalculateDistance treats zero for both coordinates as an unknown position.
	/// </summary>
	public float _longitude;
	public float _latitude;
	/// <summary>
	/// A value of 5230 thus means 52.30%.
	/// </summary>
	public int _percentageWinning;	// 万分比
	public int _percentageEscape;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_nickname);
		buffer.WriteByte(_sex);
		buffer.WriteInt(_money);
		buffer.WriteInt(_diamond);
		buffer.WriteInt(_glamour);
		buffer.WriteInt(_experience);
		buffer.WriteLong(_vipDueTime.ToBinary());
		buffer.WriteInt(_headImageIndex);
		buffer.WriteInt(_skinIndex);
		buffer.WriteInt(_titleIndex);
		buffer.WriteInt(_fansCount);
		buffer.WriteFloat(_longitude);
		buffer.WriteFloat(_latitude);
		buffer.WriteInt(_percentageWinning);
		buffer.WriteInt(_percentageEscape);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_nickname = buffer.ReadString();
		_sex = buffer.ReadByte();
		_money = buffer.ReadInt();
		_diamond = buffer.ReadInt();
		_glamour = buffer.ReadInt();
		_experience = buffer.ReadInt();
		_vipDueTime = DateTime.FromBinary(buffer.ReadLong());
		_headImageIndex = buffer.ReadInt();
		_skinIndex = buffer.ReadInt();
		_titleIndex = buffer.ReadInt();
		_fansCount = buffer.ReadInt();
		_longitude = buffer.ReadFloat();
		_latitude = buffer.ReadFloat();
		_percentageWinning = buffer.ReadInt();
		_percentageEscape = buffer.ReadInt();
	}
}

/// <summary>
/// A room and the table types it offers; _tableTypes starts empty so it is not null before the
/// first read.
/// </summary>
public class RoomData : ISerializable {

	public int _id;
	public string _name;
	public byte _type;	// 0: 自建房
	public List<TableTypeData> _tableTypes = new List<TableTypeData>();

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_name);
		buffer.WriteByte(_type);
		buffer.WriteList(_tableTypes);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_name = buffer.ReadString();
		_type = buffer.ReadByte();
		// The read replaces the list rather than adding to it.
		_tableTypes = buffer.ReadList<TableTypeData>();
	}
}

public class TableTypeData : ISerializable {

	public int _id;
	public string _name;
	public string _icon;
	public int _price;
	public byte _priceType;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_name);
		buffer.WriteString(_icon);
		buffer.WriteInt(_price);
		buffer.WriteByte(_priceType);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_name = buffer.ReadString();
		_icon = buffer.ReadString();
		_price = buffer.ReadInt();
		_priceType = buffer.ReadByte();
	}
}

/// <summary>
/// A table's settings and state; SceneController.JoinGame copies _roomId and _config from it into
/// RoomManager.
/// </summary>
public class TableData : ISerializable {

	public int _id;
	public int _roomId;
	public string _name;
	public string _password;
	/// <summary>
	/// The whole setup packed in one long, which JoinGame passes to the WerewolfConfig constructor.
	/// </summary>
	public long _config;	// Werewolf.WerewolfConfig
	public int _sitCount;
	public short _stage;
	/// <summary>
	/// These per-phase times are single bytes, so each is limited to 0 to 255 seconds.
	/// </summary>
	public byte _secondsSpeak;
	public byte _secondsNight;
	public byte _secondsDaylight;
	public byte _secondsWerewolf;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteInt(_roomId);
		buffer.WriteString(_name);
		buffer.WriteString(_password);
		buffer.WriteLong(_config);
		buffer.WriteInt(_sitCount);
		buffer.WriteShort(_stage);
		buffer.WriteByte(_secondsSpeak);
		buffer.WriteByte(_secondsNight);
		buffer.WriteByte(_secondsDaylight);
		buffer.WriteByte(_secondsWerewolf);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_roomId = buffer.ReadInt();
		_name = buffer.ReadString();
		_password = buffer.ReadString();
		_config = buffer.ReadLong();
		_sitCount = buffer.ReadInt();
		_stage = buffer.ReadShort();
		_secondsSpeak = buffer.ReadByte();
		_secondsNight = buffer.ReadByte();
		_secondsDaylight = buffer.ReadByte();
		_secondsWerewolf = buffer.ReadByte();
	}
}

/// <summary>
/// An achievement together with its title levels.
/// </summary>
public class AchieveData : ISerializable {

	public int _id;
	public string _icon;
	/// <summary>
	/// Replaced wholesale by ReadFromBuffer, like RoomData._tableTypes.
	/// </summary>
	public List<TitleData> _titles = new List<TitleData>();

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_icon);
		buffer.WriteList(_titles);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_icon = buffer.ReadString();
		_titles = buffer.ReadList<TitleData>();
	}
}

public class TitleData : ISerializable {

	/// <summary>
	/// For example, achievement 1000 with level 2 gives title 1002.
	/// </summary>
	public byte _level;	// 称号 id = 成就 id + _level
	public string _icon;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteByte(_level);
		buffer.WriteString(_icon);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_level = buffer.ReadByte();
		_icon = buffer.ReadString();
	}
}

/// <summary>
/// A shop item; IAP uses its _id as the store product id and its _name in the failure message.
/// </summary>
public class GoodsData : ISerializable {

	public int _id;
	public string _name;
	public byte _type;
	public int _price;
	/// <summary>
	/// With that price type, a _price of 600 means 6.00 yuan.
	/// </summary>
	public byte _priceType;	// 0: 人民币(分)
	public string _icon;
	public string _desp;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_name);
		buffer.WriteByte(_type);
		buffer.WriteInt(_price);
		buffer.WriteByte(_priceType);
		buffer.WriteString(_icon);
		buffer.WriteString(_desp);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_name = buffer.ReadString();
		_type = buffer.ReadByte();
		_price = buffer.ReadInt();
		_priceType = buffer.ReadByte();
		_icon = buffer.ReadString();
		_desp = buffer.ReadString();
	}
}

public class PropData : ISerializable {

	public int _id;
	public string _name;
	public byte _type;	// 4: 头像, 5: 皮肤
	public string _icon;
	public string _animation;
	public string _info;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_name);
		buffer.WriteByte(_type);
		buffer.WriteString(_icon);
		buffer.WriteString(_animation);
		buffer.WriteString(_info);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_name = buffer.ReadString();
		_type = buffer.ReadByte();
		_icon = buffer.ReadString();
		_animation = buffer.ReadString();
		_info = buffer.ReadString();
	}
}

/// <summary>
/// A voice server address; JoinVoiceRoom takes the first one in DataRuntime.VoiceServerMap and
/// joins with its ip and port.
/// </summary>
public class VoiceServerData : ISerializable {

	public int _id;
	public string _ip;
	public int _port;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteString(_ip);
		buffer.WriteInt(_port);
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_ip = buffer.ReadString();
		_port = buffer.ReadInt();
	}
}

/// <summary>
/// One entry of a feedback thread; FeedbackMessage carries these in a list.
/// </summary>
public class FeedbackData : ISerializable {

	public int _id;
	public int _replyId;	// 0: 玩家的反馈, 否则是回复
	public string _content;
	/// <summary>
	/// Travels as ToBinary's long, so the kind (local or UTC) survives the trip.
	/// </summary>
	public DateTime _time;

	public void WriteToBuffer(DataBuffer buffer) {
		buffer.WriteInt(_id);
		buffer.WriteInt(_replyId);
		buffer.WriteString(_content);
		buffer.WriteLong(_time.ToBinary());
	}

	public void ReadFromBuffer(DataBuffer buffer) {
		_id = buffer.ReadInt();
		_replyId = buffer.ReadInt();
		_content = buffer.ReadString();
		_time = DateTime.FromBinary(buffer.ReadLong());
	}
}
