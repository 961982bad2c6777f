/*
 * Message types with their ids and body layouts. Each parameterless constructor fixes the type's
 * id, which MessageFactory reads to map ids to types, so with two types on one id only the last
 * one found is kept. WriteBody and ReadBody must move the same fields in the same order. A body
 * with no fields still sends the eight-byte header.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The parameterless constructor is the one MessageFactory uses to create this message before
/// ReadBody; the other one fills in the info for sending.
/// </summary>
public class BaseInfoMessage : IMessage {

	public string _baseInfo;

	public BaseInfoMessage() : base(1) {
	}

	public BaseInfoMessage(string baseInfo) : base(1) {
		_baseInfo = baseInfo;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteString(_baseInfo);
	}

	public override void ReadBody(DataBuffer buffer) {
		_baseInfo = buffer.ReadString();
	}
}

/// <summary>
/// Settings from the server in one body: server time, sign-in awards, a resource URL prefix, a
/// server endpoint, voice app keys, contact details, and the share and activity maps.
/// </summary>
public class ServerConfigMessage : IMessage {

	public DateTime _serverTime;
	/// <summary>
	/// Starts empty rather than null, so parseTheAward works before the first ReadBody.
	/// </summary>
	public string _signAward = string.Empty;	// 每天的签到奖励: 天之间用';'分隔, 每天 "propId:count" 用','分隔
	public string _resourceUrlPrefix;
	public string _serverIP;
	public int _serverPort;
	public string _tencentVoiceAppId;
	public string _tencentVoiceAppKey;
	public string _tel;
	public string _wechatmp;
	public string _qq;
	public string _email;
	public byte _flexibleIcon;
	/// <summary>
	/// Both maps go through WriteDictionary_StringByInt and its read, and ReadBody replaces them.
	/// </summary>
	public Dictionary<int, string> _shareConfig = new Dictionary<int, string>();
	public Dictionary<int, string> _activityConfig = new Dictionary<int, string>();

	public ServerConfigMessage() : base(2) {
	}

	/// <summary>
	/// Builds one dictionary per day, in the order given. Empty pieces from doubled separators are
	/// skipped and a repeated prop id keeps the later count. A pair without ':' or with a
	/// non-number throws. For example "1:100,2:5;1:200" gives [{1:100, 2:5}, {1:200}].
	/// </summary>
	public List<Dictionary<int, int>> parseTheAward() {
		List<Dictionary<int, int>> days = new List<Dictionary<int, int>>();
		foreach (string day in _signAward.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
			Dictionary<int, int> award = new Dictionary<int, int>();
			foreach (string pair in day.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
				string[] kv = pair.Split(':');
				award[int.Parse(kv[0])] = int.Parse(kv[1]);
			}
			days.Add(award);
		}
		return days;
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteLong(_serverTime.ToBinary());
		buffer.WriteString(_signAward);
		buffer.WriteString(_resourceUrlPrefix);
		buffer.WriteString(_serverIP);
		buffer.WriteInt(_serverPort);
		buffer.WriteString(_tencentVoiceAppId);
		buffer.WriteString(_tencentVoiceAppKey);
		buffer.WriteString(_tel);
		buffer.WriteString(_wechatmp);
		buffer.WriteString(_qq);
		buffer.WriteString(_email);
		buffer.WriteByte(_flexibleIcon);
		buffer.WriteDictionary_StringByInt(_shareConfig);
		buffer.WriteDictionary_StringByInt(_activityConfig);
	}

	public override void ReadBody(DataBuffer buffer) {
		_serverTime = DateTime.FromBinary(buffer.ReadLong());
		_signAward = buffer.ReadString();
		_resourceUrlPrefix = buffer.ReadString();
		_serverIP = buffer.ReadString();
		_serverPort = buffer.ReadInt();
		_tencentVoiceAppId = buffer.ReadString();
		_tencentVoiceAppKey = buffer.ReadString();
		_tel = buffer.ReadString();
		_wechatmp = buffer.ReadString();
		_qq = buffer.ReadString();
		_email = buffer.ReadString();
		_flexibleIcon = buffer.ReadByte();
		_shareConfig = buffer.ReadDictionary_StringByInt();
		_activityConfig = buffer.ReadDictionary_StringByInt();
	}
}

public class UpgradeMessage : IMessage {

	public int _versionCode;
	public string _versionName;
	public bool _beMust;
	public string _url;
	public string _info;

	public UpgradeMessage() : base(3) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_versionCode);
		buffer.WriteString(_versionName);
		// The flag goes as one byte, 1 for true; on read, any nonzero byte counts as true.
		buffer.WriteByte((byte)(_beMust ? 1 : 0));
		buffer.WriteString(_url);
		buffer.WriteString(_info);
	}

	public override void ReadBody(DataBuffer buffer) {
		_versionCode = buffer.ReadInt();
		_versionName = buffer.ReadString();
		_beMust = buffer.ReadByte() != 0;
		_url = buffer.ReadString();
		_info = buffer.ReadString();
	}
}

public class HeartMessage : IMessage {

	public HeartMessage() : base(4) {
	}

	/// <summary>
	/// No body, so the message is the 8-byte header alone.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {}
	public override void ReadBody(DataBuffer buffer) {}
}

public class NotifyMessage : IMessage {

	/// <summary>
	/// MessageType stays a plain byte, so values other than SYSTEM_MSG still read without error.
	/// </summary>
	public enum TYPE : byte { SYSTEM_MSG = 4 }

	public byte MessageType;
	public int MessageIndex;
	public string MessageString;

	public NotifyMessage() : base(16) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteByte(MessageType);
		buffer.WriteInt(MessageIndex);
		buffer.WriteString(MessageString);
	}

	public override void ReadBody(DataBuffer buffer) {
		MessageType = buffer.ReadByte();
		MessageIndex = buffer.ReadInt();
		MessageString = buffer.ReadString();
	}
}

public class LoginMessage : IMessage {

	public LoginMessage() : base(256) {
	}

	/// <summary>
	/// An empty body, like HeartMessage; the id alone carries the meaning.
	/// </summary>
	public override void WriteBody(DataBuffer buffer) {}
	public override void ReadBody(DataBuffer buffer) {}
}

/// <summary>
/// One type carries both the request fields and _result, so each direction sends all four.
/// </summary>
public class ThirdPartyLoginMessage : IMessage {

	public string _baseInfo;
	public string _code;
	public byte _type;
	public byte _result;

	public ThirdPartyLoginMessage() : base(257) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteString(_baseInfo);
		buffer.WriteString(_code);
		buffer.WriteByte(_type);
		buffer.WriteByte(_result);
	}

	public override void ReadBody(DataBuffer buffer) {
		_baseInfo = buffer.ReadString();
		_code = buffer.ReadString();
		_type = buffer.ReadByte();
		_result = buffer.ReadByte();
	}
}

public class QRCodeMessage : IMessage {

	public byte _type;
	public string _code;
	public string _url;

	/// <summary>
	/// Ids need only be unique across types, not consecutive, since MessageFactory keys a
	/// dictionary by them.
	/// </summary>
	public QRCodeMessage() : base(266) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteByte(_type);
		buffer.WriteString(_code);
		buffer.WriteString(_url);
	}

	public override void ReadBody(DataBuffer buffer) {
		_type = buffer.ReadByte();
		_code = buffer.ReadString();
		_url = buffer.ReadString();
	}
}

public class UpdateNickNameMessage : IMessage {

	public int _userId;
	public string _newNickName;

	public UpdateNickNameMessage() : base(273) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteString(_newNickName);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_newNickName = buffer.ReadString();
	}
}

public class UpdateSexMessage : IMessage {

	public int _userId;
	public byte _newUserSex;

	/// <summary>
	/// The sex is one byte here, as in UserData._sex.
	/// </summary>
	public UpdateSexMessage() : base(274) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteByte(_newUserSex);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_newUserSex = buffer.ReadByte();
	}
}

public class UpdateTitleMessage : IMessage {

	public int _userId;
	public int _newTitle;

	public UpdateTitleMessage() : base(276) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_newTitle);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_newTitle = buffer.ReadInt();
	}
}

/// <summary>
/// Same layout as UpdateSkinMessage, an int user id then an int prop id; only the message id
/// differs.
/// </summary>
public class UpdateHeadImageMessage : IMessage {

	public int _userId;
	public int _newPropId;

	public UpdateHeadImageMessage() : base(277) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_newPropId);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_newPropId = buffer.ReadInt();
	}
}

public class UpdateSkinMessage : IMessage {

	public int _userId;
	public int _newPropId;

	public UpdateSkinMessage() : base(278) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_newPropId);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_newPropId = buffer.ReadInt();
	}
}

public class SignMessage : IMessage {

	/// <summary>
	/// Any negative value, not only -1, means today is already signed.
	/// </summary>
	public int _continueDays;	// 小于0: 今天已签到

	public SignMessage() : base(279) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_continueDays);
	}

	public override void ReadBody(DataBuffer buffer) {
		_continueDays = buffer.ReadInt();
	}
}

public class FeedbackMessage : IMessage {

	public int _userId;
	public int _feedbackId;
	/// <summary>
	/// Starts empty; ReadBody swaps in the list read from the buffer.
	/// </summary>
	public List<FeedbackData> _data = new List<FeedbackData>();

	public FeedbackMessage() : base(280) {
	}

	public override void WriteBody(DataBuffer buffer) {
		buffer.WriteInt(_userId);
		buffer.WriteInt(_feedbackId);
		buffer.WriteList(_data);
	}

	public override void ReadBody(DataBuffer buffer) {
		_userId = buffer.ReadInt();
		_feedbackId = buffer.ReadInt();
		_data = buffer.ReadList<FeedbackData>();
	}
}

public class UsersInfoMessage : IMessage {

	/// <summary>
	/// ReadBody builds a fresh UserData instead of filling this one, so a reference taken before
	/// the read keeps the old values.
	/// </summary>
	public UserData _UserData = new UserData();

	public UsersInfoMessage() : base(289) {
	}

	public override void WriteBody(DataBuffer buffer) {
		_UserData.WriteToBuffer(buffer);
	}

	public override void ReadBody(DataBuffer buffer) {
		_UserData = new UserData();
		_UserData.ReadFromBuffer(buffer);
	}
}
