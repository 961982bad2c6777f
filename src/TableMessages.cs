/*
 * Defines the table, game, title, prop, invitation and voice message bodies sent over the network.
 * Each class passes a fixed id number to its base constructor, and most override WriteBody and
 * ReadBody. Those two methods must handle the same fields in the same order and widths, because
 * nothing in the body marks where one field ends. Collections go through DataBuffer list and
 * dictionary helpers, and nested data objects through their own WriteToBuffer and ReadFromBuffer.
 * EndGameMessage also sorts chairs into winner groups and answers whether a chair won.
 */
using System.Collections.Generic;

public class SitMessage : TableMessageBase {

	public SitMessage() : base(774) {
	}

	/// <summary>
	/// Fills the user, table and chair fields declared on TableMessageBase.
	/// </summary>
	public SitMessage(int userId, int tableId, short chairId) : base(774) {
		this._userId = userId;
		this._tableId = tableId;
		this._chairId = chairId;
	}
}

public class StandMessage : TableMessageBase {

	public StandMessage() : base(775) {
	}
}

public class ReadyMessage : TableMessageBase {

	public ReadyMessage() : base(783) {
	}
}

public class StartGameMessage : IMessage {

	public int _roomId;
	public int _tableId;
	public Status _status;
	public string _inningId;

	public StartGameMessage() : base(784){
	}

	/// <summary>
	/// tableId arrives as a short and is widened into the int field, so WriteBody sends it as four
	/// bytes.
	/// </summary>
	public StartGameMessage(int roomId, short tableId, Status status, string inningId) : base(784) {
		this._roomId = roomId;
		this._tableId = tableId;
		this._status = status;
		this._inningId = inningId;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_roomId);
		buffer.WriteInt(_tableId);
		// The enum goes out as a two-byte short, so its negative values such as EndGame = -2 come
		// back intact through the cast in ReadBody.
		buffer.WriteShort((short)_status);
		buffer.WriteString(_inningId);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_roomId = buffer.ReadInt();
		_tableId = buffer.ReadInt();
		_status = (Status)buffer.ReadShort();
		_inningId = buffer.ReadString();
	}

	public enum Status { BeginGame = 0, Gaming = -1, EndGame = -2, NotInGame = -3 }
}
	
public class EndGameMessage : IMessage {
	
	public int _roomId;
	public int _tableId;
	public byte _chairId;
	public short _money;
	public byte _thiefChairId;
	
	public Werewolf.Role _winners;
	public Dictionary<byte, Werewolf.Role> _werewolves = new Dictionary<byte, Werewolf.Role>();
	public Dictionary<byte, Werewolf.Role> _villagers = new Dictionary<byte, Werewolf.Role>();
	public Dictionary<byte, Werewolf.Role> _thirdParty = new Dictionary<byte, Werewolf.Role>();
	
	/// <summary>
	/// _thiefChairId starts at 0xff and keeps that value until ReadBody or the other constructor
	/// replaces it.
	/// </summary>
	public EndGameMessage() : base(785){
		this._thiefChairId = 0xff;
	}
	
	/// <summary>
	/// Sorts every chair index i into exactly one group. When hasThirdParty is set, a lover or a
	/// Cupido goes to _thirdParty; otherwise BeWerewolf picks _werewolves, and everyone else goes
	/// to _villagers. Example: roles [Villager, Werewolf, Cupido], with only status[1].BeWerewolf
	/// set and hasThirdParty true, give villagers {0}, werewolves {1} and thirdParty {2}. status
	/// needs at least as many entries as rolesList.
	/// </summary>
	public EndGameMessage(Werewolf.Role winner, List<Werewolf.Role> rolesList, bool hasThirdParty, List<Werewolf.Status> status, byte thiefChairId) : base(785) {
		this._thiefChairId = thiefChairId;
		this._winners = winner;
		for(byte i = 0;i < rolesList.Count; ++i) {
			bool isThirdParty = false;
			if (hasThirdParty) {
				var s = status[i];
				if (s.BeLover || rolesList[i] == Werewolf.Role.Cupido) {
					isThirdParty = true;
					_thirdParty[i] = rolesList[i];
				}
			}
			
			if (!isThirdParty) {
				var s = status[i];
				if (s.BeWerewolf) {
					_werewolves[i] = rolesList[i];
				} else {
					_villagers[i] = rolesList[i];
				}
			}
		}
	}
	
	/// <summary>
	/// Picks the group that matches the winning role (Werewolf, Villager, or Cupido for the third
	/// party) and checks whether the chair is in it; any other winner value returns false.
	/// </summary>
	public bool isWin(byte chairId) {
		return _winners == Werewolf.Role.Werewolf && _werewolves.ContainsKey(chairId) 
			|| _winners == Werewolf.Role.Villager && _villagers.ContainsKey(chairId)
			|| _winners == Werewolf.Role.Cupido && _thirdParty.ContainsKey(chairId);
	}
	
	/// <summary>
	/// Same test as isWin, applied to this message's own _chairId.
	/// </summary>
	public bool IsWinner {
		get { return _winners == Werewolf.Role.Werewolf && _werewolves.ContainsKey(_chairId) 
			|| _winners == Werewolf.Role.Villager && _villagers.ContainsKey(_chairId)
			|| _winners == Werewolf.Role.Cupido && _thirdParty.ContainsKey(_chairId);
		}
	}
	
	/// <summary>
	/// Reads a one-byte count, followed by that many (chair, role) byte pairs; a repeated chair
	/// keeps the last role read.
	/// </summary>
	private Dictionary<byte, Werewolf.Role> ReadRoles(DataBuffer buffer) {
		Dictionary<byte, Werewolf.Role> dict = new Dictionary<byte, Werewolf.Role>();
		byte count = buffer.ReadByte();
		for (byte i = 0; i < count; ++i) {
			byte chairId = buffer.ReadByte();
			Werewolf.Role role = (Werewolf.Role)buffer.ReadByte();
			dict[chairId] = role;
		}
		return dict;
	}
	
	/// <summary>
	/// Inverse of ReadRoles: for example, {3: Werewolf} becomes three bytes, namely count 1, chair
	/// 3, then the role cast to a byte.
	/// </summary>
	private void WriteRoles(DataBuffer buffer, Dictionary<byte, Werewolf.Role> dict) {
		buffer.WriteByte((byte)dict.Count);
		foreach(KeyValuePair<byte, Werewolf.Role> kvp in dict) {
			buffer.WriteByte(kvp.Key);
			buffer.WriteByte((byte)kvp.Value);
		}
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_roomId);
		buffer.WriteInt(_tableId);
		buffer.WriteByte(_chairId);
		buffer.WriteShort(_money);
		
		// The three groups follow the winner in a fixed order that ReadBody repeats, and the thief
		// chair comes last.
		buffer.WriteByte((byte)_winners);
		WriteRoles(buffer, _werewolves);
		WriteRoles(buffer, _villagers);
		WriteRoles(buffer, _thirdParty);
		buffer.WriteByte(_thiefChairId);
	}
		
	public override void ReadBody(DataBuffer buffer) {
		_roomId = buffer.ReadInt();
		_tableId = buffer.ReadInt();
		_chairId = buffer.ReadByte();
		_money = buffer.ReadShort();
		
		_winners = (Werewolf.Role)buffer.ReadByte();
		_werewolves = ReadRoles(buffer);
		_villagers = ReadRoles(buffer);
		_thirdParty = ReadRoles(buffer);
		_thiefChairId = buffer.ReadByte();
	}
}
	
public class AllTitlesMessage : IMessage {
	public int _date;
	public List<AchieveData> _allAchieves = new List<AchieveData>();

	public AllTitlesMessage() : base(800){}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteList<AchieveData>(_allAchieves);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_allAchieves = buffer.ReadList<AchieveData>();
	}
}
	
public class TitleCompleteNotifyMessage : IMessage {
	
	public int _userId;
	public int _achieveId;
	public byte _level;
	
	public TitleCompleteNotifyMessage() : base(801) {}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_achieveId);
		buffer.WriteByte(_level);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_achieveId = buffer.ReadInt();
		_level = buffer.ReadByte();
	}
}
	
public class MyTitlesMessage : IMessage {
	
	public Dictionary<int, byte> _myTitles = new Dictionary<int, byte>();
		
	public MyTitlesMessage() : base(802) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteDictionary_ByteByInt(_myTitles);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_myTitles = buffer.ReadDictionary_ByteByInt();
	}
}
	
public class CreateTableMessage : IMessage {
	
	public int _roomId;
	public int _roomTypeId;
	public TableData _tableData;


	/// <summary>
	/// _tableData is created here so that ReadBody can fill the existing instance in place.
	/// </summary>
	public CreateTableMessage() : base(772){
		this._tableData = new TableData();
	}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_roomId);
		buffer.WriteInt(_roomTypeId);
		_tableData.WriteToBuffer(buffer);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_roomId = buffer.ReadInt();
		_roomTypeId = buffer.ReadInt();
		_tableData.ReadFromBuffer(buffer);
	}
}

public class InteractionMessage : IMessage {
	public int _from;
	public int _to;
	public int _propId;
	public short _count;

	public InteractionMessage() : base(803){
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_from);
		buffer.WriteInt(_to);
		buffer.WriteInt(_propId);
		buffer.WriteShort(_count);
	}

	public override void ReadBody(DataBuffer buffer) {
		_from =	buffer.ReadInt();
		_to = buffer.ReadInt();
		_propId = buffer.ReadInt();
		_count = buffer.ReadShort();
	}
}

public class PropsListMessage : IMessage {

	public int _maxUpdateDate;
	public Dictionary<int, PropData> _props = new Dictionary<int, PropData>();

	/// <summary>
	/// _maxUpdateDate starts at 0 and is written ahead of the prop dictionary.
	/// </summary>
	public PropsListMessage() : base(513){
		_maxUpdateDate = 0;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_maxUpdateDate);
		buffer.WriteDictionary_ByInt<PropData>(_props);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_maxUpdateDate = buffer.ReadInt();
		_props = buffer.ReadDictionary_ByInt<PropData>();
	}
}
	
public class GoodsListMessage : IMessage {

	public List<GoodsData> _goods;

	public GoodsListMessage() : base(514){
		_goods = new List<GoodsData>();
	}

	/// <summary>
	/// Keeps the caller's list itself, so later changes to that list show up when the message is
	/// written.
	/// </summary>
	public GoodsListMessage(List<GoodsData> goods) : base(514) {
		_goods = goods;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteList<GoodsData>(_goods);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_goods = buffer.ReadList<GoodsData>();
	}
}

public class MyPropsListMessage : IMessage {

	public Dictionary<int, int> _props = new Dictionary<int, int>();

	public MyPropsListMessage() : base(515){
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteDictionary_IntByInt(_props);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_props = buffer.ReadDictionary_IntByInt();
	}
}

public class GoodsBuyMessage : IMessage {

	public int _goodsId;
	public short _count;

	public GoodsBuyMessage() : base(516){
	}

	/// <summary>
	/// The short goodsId is widened into the int field and sent as four bytes.
	/// </summary>
	public GoodsBuyMessage(short goodsId, short count) : base(516){
		this._goodsId = goodsId;
		this._count = count;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_goodsId);
		buffer.WriteShort(_count);
	}

	public override void ReadBody(DataBuffer buffer) {
		_goodsId = buffer.ReadInt();
		_count = buffer.ReadShort();
	}
}

public class MyPropUseMessage : IMessage {

	public int _propId;
	public short _count;

	public MyPropUseMessage() : base(517){
	}

	public MyPropUseMessage(int propid, short count) : base(517) {
		_propId = propid;
		_count = count;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_propId);
		buffer.WriteShort(_count);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_propId = buffer.ReadInt();
		_count = buffer.ReadShort();
	}
}

public class MyPropUpdateMessage : IMessage {

	/// <summary>
	/// The entries that are not items use negative ids, which sit apart from positive ids such as
	/// 201 in PropID_UpdateNameCard.
	/// </summary>
	public static readonly int PropID_GoldCoin = -1;
	public static readonly int PropID_Diamond = -2;
	public static readonly int PropID_Exp = -3;
	public static readonly int PropID_Glamour = -4;
	public static readonly int PropID_VipTime = -5;
	public static readonly int PropID_UpdateNameCard = 201;

	public int _propId;
	public int _count;
	public int _realCount;

	public MyPropUpdateMessage() : base(518){
	}

	/// <summary>
	/// _count and _realCount are both sent as four-byte ints after the prop id.
	/// </summary>
	public MyPropUpdateMessage(int propid, int count, int realCount) : base(518) {
		_propId = propid;
		_count = count;
		_realCount = realCount;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_propId);
		buffer.WriteInt(_count);
		buffer.WriteInt(_realCount);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_propId = buffer.ReadInt();
		_count = buffer.ReadInt();
		_realCount = buffer.ReadInt();
	}
}

public class MicrophoneActionMessage : IMessage {

	public int _userId;		
	public byte _action;
	
	public MicrophoneActionMessage() : base(780) {

	}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteByte(_action);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_action = buffer.ReadByte();
	}
}
	
public class MicrophoneSequenceMessage : IMessage {

	public byte _leftSeconds;
	public byte _speakSeconds;
	public List<int> _users = new List<int>();

	public MicrophoneSequenceMessage() : base(781) {
	}
	
	/// <summary>
	/// The two seconds counters are single bytes, so each is limited to 0–255; the user id list
	/// follows them.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteByte(_leftSeconds);
		buffer.WriteByte(_speakSeconds);
		buffer.WriteIntList(_users);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_leftSeconds = buffer.ReadByte();
		_speakSeconds = buffer.ReadByte();
		_users = buffer.ReadIntList();
	}
}

public class InviteInfoMessage : IMessage {

	public int _myInvitationUserId;
	public byte _invitedAward;
	public int _inviteCount;
	public short _awardedDiamond;
	public short _awardedVIP;

	public short _awardDiamond;
	public short _awardVIP;

	public InviteInfoMessage() : base(1025) {
	}
	
	/// <summary>
	/// Seven fields go out in a fixed order with mixed int, byte and short widths, and ReadBody
	/// reads them back with the same widths.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_myInvitationUserId);
		buffer.WriteByte(_invitedAward);
		buffer.WriteInt(_inviteCount);
		buffer.WriteShort(_awardedDiamond);
		buffer.WriteShort(_awardedVIP);
		buffer.WriteShort(_awardDiamond);
		buffer.WriteShort(_awardVIP);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_myInvitationUserId = buffer.ReadInt();
		_invitedAward = buffer.ReadByte();
		_inviteCount = buffer.ReadInt();
		_awardedDiamond = buffer.ReadShort();
		_awardedVIP = buffer.ReadShort();
		_awardDiamond = buffer.ReadShort();
		_awardVIP = buffer.ReadShort();
	}
}

public class InviteSetMessage : IMessage {

	public int _myInvitationUserId;
	
	public InviteSetMessage() : base(1026) {
	}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_myInvitationUserId);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_myInvitationUserId = buffer.ReadInt();
	}
}

public class BeInvitedAwardMessage : IMessage {

	public BeInvitedAwardMessage() : base(1027) {
	}
	
	/// <summary>
	/// The body is empty in both directions.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {}
	public override void ReadBody(DataBuffer buffer) { }
}

public class InviteAwardMessage : IMessage {
	public InviteAwardMessage() : base(1028) {
	}
	
	public override void WriteBody(DataBuffer buffer) {}
	public override void ReadBody(DataBuffer buffer) { }
}

public class VoiceServer_EnterTableMessage : IMessage {
	
	public int _userId;
	public int _tableId;
	public short _chairId;

	public VoiceServer_EnterTableMessage() : base(2049){
	}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_tableId);
		buffer.WriteShort(_chairId);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_tableId = buffer.ReadInt();
		_chairId = buffer.ReadShort();
	}
}

public class VoiceServer_LeaveTableMessage : IMessage {
	
	public int _userId;
	public int _tableId;
	public short _chairId;

	public VoiceServer_LeaveTableMessage() : base(2050){
	}
	
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_tableId);
		buffer.WriteShort(_chairId);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_tableId = buffer.ReadInt();
		_chairId = buffer.ReadShort();
	}
}

public class VoiceServer_DataMessage : IMessage {
	
	public int _tableId;
	public short _chairId;
	public int _id;
	public short _length;
	public byte _voiceType;
	public byte[] _voiceData;

	public VoiceServer_DataMessage() : base(2051){
	}
	
	/// <summary>
	/// _length is sent as its own field, separate from the real array length that precedes the raw
	/// bytes. _voiceData must be set before writing.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_tableId);
		buffer.WriteShort(_chairId);
		buffer.WriteInt(_id);
		buffer.WriteShort(_length);
		buffer.WriteByte(_voiceType);
		buffer.WriteShort((short)_voiceData.Length);
		buffer.WriteRawBytes(_voiceData, 0, _voiceData.Length);
	}
	
	public override void ReadBody(DataBuffer buffer) {
		_tableId = buffer.ReadInt();
		_chairId = buffer.ReadShort();
		_id = buffer.ReadInt();
		_length = buffer.ReadShort();
		_voiceType = buffer.ReadByte();
		// The length goes out as a short and is read back through ushort, so sizes from 32768 to
		// 65535 survive. For example, 40000 is written as -25536 and read back as 40000.
		int len = (ushort)buffer.ReadShort();
		_voiceData = new byte[len];
		buffer.ReadRawBytes(_voiceData, 0, _voiceData.Length);
	}
}
