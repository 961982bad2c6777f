/*
 * Models werewolf-game state in three types. Status packs per-player flags into one int, and
 * WerewolfConfig packs a table's villager count, werewolf count and set of special roles into a
 * long. WerewolfClientData holds one client's view of a running game. Status and
 * WerewolfClientData serialize through DataBuffer in a fixed field order. WerewolfClientData
 * updates its per-chair Status list from game action messages, so that list must already hold an
 * entry for every chair an action names.
 */
using System;
using System.Collections.Generic;

namespace Werewolf {
	
	/// <summary>
	/// Each boolean property reads or sets one bit of _value, and a setter clears its bit with the
	/// inverted mask so the other bits stay as they are. For example, _value 0x21 means
	/// PoliceJoined and Dead. The whole set is sent as one four-byte int.
	/// </summary>
	public class Status : ISerializable {
		
		private int _value;
		
		public Status() {}
		
		public Status(int v) {
			_value = v;
		}
		
		public int Value {
			get { return _value; }
		}
		
		public bool PoliceJoined {
			get { return (_value & 0x1) != 0; }
			set { if (value) _value |= 0x1; else _value &= ~0x1; }
		}
		
		public bool PoliceQuitted {
			get { return (_value & 0x2) != 0; }
			set { if (value) _value |= 0x2; else _value &= ~0x2; }
		}
		
		public bool BePolice {
			get { return (_value & 0x4) != 0; }
			set { if (value) _value |= 0x4; else _value &= ~0x4; }
		}
		
		public bool BeIdiot {
			get { return (_value & 0x8) != 0; }
			set { if (value) _value |= 0x8; else _value &= ~0x8; }
		}
		
		public bool Spoken {
			get { return (_value & 0x10) != 0; }
			set { if (value) _value |= 0x10; else _value &= ~0x10; }
		}
		
		public bool Dead {
			get { return (_value & 0x20) != 0; }
			set { if (value) _value |= 0x20; else _value &= ~0x20; }
		}
		
		public bool Offline {
			get { return (_value & 0x40) != 0; }
			set { if (value) _value |= 0x40; else _value &= ~0x40; }
		}
		
		public bool Escape {
			get { return (_value & 0x80) != 0; }
			set { if (value) _value |= 0x80; else _value &= ~0x80; }
		}
		
		public bool BeWerewolf {
			get { return (_value & 0x100) != 0; }
			set { if (value) _value |= 0x100; else _value &= ~0x100; }
		}
		
		public bool BeKilled {
			get { return (_value & 0x200) != 0; }
			set { if (value) _value |= 0x200; else _value &= ~0x200; }
		}
		
		public bool BeSaved {
			get { return (_value & 0x400) != 0; }
			set { if (value) _value |= 0x400; else _value &= ~0x400; }
		}
		
		public bool BePoisoned {
			get { return (_value & 0x800) != 0; }
			set { if (value) _value |= 0x800; else _value &= ~0x800; }
		}
		
		public bool NoAntidote {
			get { return (_value & 0x1000) != 0; }
			set { if (value) _value |= 0x1000; else _value &= ~0x1000; }
		}
		
		public bool NoPoison {
			get { return (_value & 0x2000) != 0; }
			set { if (value) _value |= 0x2000; else _value &= ~0x2000; }
		}
		
		public bool BeGoodPerson {
			get { return (_value & 0x4000) != 0; }
			set { if (value) _value |= 0x4000; else _value &= ~0x4000; }
		}
		
		public bool BeBadPerson {
			get { return (_value & 0x8000) != 0; }
			set { if (value) _value |= 0x8000; else _value &= ~0x8000; }
		}
		
		public bool BeGuarded {
			get { return (_value & 0x10000) != 0; }
			set { if (value) _value |= 0x10000; else _value &= ~0x10000; }
		}
		
		public bool BeLover {
			get { return (_value & 0x20000) != 0; }
			set { if (value) _value |= 0x20000; else _value &= ~0x20000; }
		}
		
		public bool BeTarget_WildChild {
			get { return (_value & 0x40000) != 0; }
			set { if (value) _value |= 0x40000; else _value &= ~0x40000; }
		}
		
		public bool BePolicePK {
			get { return (_value & 0x100000) != 0; }
			set { if (value) _value |= 0x100000; else _value &= ~0x100000; }
		}
		
		public bool BeVotedPK {
			get { return (_value & 0x200000) != 0; }
			set { if (value) _value |= 0x200000; else _value &= ~0x200000; }
		}
		
		public bool Operated {
			get { return (_value & 0x20000000) != 0; }
			set { if (value) _value |= 0x20000000; else _value &= ~0x20000000; }
		}
		
		public bool Voted {
			get { return (_value & 0x40000000) != 0; }
			set { if (value) _value |= 0x40000000; else _value &= ~0x40000000; }
		}

		public void WriteToBuffer(DataBuffer buffer) {
			buffer.WriteInt(_value);
		}
		
		public void ReadFromBuffer(DataBuffer buffer) {
			_value = buffer.ReadInt();
		}
	}

	public class WerewolfConfig {
		
		private byte _villagerCount;
		private byte _werewolfCount;
		private List<Role> _roles = new List<Role>();
		private Dictionary<Role, bool> _rolesMap = new Dictionary<Role, bool>();

		/// <summary>
		/// Decodes the long: bits 0–3 give the villager count and bits 4–7 the werewolf count. Each
		/// further bit marks a special role, starting from Role.Witch with the role byte stepped by
		/// one per bit. Example: 0x132 gives 2 villagers, 3 werewolves and Witch only. Zero counts
		/// are accepted here.
		/// </summary>
		public WerewolfConfig(long config) {
			
			_villagerCount = (byte)(config & 0x0f);
			config >>= 4;
			_werewolfCount = (byte)(config & 0x0f);
			config >>= 4;
			
			byte role = (byte)(Role.Witch);
			
			_roles.Clear();
			_rolesMap.Clear();
			while (config != 0) {
				byte exist = (byte)(config & 0x01);
				config >>= 1;
				if (exist != 0) {
					_roles.Add((Role)role);
					_rolesMap[(Role)role] = true;
				}
				role++;
			}
		}

		/// <summary>
		/// Throws when totalCount differs from UserCount, for example totalCount 6 with 2
		/// villagers, 2 werewolves and one role. A role given twice is counted twice in UserCount.
		/// </summary>
		public WerewolfConfig(byte totalCount, byte villagerCount, byte werewolfCount, params Role[] roles) {
			
			_villagerCount = villagerCount;
			_werewolfCount = werewolfCount;
			_roles.AddRange(roles);
			foreach (Role r in _roles) {
				_rolesMap[r] = true;
			}
			if (totalCount != this.UserCount) {
				throw new Exception("参加人员总数不符合");
			}
		}

		/// <summary>
		/// Inverse of the long constructor. Each role sets bit (role − Witch), then the mask is
		/// shifted up eight bits to make room for the werewolf and villager nibbles. Both counts
		/// must fit in a nibble and be at least 1, or the method throws. A repeated role sets the
		/// same bit only once.
		/// </summary>
		public static long GetTheConfig(byte villagerCount, byte werewolfCount, params Role[] roles) {
			
			if (villagerCount > 15 || villagerCount <= 0) {
				throw new Exception("村民人数应在1-15之间");
			}
			
			if (werewolfCount > 15 || werewolfCount <= 0) {
				throw new Exception("狼人人数应在1-15之间");
			}
			
			long config = 0;
			if (roles != null) {
				foreach (Role r in roles) {
					config |= (1L << ((((byte)r - (byte)Role.Witch)) & 0x3f));
				}
			}
			config <<= 4;
			config |= werewolfCount;
			config <<= 4;
			config |= villagerCount;
			return config;
		}

		public int VillagerCount {
			get { return _villagerCount; }
		}

		public int WerewolfCount {
			get { return _werewolfCount; }
		}

		public Role[] Roles {
			get { return _roles.ToArray(); }
		}
		
		public bool HasRole(Role r) {
			return _rolesMap.ContainsKey(r);
		}
		
		/// <summary>
		/// Re-encodes through GetTheConfig, so it throws for a config that was decoded with a zero
		/// count.
		/// </summary>
		public long DBValue {
			get { return GetTheConfig(_villagerCount, _werewolfCount, _roles.ToArray()); }
		}
		
		public byte UserCount {
			get { return (byte)(_roles.Count + _villagerCount + _werewolfCount); }
		}
		
		/// <summary>
		/// Returns the villagers, then the werewolves, then the special roles, plus two extra
		/// Villager cards when Thief is present. For example, 2 villagers, 2 werewolves, Witch and
		/// Thief give 8 cards for a UserCount of 6.
		/// </summary>
		public List<Role> GetAllCards() {
			List<Role> cards = new List<Role>();
			for (int i = 0; i < _villagerCount; ++i)
				cards.Add(Role.Villager);
			
			for (int i = 0; i < _werewolfCount; ++i)
				cards.Add(Role.Werewolf);
			
			cards.AddRange(this.Roles);
			
			if (HasRole(Role.Thief)) {
				cards.Add(Role.Villager);
				cards.Add(Role.Villager);
			}
			
			return cards;
		}
	}

	public class WerewolfClientData : ISerializable{
		
		public int _roomId;
		public int _tableId;
		public List<int> _users = new List<int>();

		public Role _role;
		public short _chairId;
		public short _currentChairId;
		public byte _currentLeftSeconds;
		public List<Status> _status = new List<Status>();
		public short _stage;
		public string _inningId;
		
		public WerewolfClientData() {}
		
		/// <summary>
		/// Only Deal and Loves change state; every other action leaves the data unchanged.
		/// </summary>
		public void OnMessage(GameActionMessage message) {
			
			switch ((GameAction)message._action) {
				
			// _to0 is the chair dealt to and _to1 is the role. This client keeps the role only
			// when the chair is its own, but any chair dealt a Werewolf is flagged BeWerewolf, so
			// _status must already cover that chair.
			case GameAction.Deal:
				if (message._to0 == _chairId) {
					_role = (Role)message._to1;
					if (_role == Role.Thief) {
					}
				}
				
				if (message._to1 == (byte)Role.Werewolf) {
					_status[message._to0].BeWerewolf = true;
				}
				
				break;
				
			case GameAction.Vote:
				break;
				
			case GameAction.Police_Join:
				break;
				
			case GameAction.Police_Quit:
				break;
				
			case GameAction.Police_Vote:
				break;
				
			case GameAction.Police_Result:
				break;
				
			case GameAction.Police_Give:
				break;
				
			case GameAction.Kill:
				break;
				
			case GameAction.Save:
				break;
				
			case GameAction.Poison:
				break;
				
			case GameAction.Guard:
				break;
				
			case GameAction.See:
				break;
				
			case GameAction.Fire:
				break;
				
			// Marks both chairs named by _to0 and _to1 as lovers, so both indexes must exist in
			// _status.
			case GameAction.Loves:
				_status[message._to0].BeLover = true;
				_status[message._to1].BeLover = true;
				break;
				
			case GameAction.Select:
				break;
			
			case GameAction.Recognize:
				break;
			}
		}

		/// <summary>
		/// The field order here must match ReadFromBuffer exactly, including the byte width of
		/// _role and _currentLeftSeconds.
		/// </summary>
		public void WriteToBuffer(DataBuffer buffer) {
			buffer.WriteInt(_roomId);
			buffer.WriteInt(_tableId);
			buffer.WriteIntList(_users);
			buffer.WriteByte((byte)_role);
			buffer.WriteShort(_chairId);
			buffer.WriteShort(_currentChairId);
			buffer.WriteByte(_currentLeftSeconds);
			buffer.WriteList<Status>(_status);
			buffer.WriteShort(_stage);
			buffer.WriteString(_inningId);
		}

		public void ReadFromBuffer(DataBuffer buffer) {
			_roomId = buffer.ReadInt();
			_tableId = buffer.ReadInt();
			_users = buffer.ReadIntList();
			_role = (Role)buffer.ReadByte();
			_chairId = buffer.ReadShort();
			_currentChairId = buffer.ReadShort();
			_currentLeftSeconds = buffer.ReadByte();
			_status = buffer.ReadList<Status>();
			_stage = buffer.ReadShort();
			_inningId = buffer.ReadString();
		}
	}
}
