/*
 * Drives the in-room screen of a Werewolf table. It registers itself as an observer for server
 * message IDs, passes each message to GameData.Save and routes it to a handler, then turns game
 * actions and stage changes into head-box states, chat lines, queued judge voices, confirmation
 * dialogs and countdowns. A stage change clears the transient UI and starts a per-stage coroutine.
 * That coroutine waits out the judge's voice and, if the stage is still current, offers the local
 * player buttons for that stage. Button and dialog callbacks send actions back through
 * RoomManager. State is shared through GameData.Data and RoomManager statics, and Start must fill
 * the handler tables and create the heads before any game data is applied.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Game.Client.Mono.Hall;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using Game.Client.Mono;
using System.Collections;
using Werewolf;
using Game.Client.Mono.PlatformSpecific;

namespace Game.Client.Mono.Game
{
	/// <summary>
	/// Seats are zero-based throughout and shown to players as seat + 1. The value 255 stands for
	/// no seat or no target, both in incoming messages and in sent actions. Stage values are
	/// reduced with % 200 before being used as a Stage key, so stage values that differ by a
	/// multiple of 200 share one handler.
	/// </summary>
	public class CanvasGame : MonoBehaviour
	{
		/// 玩家位置列表
		static List<Vector3> LocationPos_4 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, 20, 0),
			new Vector3 (0, 550, 0),
			new Vector3 (290, 20, 0)
		};
		/// <summary>
		/// Each LocationPos_n list holds exactly n positions, and seat 0 is first at bottom centre
		/// (0, -460) in every layout. The rest run up the left column (x -290), across the top row
		/// (y 540) and down the right column (x 290). In the 15 and 16 seat layouts the second and
		/// last seats flank seat 0 on the bottom row.
		/// </summary>
		static List<Vector3> LocationPos_9 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -260, 0),
			new Vector3 (-290, 40, 0),
			new Vector3 (-290, 340, 0),
			new Vector3 (-110, 540, 0),
			new Vector3 (110, 540, 0),
			new Vector3 (290, 340, 0),
			new Vector3 (290, 40, 0),
			new Vector3 (290, -260, 0)
		};
		static List<Vector3> LocationPos_10 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -290, 0),
			new Vector3 (-290, -70, 0),
			new Vector3 (-290, 150, 0),
			new Vector3 (-290, 370, 0),
			new Vector3 (0, 540, 0),
			new Vector3 (290, 370, 0),
			new Vector3 (290, 150, 0),
			new Vector3 (290, -70, 0),
			new Vector3 (290, -290, 0)
		};
		static List<Vector3> LocationPos_11 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -290, 0),
			new Vector3 (-290, -70, 0),
			new Vector3 (-290, 150, 0),
			new Vector3 (-290, 370, 0),
			new Vector3 (-110, 540, 0),
			new Vector3 (110, 540, 0),
			new Vector3 (290, 370, 0),
			new Vector3 (290, 150, 0),
			new Vector3 (290, -70, 0),
			new Vector3 (290, -290, 0)
		};
		static List<Vector3> LocationPos_12 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -320, 0),
			new Vector3 (-290, -140, 0),
			new Vector3 (-290, 40, 0),
			new Vector3 (-290, 220, 0),
			new Vector3 (-290, 400, 0),
			new Vector3 (0, 540, 0),
			new Vector3 (290, 400, 0),
			new Vector3 (290, 220, 0),
			new Vector3 (290, 40, 0),
			new Vector3 (290, -140, 0),
			new Vector3 (290, -320, 0)
		};
		static List<Vector3> LocationPos_13 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -320, 0),
			new Vector3 (-290, -140, 0),
			new Vector3 (-290, 40, 0),
			new Vector3 (-290, 220, 0),
			new Vector3 (-290, 400, 0),
			new Vector3 (-110, 540, 0),
			new Vector3 (110, 540, 0),
			new Vector3 (290, 400, 0),
			new Vector3 (290, 220, 0),
			new Vector3 (290, 40, 0),
			new Vector3 (290, -140, 0),
			new Vector3 (290, -320, 0)
		};
		static List<Vector3> LocationPos_14 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-290, -360, 0),
			new Vector3 (-290, -180, 0),
			new Vector3 (-290, 0, 0),
			new Vector3 (-290, 180, 0),
			new Vector3 (-290, 360, 0),
			new Vector3 (-160, 540, 0),
			new Vector3 (0, 540, 0),
			new Vector3 (160, 540, 0),
			new Vector3 (290, 360, 0),
			new Vector3 (290, 180, 0),
			new Vector3 (290, 0, 0),
			new Vector3 (290, -180, 0),
			new Vector3 (290, -360, 0)
		};
		static List<Vector3> LocationPos_15 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-160, -460, 0),
			new Vector3 (-290, -290, 0),
			new Vector3 (-290, -115, 0),
			new Vector3 (-290, 60, 0),
			new Vector3 (-290, 235, 0),
			new Vector3 (-290, 410, 0),
			new Vector3 (-110, 540, 0),
			new Vector3 (110, 540, 0),
			new Vector3 (290, 410, 0),
			new Vector3 (290, 235, 0),
			new Vector3 (290, 60, 0),
			new Vector3 (290, -115, 0),
			new Vector3 (290, -290, 0),
			new Vector3 (160, -460, 0)
		};
		static List<Vector3> LocationPos_16 = new List<Vector3> {
			new Vector3 (0, -460, 0),
			new Vector3 (-160, -460, 0),
			new Vector3 (-290, -290, 0),
			new Vector3 (-290, -125, 0),
			new Vector3 (-290, 40, 0),
			new Vector3 (-290, 205, 0),
			new Vector3 (-290, 370, 0),
			new Vector3 (-160, 540, 0),
			new Vector3 (0, 540, 0),
			new Vector3 (160, 540, 0),
			new Vector3 (290, 370, 0),
			new Vector3 (290, 205, 0),
			new Vector3 (290, 40, 0),
			new Vector3 (290, -125, 0),
			new Vector3 (290, -290, 0),
			new Vector3 (160, -460, 0)
		};
		/// <summary>
		/// Keyed by player count. Start falls back to the 16-seat layout when the room's user count
		/// has no entry, so after Start PlayerNumber is one of these keys.
		/// </summary>
		public Dictionary<int, List<Vector3>> Locations = new Dictionary<int, List<Vector3>> {
			{ 4, LocationPos_4 },
			{ 9, LocationPos_9 },
			{ 10, LocationPos_10 },
			{ 11, LocationPos_11 },
			{ 12, LocationPos_12 },
			{ 13, LocationPos_13 },
			{ 14, LocationPos_14 },
			{ 15, LocationPos_15 },
			{ 16, LocationPos_16 },
		};
		/// <summary>
		/// Judge voices queued when a stage starts, keyed by stage % 200. Player1 is a placeholder
		/// that GameStageChanged replaces with the acting seat's voice. Speak marks a speaking
		/// stage, whose coroutine then waits for the voice before opening controls. A stage
		/// arriving in a StageChanged action needs an entry here and in GameStageHandle, because
		/// both are indexed directly.
		/// </summary>
		private Dictionary<Stage, SourceType[]> AudioMap = new Dictionary<Stage, SourceType[]> {
			{ Stage.Seedtime, new SourceType[0] },
			{ Stage.Deal, new SourceType[0] },
			{ Stage.Select, new SourceType[] { SourceType.OutThief } },
			{ Stage.Cupido, new SourceType[] { SourceType.OutCupido } },
			{ Stage.Lovers, new SourceType[] { SourceType.OutLover } },
			{ Stage.WildChild_N1, new SourceType[] { SourceType.OutWildChild } },
			{ Stage.Guard_N1, new SourceType[] { SourceType.OutGuardian } },
			{ Stage.Seer_N1, new SourceType[] { SourceType.OutSeer } },
			{ Stage.Kill_N1, new SourceType[] { SourceType.OutWerewolf } },
			{ Stage.Witch_N1, new SourceType[] { SourceType.OutWitch } },
			{ Stage.PoliceJoin, new SourceType[] { SourceType.BeginPoliceElection } },
			{ Stage.PoliceSpeak, new SourceType[] { SourceType.Player1, SourceType.Speak } },
			{ Stage.PoliceVote, new SourceType[] { SourceType.BeginPoliceVote } },
			{ Stage.PoliceVoteCount, new SourceType[0] },
			{ Stage.PolicePKSpeak, new SourceType[] { SourceType.Player1, SourceType.Speak } },
			{ Stage.PolicePKVote, new SourceType[] { SourceType.BeginPoliceVote } },
			{ Stage.PolicePKVoteCount, new SourceType[0] },
			{ Stage.Result_N1, new SourceType[0] },
			{ Stage.PoliceHeres_N1, new SourceType[] { SourceType.ChangePoliceBadge } },
			{ Stage.LastWords_N1, new SourceType[] { SourceType.Player1, SourceType.HasLastWords } },
			{ Stage.Bear, new SourceType[0] },
			{ Stage.Speak_D2, new SourceType[] { SourceType.Player1, SourceType.Speak } },
			{ Stage.Vote_D2, new SourceType[] { SourceType.BeginExileVote } },
			{ Stage.VoteCount_D2, new SourceType[0] },
			{ Stage.PKSpeak_D2, new SourceType[] { SourceType.Player1, SourceType.Speak } },
			{ Stage.PKVote_D2, new SourceType[] { SourceType.BeginExileVote } },
			{ Stage.PKVoteCount_D2, new SourceType[0] },
			{ Stage.VoteResult_D2, new SourceType[0] },
			{ Stage.PoliceHeres_D2, new SourceType[] { SourceType.ChangePoliceBadge } },
			{ Stage.LastWords_D2, new SourceType[] { SourceType.Player1, SourceType.HasLastWords } }
		};
		/// <summary>
		/// Prefabs and dialog templates set in the inspector. The dialog ones are passed to
		/// DialogManager.CreateDialog each time a dialog is opened.
		/// </summary>
		public GameObject HeadPre;
		public GameObject RolePre;
		public GameObject MenuBoxPre;
		public GameObject ChatBoxItemPre;
		public PersonalInfoDialogManager UserInfoDialog;
		public GameObject SendActionDialog;
		public GameObject ThiefSelectDialog;
		public GameObject GameEndDialog;
		public GameObject MicQueueDialog;
		public GameObject VoteDialog;
		public InputField Send_Text;
		/// <summary>
		/// Seat count. Start replaces it with the room's user count or 16, and it bounds every seat
		/// check and head lookup.
		/// </summary>
		public int PlayerNumber = 9;
		/// <summary>
		/// The local player's zero-based seat. Anything outside 0..PlayerNumber-1, such as the
		/// initial -1, makes IsOnlooker return true.
		/// </summary>
		private short SeatID = -1;
		/// <summary>
		/// Fixed reference instant. Timers store timestamps as seconds since it, so Update measures
		/// elapsed time against the same clock.
		/// </summary>
		private DateTime SystemDate = DateTime.Now;
		/// <summary>
		/// Active countdowns by key: GameClock for the stage clock and WerewolfClock for the
		/// wolves' box. Update ticks each one and removes it when it reaches zero.
		/// </summary>
		public Dictionary<string, GameTimer> GameCountdownList = new Dictionary<string, GameTimer>();
		/// <summary>
		/// 存储投票记录 玩家被投的号码 -> 投他的玩家号
		/// </summary>
		private Dictionary<byte, string> VoteRecord = new Dictionary<byte, string>();
		/// <summary>
		/// Filled by AddMessage in Start. OnMessage indexes it directly, so every observed message
		/// ID needs a handler here.
		/// </summary>
		private Dictionary<MessageID,Action<IMessage>> GameMessageHandle = new Dictionary<MessageID, Action<IMessage>>();
		/// <summary>
		/// Game actions without an entry are silently ignored by DoGameActionMessage.
		/// </summary>
		private Dictionary<GameAction, Action<GameActionMessage>> GameActionHandle = new Dictionary<GameAction, Action<GameActionMessage>>();
		/// <summary>
		/// Coroutine factories keyed by stage % 200. Each receives the StageChanged message and the
		/// seconds to wait before showing controls.
		/// </summary>
		private Dictionary<Stage, Func<GameActionMessage, float, IEnumerator>> GameStageHandle = new Dictionary<Stage, Func<GameActionMessage, float, IEnumerator>>();
		/// <summary>
		/// User IDs, not seats, in speaking order as last sent by the server. Index 0 is the
		/// current speaker.
		/// </summary>
		private List<int> MicQueueList = new List<int>();
		/// <summary>
		/// Judge voice clips waiting to be played. Action handlers append to it, and
		/// RoomManager.PlayGameVoice flushes it, mostly from GameStageChanged, so clips from
		/// several messages play as one sequence.
		/// </summary>
		private List<SourceType> TempAudioList = new List<SourceType>();
		private bool isChat = true;
		/// <summary>
		/// Setting this also enables or disables the send button, keeping chat permission and the
		/// button in step. SendMessageButtonCB reads the backing field before sending.
		/// </summary>
		public bool IsChat
		{
			get { 
				return isChat; 
			}
			set { 
				isChat = value;
				transform.Find ("BottomBox/ButtonSend").GetComponent<Button> ().interactable = value;
			}
		}
		void Start()
		{
			Debug.Log("进入房间。");
			// Each registration subscribes this object to the message ID and stores its handler
			// together. Both must happen before messages can arrive.
			AddMessage(MessageID.JoinGame, DoJoinGameMessage);
			AddMessage(MessageID.Sit, DoSitMessage);
			AddMessage(MessageID.Stand, DoStandMessage);
			AddMessage(MessageID.Ready, DoReadyMessage);
			AddMessage(MessageID.StartGame, DoStartGameMessage);
			AddMessage(MessageID.EndGame, DoEndGameMessage);
			AddMessage(MessageID.GameAction, DoGameActionMessage);
			AddMessage (MessageID.ContinuePlay, DoContinuePlayMessage);
			AddMessage(MessageID.Chat, DoChatMessage);
			AddMessage(MessageID.Interaction, DoInteractionMessage);
			AddMessage(MessageID.MicrophoneSequence, DoMicrophoneSequenceMessage);
			AddMessage (MessageID.TitleCompleteNotify, DoTitleCompleteNotifyMessage);

			/* 初始化游戏消息句柄 */
			GameActionHandle.Add(GameAction.Deal, ActionDeal);
			GameActionHandle.Add(GameAction.Select, ActionSelect);
			GameActionHandle.Add(GameAction.Loves, ActionCupido);
			GameActionHandle.Add(GameAction.Recognize, ActionRecognize);
			GameActionHandle.Add(GameAction.Guard, ActionGuard);
			GameActionHandle.Add(GameAction.See, ActionCheck);
			GameActionHandle.Add(GameAction.Kill, ActionKill);
			GameActionHandle.Add(GameAction.KillResult, ActionKillResult);
			GameActionHandle.Add(GameAction.Save, ActionSave);
			GameActionHandle.Add(GameAction.Poison, ActionPoison);
			GameActionHandle.Add(GameAction.Police_Join, ActionPoliceJoin);
			GameActionHandle.Add(GameAction.Police_Quit, ActionPoliceQuit);
			GameActionHandle.Add(GameAction.Police_Vote, ActionPoliceVote);
			GameActionHandle.Add(GameAction.Police_Result, ActionPoliceResult);
			GameActionHandle.Add(GameAction.Police_Give, ActionPoliceGive);
			GameActionHandle.Add(GameAction.EndSpeak, ActionEndSpeak);
			GameActionHandle.Add(GameAction.Dead, ActionDead);
			GameActionHandle.Add(GameAction.Fire, ActionFire);
			GameActionHandle.Add(GameAction.Vote, ActionVote);
			GameActionHandle.Add(GameAction.VoteResult, ActionVoteResult);
			GameActionHandle.Add(GameAction.Suicide, ActionSuicide);
			GameActionHandle.Add(GameAction.Offline, GameOffline);
			GameActionHandle.Add(GameAction.Escape, GameEscape);
			GameActionHandle.Add(GameAction.StageChanged, GameStageChanged);

			// Some stages share one coroutine. Both PK speech stages use StagePKSpeak, and the
			// night and day badge and last-words stages use StagePoliceHeres and StageLastWords.
			GameStageHandle.Add(Stage.Seedtime, StageSeedtime);
			GameStageHandle.Add(Stage.Deal, StageDeal);
			GameStageHandle.Add(Stage.Select, StageSelect);
			GameStageHandle.Add(Stage.Cupido, StageCupido);
			GameStageHandle.Add(Stage.Lovers, StageLovers);
			GameStageHandle.Add(Stage.WildChild_N1, StageWildChild);
			GameStageHandle.Add(Stage.Guard_N1, StageGuard);
			GameStageHandle.Add(Stage.Seer_N1, StageSeer);
			GameStageHandle.Add(Stage.Kill_N1, StageKill);
			GameStageHandle.Add(Stage.Witch_N1, StageWitch);
			GameStageHandle.Add(Stage.PoliceJoin, StagePoliceJoin);
			GameStageHandle.Add(Stage.PoliceSpeak, StagePoliceSpeak);
			GameStageHandle.Add(Stage.PoliceVote, StagePoliceVote);
			GameStageHandle.Add(Stage.PoliceVoteCount, StagePoliceVoteCount);
			GameStageHandle.Add(Stage.PolicePKSpeak, StagePKSpeak);
			GameStageHandle.Add(Stage.PolicePKVote, StagePolicePKVote);
			GameStageHandle.Add(Stage.PolicePKVoteCount, StagePolicePKVoteCount);
			GameStageHandle.Add(Stage.Result_N1, StageResult);
			GameStageHandle.Add(Stage.PoliceHeres_N1, StagePoliceHeres);
			GameStageHandle.Add(Stage.LastWords_N1, StageLastWords);
			GameStageHandle.Add(Stage.Bear, StageBear);
			GameStageHandle.Add(Stage.Speak_D2, StageSpeak);
			GameStageHandle.Add(Stage.Vote_D2, StageVote);
			GameStageHandle.Add(Stage.VoteCount_D2, StageVoteCount);
			GameStageHandle.Add(Stage.PKSpeak_D2, StagePKSpeak);
			GameStageHandle.Add(Stage.PKVote_D2, StagePKVote_D2);
			GameStageHandle.Add(Stage.PKVoteCount_D2, StagePKVoteCount);
			GameStageHandle.Add(Stage.VoteResult_D2, StageVoteResult);
			GameStageHandle.Add(Stage.PoliceHeres_D2, StagePoliceHeres);
			GameStageHandle.Add(Stage.LastWords_D2, StageLastWords);

			// A room size with no layout falls back to 16 seats, and everything below uses this
			// adjusted count.
			PlayerNumber = RoomManager.RoomConfig.UserCount;
			if (!Locations.ContainsKey (PlayerNumber)) {
				PlayerNumber = 16;
			}

			// Published before the heads are built, so other code can reach this canvas.
			// ShowVoteResult itself goes through RoomManager.RootCanvas.ShowVoteBox.
			RoomManager.RootCanvas = this;

			// 初始化头像
			InitPlayer ();
			// 初始化角色队列
			InitRoleBox ();

			// 初始化游戏数据
			if (DataRuntime.ContinuePlayMessageCache == null) {
				// Fresh entry. The seat comes from RoomManager, and _users gets one zero per seat
				// so every seat index is valid before any sit message arrives.
				SeatID = RoomManager.SeatID;
				GameData.Data._users.Clear();
				for (int i = 0; i < PlayerNumber; i++) {
					GameData.Data._users.Add(0);
				}
				InitGame ();
			} else {
				// Reconnect entry. The cached ContinuePlay data replaces the game data wholesale,
				// and the cache is cleared so the next Start takes the fresh path. GameReconnect
				// then rebuilds the heads from that data.
				GameData.Data = DataRuntime.ContinuePlayMessageCache._data;
				DataRuntime.ContinuePlayMessageCache = null;
				GameReconnect ();
			}

			// Rooms of type 0 show the table's name, and other room types show the table's numeric
			// id.
			if (DataRuntime.RoomMap [DataRuntime.tableMap [RoomManager.TableID]._roomId]._type == 0) {
				transform.Find ("RoomNumberBox/RoomID").GetComponent<Text> ().text = DataRuntime.tableMap [RoomManager.TableID]._name;
			} else {
				transform.Find("RoomNumberBox/RoomID").GetComponent<Text>().text = DataRuntime.tableMap [RoomManager.TableID]._id.ToString ();
			}
		}

		void Update()
		{
			// 倒计时更新
			if (GameCountdownList.Count > 0) 
			{
				// Elapsed time is measured from SystemDate rather than frame time. A timer only
				// ticks once more than one second has passed since its timestamp, and then by
				// whole seconds.
				float nowDate = (float)(DateTime.Now - SystemDate).TotalSeconds;
				for (int i = 0; i < GameCountdownList.Count; i++) 
				{
					KeyValuePair<string, GameTimer> pair = GameCountdownList.ElementAt (i);
					GameTimer timer = pair.Value;
					if (timer._time >= 0 && nowDate - timer._timestamp > 1f) 
					{
						// With timestamp 10.0 and now 12.4, relTime is 2, so the timestamp moves
						// to 12.0 and _time drops by 2. The 0.4 s remainder counts toward the next
						// tick instead of being lost.
						float relTime = Mathf.Floor (nowDate - timer._timestamp);
						timer._timestamp += relTime;
						timer._time -= (int)relTime;
						// At zero the display callback receives 0 before EndCB runs, and the timer
						// is removed so it does not fire again.
						if (timer._time <= 0) 
						{
							timer.TimerChangeCB (0);
							timer.EndCB ();
							GameCountdownList.Remove (pair.Key);
						} else {
							timer.TimerChangeCB (timer._time);	
						}
					}
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws if the same ID is registered twice, so each message ID can be
		/// added only once per instance.
		/// </summary>
		void AddMessage (MessageID id, Action<IMessage> action)
		{
			DataRuntime.AddObserver (this, id);
			GameMessageHandle.Add (id, action);
		}

		/// <summary>
		/// 创建一个操作确认窗口.
		/// </summary>
		/// <param name="str">操作类型.</param>
		/// <param name="seat">目标座位号.</param>
		public void CreateActionDialog(string str, byte seat = 255){
			// The seat picked on a head is passed through InitDialog and handed back to the
			// confirm callback when the player accepts; 255 means no target.
			GameObject dialog = DialogManager.CreateDialog (SendActionDialog);
			SendActionDialog _script = dialog.GetComponent<SendActionDialog> ();
			switch (str) {
			case "Cupido_Set":
				// Needs at least two seats already flagged BeLover in GameData. The first two are
				// shown as seat + 1.
				List<byte> lovers = GetLovers ();
				_script.InitDialog (string.Format ("您确定将{0}号玩家和{1}号玩家设置为恋人吗？", lovers [0] + 1, lovers [1] + 1), 255, CupidoLoveEnterCB, CupidoLoveCancelCB);
				break;
			case "WildChild_Select":
				// Actions that need a real target stop here when seat is 255.
				if (seat == 255) {
					break;
				}
				_script.InitDialog (string.Format ("您确定要选择{0}号玩家为榜样吗？", seat + 1), seat, WildChildSelectCB, null);
				break;
			case "Guard":
				if (seat == 255) {
					break;
				}
				_script.InitDialog (string.Format ("您确定今晚选择保护{0}号玩家吗？", seat + 1), seat, GuardCB, null);
				break;
			case "Seer_Check":
				if (seat == 255) {
					break;
				}
				_script.InitDialog (string.Format ("您确定查看{0}号玩家的身份吗？", seat + 1), seat, SeerCheckEnterCB, null);
				break;
			case "Werewolf_Kill":
				// There is no 255 check here, because a kill confirmation always names a seat. The
				// separate Werewolf_Undo case covers skipping the kill.
				_script.InitDialog (string.Format ("您确定要杀死{0}号玩家吗？", seat + 1), seat, WereWolfKillCB, null);
				break;
			case "Werewolf_Undo":
				_script.InitDialog ("您确定今晚不想杀人吗？", seat, WereWolfUndoCB, null);
				break;
			case "Werewolf_Suicide":
				_script.InitDialog ("自爆后您将出局，直接进入夜晚。您确定要自爆吗？", seat, WereWolfSuicideCB, null);
				break;
			case "Witch_Save":
				_script.InitDialog (string.Format ("你确定要使用解药吗？", seat + 1), seat, WitchSaveEnterCB, null);
				break;
			case "Witch_Poison":
				if (seat == 255) {
					break;
				}
				_script.InitDialog (string.Format ("您确定要对{0}号玩家使用毒药吗？", seat + 1), seat, WitchPoisonEnterCB, null);
				break;
			case "Police_Join":
				_script.InitDialog ("你确定要竞选警长吗？", seat, PoliceJoinEnterCB, null);
				break;
			case "Police_Quit":
				_script.InitDialog ("你确定要退出竞选警长吗？", seat, PoliceQuitEnterCB, null);
				break;
			case "Police_Vote":
				// For police votes, exile votes and the hunter, 255 is a valid choice that
				// switches the text to abstaining or not using the skill. The same callback then
				// sends it.
				_script.InitDialog (seat == 255 ? "你确定要弃票吗？" : string.Format ("你确定要选{0}号玩家当警长吗？", seat + 1), seat, PoliceVoteEnterCB, null);
				break;
			case "Police_Fly":
				if (seat == 255) {
					break;
				}
				_script.InitDialog (string.Format ("你确定要把警长让给{0}号玩家吗？", seat + 1), seat, PoliceFlyEnterCB, null);
				break;
			case "Hunter_Fire":
				_script.InitDialog (seat == 255 ? "您确定不发动技能吗？" : string.Format ("你确定要对{0}号玩家发动技能吗？", seat + 1), seat, FireEnterCB, null);
				break;
			case "Vote":
				_script.InitDialog (seat == 255 ? "你确定要弃票吗？" : string.Format ("你确定要把票投给{0}号玩家吗？", seat + 1), seat, VoteEnterCB, null);
				break;
			case "Speak_End":
				_script.InitDialog ("你要结束发言吗？", seat, SpeakEndEnterCB, null);
				break;
			case "Undo":
				_script.InitDialog ("您确定不作任何操作吗？", seat, UndoCB, null);
				break;
			}
		}

		/// <summary>
		/// 关闭所有操作确认窗口.
		/// </summary>
		void CloseActionDialog(){
			// Searches the whole CanvasDialog object, so it closes confirmation dialogs whoever
			// opened them.
			foreach (var child in GameObject.Find ("CanvasDialog").GetComponentsInChildren<SendActionDialog> ()) {
				child.Close ();
			}
		}

		/// <summary>
		/// 丘比特确认情侣.
		/// </summary>
		void CupidoLoveEnterCB(byte seat){
			List<byte> lovers = GetLovers ();
			// Both lovers go out in one action as to0 and to1. They are taken from the BeLover
			// flags, not from the seat argument.
			RoomManager.SendPlayerAction (GameAction.Loves, lovers [0], lovers [1]);
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 丘比特取消情侣选择.
		/// </summary>
		void CupidoLoveCancelCB(byte seat){
			// Clears every lover mark and shows the Love button on every head again, so Cupid can
			// choose again.
			foreach (HeadBoxCtrl child in GetComponentsInChildren<HeadBoxCtrl> ()) {
				child.ShowLoverCard (false);
				child.ShowCtrlButton ("GameCtrlBtn/Love.png");
			}
		}

		/// <summary>
		/// 野孩子确认榜样.
		/// </summary>
		void WildChildSelectCB(byte seat){
			// Single-target actions send the target in to0 and 255 in to1.
			RoomManager.SendPlayerAction (GameAction.Recognize, seat, 255);
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 守卫确认守护.
		/// </summary>
		void GuardCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Guard, seat, 255);
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 预言家确认验人.
		/// </summary>
		void SeerCheckEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.See, seat, 255);
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 狼人确认杀人.
		/// </summary>
		void WereWolfKillCB(byte seat){
			// Unlike most confirm callbacks, this one leaves the seat buttons visible.
			// ActionKillResult hides them once the kill is settled.
			RoomManager.SendPlayerAction (GameAction.Kill, seat, 255);
		}

		/// <summary>
		/// 狼人确认弃刀.
		/// </summary>
		void WereWolfUndoCB(byte seat){
			// Sends a Kill with the seat it was given. EnterButton1CB opens this dialog with the
			// default 255, so the kill goes out without a target.
			RoomManager.SendPlayerAction (GameAction.Kill, seat, 255);
		}

		/// <summary>
		/// 狼人确认自爆.
		/// </summary>
		void WereWolfSuicideCB(byte seat){
			// Self-destruct carries no target. The enter button is cleared and the seat buttons
			// hidden at once.
			RoomManager.SendPlayerAction (GameAction.Suicide, 255, 255);
			ShowEnterButton ();
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 女巫确认使用解药.
		/// </summary>
		void WitchSaveEnterCB(byte seat){
			// Save carries no target. The victim was only reported to the witch in StageWitch.
			RoomManager.SendPlayerAction (GameAction.Save, 255, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 女巫确认使用毒药.
		/// </summary>
		void WitchPoisonEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Poison, seat, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认上警.
		/// </summary>
		void PoliceJoinEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Police_Join, 255, 255);
			ShowEnterButton ();
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 确认退警.
		/// </summary>
		void PoliceQuitEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Police_Quit, 255, 255);
			// After quitting, a candidate who is still speaking (IsChat true) keeps the end-speech
			// button. Anyone else has both enter buttons cleared.
			if (IsChat) {
				ShowEnterButton ("结束发言");
			} else {
				ShowEnterButton ();
			}
		}

		/// <summary>
		/// 确认警长投票.
		/// </summary>
		void PoliceVoteEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Police_Vote, seat, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认移交警徽.
		/// </summary>
		void PoliceFlyEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Police_Give, seat, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认发动技能.
		/// </summary>
		void FireEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Fire, seat, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认不开枪.
		/// </summary>
		void NoFireEnterCB(byte seat){
			// Only a hunter sends the no-fire action (Fire to 255). For other roles this only
			// clears the controls.
			if (GameData.Data._role == Role.Hunter) {
				RoomManager.SendPlayerAction (GameAction.Fire, 255, 255);
			}
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认放逐投票.
		/// </summary>
		void VoteEnterCB(byte seat){
			RoomManager.SendPlayerAction (GameAction.Vote, seat, 255);
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 确认结束发言.
		/// </summary>
		void SpeakEndEnterCB(byte seat){
			// Only the current turn holder can end a speech. The mic is closed and chat disabled
			// locally before EndSpeak is sent.
			if (GameData.Data._currentChairId == SeatID) {
				RoomManager.CloseMic ();
				IsChat = false;
				RoomManager.SendPlayerAction (GameAction.EndSpeak, 255, 255);
				ShowEnterButton ();
			}
		}

		/// <summary>
		/// 确认不作操作.
		/// </summary>
		void UndoCB(byte seat){
			// Sends nothing and only clears the local controls, so skipping an action is left to
			// the stage clock.
			ShowEnterButton ();
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 消息队列响应 signal == base.SendMessage()
		/// </summary>
		/// <param name="msg">Message.</param>
		private void OnMessage(IMessage msg)
		{
			// The handler runs after GameData.Save has received the message. An ID with no
			// registered handler throws a KeyNotFoundException here.
			GameData.Save(msg);
			GameMessageHandle[(MessageID)msg._header._id](msg);
		}

		/// <summary>
		/// 收到用户进入房间消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoJoinGameMessage(IMessage message)
		{
			JoinGameMessage msg = (JoinGameMessage)message;
			Debug.LogFormat("收到用户进入房间消息 ---- {0}号玩家进入房间{1};{2};{3}", msg._chairId, msg._userId, msg._tableId, msg._chairId);

			// A negative table id for the local user means the local user has left, so the scene
			// switches to the hall. The rest of the handler still runs for that chair.
			if (msg._userId == DataRuntime.UserData._id && msg._tableId < 0) {
				OutRoom ();
				MessageBoxManager.HideLoading ();
			}

			// Chair ids outside 0..PlayerNumber-1 have no head box, so nothing else is updated for
			// them.
			if (msg._chairId < 0 || msg._chairId >= PlayerNumber) 
			{
				return;
			}

			HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._chairId + 1)).GetComponent<HeadBoxCtrl>();

			// During play a departing player keeps the seat and is only marked offline, or escaped
			// if that flag is set. Outside play the seat is emptied or filled.
			if (RoomManager.GameCurrentStatus == GameStatus.Playing) {
				Status p = GameData.Data._status [msg._chairId];
				p.Offline = msg._tableId < 0;
				if (p.Escape) {
					head_box.SetPlayerEscape (true);
				} else {
					head_box.SetPlayerOffLine (p.Offline);
				}
			} else {
				if (msg._tableId < 0) {
					head_box.SetPlayerStandUp (msg._userId);
				} else {
					head_box.SetPlayerSitDown (DataRuntime.UserDataMap [msg._userId]);
				}
			}

			// The nickname lookup has no fallback, so the user must be in UserDataMap when this
			// runs.
			if (LocalStorage.ShowEnterMessage) {
				RoomManager.AddMessageToChatBox (string.Format (msg._tableId < 0 ? "{0}离开房间" : "{0}进入房间", 
					DataRuntime.UserDataMap [msg._userId]._nickname));
			}
		}

		/// <summary>
		/// 收到用户坐下消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoSitMessage(IMessage message)
		{
			SitMessage msg = (SitMessage)message;
			if (msg._chairId < 0 || msg._chairId >= PlayerNumber) 
			{
				return;
			}
			Debug.LogFormat("收到用户坐下消息 ---- {0}号玩家坐下{1};{2};{3}", msg._chairId, msg._userId, msg._tableId, msg._chairId);
			HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._chairId + 1)).GetComponent<HeadBoxCtrl>();
			head_box.SetPlayerSitDown(DataRuntime.UserDataMap[msg._userId]);

			// The offset passed to MoveHeadBoxes is (old seat + PlayerNumber - new seat) %
			// PlayerNumber; adding PlayerNumber keeps it non-negative. Moving from seat 2 to seat
			// 5 in a 9-seat room gives (2 + 9 - 5) % 9 = 6. It is computed before SeatID is
			// overwritten, and the new seat is then copied into RoomManager and GameData.
			if (msg._userId == DataRuntime.UserData._id) {
				// 设置位置
				RoomManager.MoveHeadBoxes((SeatID + PlayerNumber - msg._chairId) % PlayerNumber);
				SeatID = msg._chairId;
				RoomManager.SeatID = msg._chairId;
				GameData.Data._chairId = msg._chairId;
				RoomManager.GameCurrentStatus = GameStatus.Sit;
				ShowMicButton ();

				MessageBoxManager.HideLoading ();
			}

			if (LocalStorage.ShowSitMessage) {
				RoomManager.AddMessageToChatBox (string.Format ("{0}在{1}号位置坐下", 
					DataRuntime.UserDataMap [msg._userId]._nickname, msg._chairId + 1));
			}
		}

		/// <summary>
		/// 收到用户站起消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoStandMessage(IMessage message)
		{
			StandMessage msg = (StandMessage)message;
			if (msg._chairId < 0 || msg._chairId >= PlayerNumber) 
			{
				return;
			}
			Debug.LogFormat("收到用户站起消息 ---- {0}号玩家站起{1};{2};{3}", msg._chairId, msg._userId, msg._tableId, msg._chairId);
			HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._chairId + 1)).GetComponent<HeadBoxCtrl>();
			head_box.SetPlayerStandUp(msg._userId);

			if (msg._userId == DataRuntime.UserData._id) {
				RoomManager.GameCurrentStatus = GameStatus.Stand;
			}
		}

		/// <summary>
		/// 收到用户准备消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoReadyMessage(IMessage message)
		{
			ReadyMessage msg = (ReadyMessage)message;
			if (msg._chairId < 0 || msg._chairId >= PlayerNumber) 
			{
				return;
			}
			Debug.LogFormat("收到用户准备消息 ---- {0}号玩家准备{1};{2};{3}", msg._chairId, msg._userId, msg._tableId, msg._chairId);
			HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._chairId + 1)).GetComponent<HeadBoxCtrl>();
			head_box.SetPlayerReady();

			if(msg._userId == DataRuntime.UserData._id){
				RoomManager.GameCurrentStatus = GameStatus.Ready;
			}
		}

		/// <summary>
		/// 收到游戏开始消息
		/// </summary>
		private void DoStartGameMessage(IMessage message)
		{
			StartGameMessage msg = (StartGameMessage)message;
			transform.Find("Background/ID").GetComponent<Text>().text = msg._inningId;
			Debug.Log("收到游戏开始消息");
			// Only status 0 starts play. The mic queue is hidden and emptied, the mic closed and
			// the buttons cleared. The BeginGame voice is queued so it plays with the first
			// stage's voices.
			if(msg._status == 0)
			{
				RoomManager.GameCurrentStatus = GameStatus.Playing;
				IsChat = false;
				transform.Find ("ButtonMicList").gameObject.SetActive (false);
				MicQueueList.Clear ();
				TempAudioList.Clear ();
				RoomManager.CloseMic ();
				ShowEnterButton ();
				HideAllCtrlBtn ();
				TempAudioList.Add (SourceType.BeginGame);
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray[SourceType.BeginGame]);
			}
		}
		/// <summary>
		/// 收到游戏结束消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoEndGameMessage(IMessage message)
		{
			EndGameMessage msg = (EndGameMessage)message;
			Debug.Log("收到游戏结束消息");
			// Maps the winning side to its judge voice. The EndGame clip and the side's clip are
			// appended after any clips already queued and played together.
			Dictionary<Role, SourceType> dic = new Dictionary<Role, SourceType> () {
				{ Role.Villager, SourceType.GoodManWin },
				{ Role.Werewolf, SourceType.WerewolfWin },
				{ Role.Cupido, SourceType.ThirdPartyWin }
			};
			RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.EndGame] + "," + AppConfig.JudgeAudioArray [dic [msg._winners]]);
			TempAudioList.Add (SourceType.EndGame);
			TempAudioList.Add (dic [msg._winners]);
			RoomManager.PlayGameVoice (TempAudioList);
			MusicManager.ToggleBackgroundMusic (MusicType.None);
			ShowGameEndBox (msg);
			AudioManager.PlayOneShot (msg.IsWinner ? SourceType.Victory : SourceType.Failure);
			// Players flagged offline are shown standing up once the game ends. Each head's own
			// SeatID indexes the status list.
			foreach (HeadBoxCtrl child in GetComponentsInChildren<HeadBoxCtrl> ()) {
				if (GameData.Data._status [child.SeatID].Offline) {
					child.SetPlayerStandUp (child.GetUserID ());
				}
			}
			// Resets the board for the next round with the same SeatID, then restores the pre-game
			// mic queue and ready buttons.
			InitGame ();
			ShowMicButton ();
			RoomManager.AddMessageToChatBox ("\n===============\n");
		}
		/// <summary>
		/// 收到游戏行为消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoGameActionMessage(IMessage message)
		{
			// Game actions are dropped unless the local status is Playing, which covers both
			// sitting before the game and the time after it ends.
			if (RoomManager.GameCurrentStatus != GameStatus.Playing) 
			{
				return;
			}
			GameActionMessage msg = (GameActionMessage)message;
			if (GameActionHandle.ContainsKey ((GameAction)msg._action)) {
				GameActionHandle [(GameAction)msg._action] (msg);
			}
		}

		/// <summary>
		/// 收到聊天消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoChatMessage(IMessage message)
		{
			ChatMessage msg = (ChatMessage)message;
			Debug.LogFormat("收到聊天消息 ---- {0}号:{1}", msg._chairId, msg._content);
			// The sender's own line is skipped, because SendMessageButtonCB has already added it
			// locally.
			if (msg._chairId != SeatID) {
				RoomManager.AddMessageToChatBox (string.Format("{0}号:{1}", msg._chairId + 1, msg._content));
			}
		}

		/// <summary>
		/// 收到麦序列表消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoMicrophoneSequenceMessage(IMessage message)
		{
			MicrophoneSequenceMessage msg = (MicrophoneSequenceMessage)message;
			Debug.LogFormat ("收到麦序列表消息");
			HideSpeakingNumber ();
			// The list is replaced, not merged, and any open MicQueueDialog is refreshed from it.
			MicQueueList = msg._users;
			ShowMicButton ();
			foreach (var child in GameObject.Find ("CanvasDialog").GetComponentsInChildren<MicQueueDialog> ()) {
				child.RefreshList (MicQueueList);
			}
			// Only the user at index 0 gets an open mic. That speaker's seat is the speaker's
			// position in GameData.Data._users, and -1 (not seated) skips the highlight.
			if (MicQueueList.Count > 0) {
				if (MicQueueList [0] == DataRuntime.UserData._id) {
					Debug.Log ("自己发言");
					RoomManager.OpenMic ();
				} else {
					RoomManager.CloseMic ();
				}
				int index = GameData.Data._users.FindIndex (x => x == MicQueueList [0]);
				if (index >= 0) {
					HideSpeakingNumber ();
					HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", index + 1)).GetComponent<HeadBoxCtrl> ();
					if (head_box) {
						head_box.SetSpeaking (true);
					}
					// Because LastSpeakerSeat is static, a repeated sequence message for the same
					// speaker does not announce them again. An empty queue resets it to 255, so
					// the next speaker is announced.
					if (LastSpeakerSeat != index) {
						RoomManager.AddMessageToChatBox (string.Format ("{0}号玩家开始发言", index + 1));
					}
					LastSpeakerSeat = (byte)index;
				}
			} else {
				RoomManager.CloseMic ();
				LastSpeakerSeat = 255;
			}
			// The server's remaining seconds drive the shared clock, and 0 or less stops it.
			SetGameClock (msg._leftSeconds);
		}
		/// <summary>
		/// Static, so it outlives this component. OutRoom resets it to 255.
		/// </summary>
		private static byte LastSpeakerSeat = 255;

		/// <summary>
		/// 收到成就达成消息: 弹窗 + 语音消息
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoTitleCompleteNotifyMessage(IMessage message)
		{
			TitleCompleteNotifyMessage msg = (TitleCompleteNotifyMessage)message;
			Debug.LogFormat ("收到成就达成通知: userid = {0}; _achieveId = {1}; _level = {2}", 
				msg._userId, msg._achieveId, msg._level);
			// Only the local user's achievements pop up. The TitleMap key is the sum _achieveId +
			// _level.
			if (msg._userId == DataRuntime.UserData._id) {
				ShowTitleCompleteNotifyBox (DataRuntime.TitleMap [msg._achieveId + msg._level]._icon);
			}
		}

		/// <summary>
		/// 断线重连响应
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoContinuePlayMessage(IMessage message)
		{
			Debug.Log("收到断线重连消息");
			// OnMessage has already passed this message to GameData.Save, so the rebuild reads
			// whatever GameData.Data holds now.
			GameReconnect ();
		}

		/// <summary>
		/// 使用互动道具响应
		/// </summary>
		/// <param name="message">Message.</param>
		private void DoInteractionMessage(IMessage message)
		{
			InteractionMessage msg = (InteractionMessage)message;
			Debug.Log("收到使用互动道具消息");
			// Known props whose type is not 4 produce no message or animation. Prop ids missing
			// from GoodsMap fall through and are shown.
			if (DataRuntime.GoodsMap.ContainsKey (msg._propId) && DataRuntime.GoodsMap [msg._propId]._type != 4) {
				return;
			}
			RoomManager.AddMessageToChatBox (string.Format ("{0}给{1}送了{2}", 
				DataRuntime.UserDataMap [msg._from]._nickname, DataRuntime.UserDataMap [msg._to]._nickname, DataRuntime.PropMap [msg._propId]._name));
			// FindIndex returns -1 for a user not in _users. Under default unchecked arithmetic
			// the byte cast turns that into 255, the no-seat value used elsewhere.
			PrankAnimation.RunAction ((byte)GameData.Data._users.FindIndex (x => x == msg._from), 
				(byte)GameData.Data._users.FindIndex (x => x == msg._to), 
				DataRuntime.PropMap [msg._propId]._animation);
		}

		/// <summary>
		/// 玩家请求动作——发牌
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionDeal(GameActionMessage msg){
			Debug.LogFormat ("发牌，座位号 {0} 玩家是职业是 {1}", msg._to0 + 1, AppConfig.GetRoleName (msg._to1));
			// to0 is the seat and to1 the role id. The role card is shown on that head and, for
			// the local seat, flipped onto the large card.
			SetPlayerRole (msg._to0, msg._to1);
		}

		/// <summary>
		/// 玩家请求动作——选牌
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionSelect(GameActionMessage msg){
			Debug.LogFormat ("你选择了 {0} 职业", AppConfig.GetRoleName(msg._to0));
			RoomManager.AddMessageToChatBox ("<color=#00FFFF>你的职业发生变更</color>");
		}

		/// <summary>
		/// 玩家请求动作——丘比特选择
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionCupido(GameActionMessage msg){
			Debug.LogFormat ("你指认{0}号玩家和{1}号玩家为情侣", msg._to0, msg._to1);
			RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>{0}号玩家和{1}号玩家成为情侣</color>", msg._to0 + 1, msg._to1 + 1));
			HideAllCtrlBtn ();
			CloseActionDialog ();
		}

		/// <summary>
		/// 玩家请求动作——野孩子选择
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionRecognize(GameActionMessage msg){
			Debug.LogFormat ("你认了{0}号玩家为榜样", msg._to0);
			RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>你认了{0}号玩家为榜样</color>", msg._to0 + 1));
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 玩家请求动作——守卫选择
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionGuard(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家守护了{1}号玩家", msg._from, msg._to0);
			RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>你守护了{1}号玩家</color>", msg._from + 1, msg._to0 + 1));
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 玩家请求动作——预言家检查
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionCheck(GameActionMessage msg){
			Debug.LogFormat ("预言家验人");
			// A to1 of 0 is reported as good and 1 as werewolf. Any other value adds no chat line
			// but still clears the buttons.
			if (msg._to1 == 0) {
				RoomManager.AddMessageToChatBox (string.Format ("<color=#00FFFF>{0}号玩家是好人</color>", msg._to0 + 1));
			} else if (msg._to1 == 1) {
				RoomManager.AddMessageToChatBox (string.Format ("<color=#00FFFF>{0}号玩家是狼人</color>", msg._to0 + 1));
			}
			HideAllCtrlBtn ();
		}

		/// <summary>
		/// 玩家请求动作——狼人杀人
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionKill(GameActionMessage msg){
			Debug.LogFormat ("{0}号狼人想杀{1}号玩家", msg._from, msg._to0);
			// Each wolf's current pick is passed on as (from, to0) to the controller in
			// RoomNumberBox.
			RoomNumberBoxCtrl boxCtrl = transform.Find("RoomNumberBox").GetComponent<RoomNumberBoxCtrl>();
			boxCtrl.SetWolfHandle (msg._from, msg._to0);
		}

		/// <summary>
		/// 玩家请求动作——狼人杀人结果
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionKillResult(GameActionMessage msg){
			Debug.LogFormat ("狼人杀了{0}号玩家", msg._to0);
			// A to0 of 255 means no kill, reported as no agreement among the wolves or a skipped
			// kill.
			if (msg._to0 == 255) {
				RoomManager.AddMessageToChatBox ("<color=#00FFFF>狼人没有统一意见或弃刀</color>");
			} else {
				RoomManager.AddMessageToChatBox (string.Format ("<color=#00FFFF>狼人杀了{0}号玩家</color>", msg._to0 + 1));
			}
			// The result closes the wolves' turn: chat is disabled, buttons cleared, and the wolf
			// box timer ended and removed.
			IsChat = false;
			ShowEnterButton ();
			HideAllCtrlBtn ();
			HideWerewolfCtrlBox ();
		}

		/// <summary>
		/// 玩家请求动作——女巫救人
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionSave(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家把解药给了{1}号玩家", msg._from, msg._to0);
			RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>你把解药给了{0}号玩家</color>", msg._to0 + 1));
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 玩家请求动作——女巫杀人
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoison(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家毒杀了{1}号玩家", msg._from, msg._to0);
			RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>你毒杀了{0}号玩家</color>", msg._to0 + 1));
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 玩家请求动作——参与竞选
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoliceJoin(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家上警", msg._from);
			HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl> ();
			// The local player gets a confirmation line the first time, while the sheriff card is
			// not yet active. Anyone else, or a repeat, gets the public line. Card state 2 is the
			// candidate mark, the same value GameReconnect uses for joined candidates.
			if (msg._from == SeatID && !head_box.transform.Find ("SheriffCard").gameObject.activeSelf) {
				RoomManager.AddMessageToChatBox (string.Format("成功报名上警", msg._from + 1));
			} else {
				RoomManager.AddMessageToChatBox (string.Format ("{0}号玩家上警", msg._from + 1));
			}
			head_box.ShowSheriffCard (2);
			ShowEnterButton ();
		}

		/// <summary>
		/// 玩家请求动作——退出竞选
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoliceQuit(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家退警", msg._from);
			RoomManager.AddMessageToChatBox (string.Format("{0}号玩家退警", msg._from + 1));
			HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl> ();
			// Card state 3 marks a candidate who quit, matching GameReconnect.
			head_box.ShowSheriffCard (3);
		}

		/// <summary>
		/// 玩家请求动作——警长竞选投票
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoliceVote(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家选{1}号玩家当警长", msg._from, msg._to0);
			// Only votes cast during the police vote or police PK vote stages are recorded.
			if (msg._stage % 200 == (int)Stage.PoliceVote || msg._stage % 200 == (int)Stage.PolicePKVote) {
				AddVoteRecord (msg._from, msg._to0);
			}
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 玩家请求动作——警长竞选结果
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoliceResult(GameActionMessage msg){
			// A to0 of 255 means nobody was elected. SetSheriff(255) then matches no head and
			// hides every sheriff card.
			if (msg._to0 == 255) {
				Debug.LogFormat ("没人当选警长 ---- Data({0} | {1} | {2}", msg._stage, msg._from, msg._to0, msg._to1);
				TempAudioList.Add (SourceType.Nonuser);
				TempAudioList.Add (SourceType.BePolice);
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.Nonuser] + AppConfig.JudgeAudioArray [SourceType.BePolice]);
				SetSheriff (msg._to0);
			} else {
				// The tally is shown before the winner is announced, and ShowVoteResult clears
				// VoteRecord as it does so.
				ShowVoteResult (false);
				Debug.LogFormat ("{0}号玩家当选警长 ---- Data({1} | {2} | {3}", msg._to0, msg._stage, msg._from, msg._to0, msg._to1);
				// SourceType.GoodMan1 + seat selects the member that many places after GoodMan1,
				// so seat 3 gives GoodMan1 + 3.
				TempAudioList.Add (SourceType.GoodMan1 + msg._to0);
				TempAudioList.Add (SourceType.BePolice);
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._to0] + AppConfig.JudgeAudioArray [SourceType.BePolice]);
				SetSheriff (msg._to0);
			}
		}

		/// <summary>
		/// 玩家请求动作——警长移交
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionPoliceGive(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家把警徽给了{1}号玩家", msg._from, msg._to0);
			// The giver always loses the badge. A receiver of 255 destroys the badge instead of
			// passing it on.
			GameData.Data._status [msg._from].BePolice = false;
			if (msg._to0 == 255) {
				TempAudioList.Add (SourceType.GoodMan1 + msg._from);
				TempAudioList.Add (SourceType.ScrapPoliceBadge);
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._from] + AppConfig.JudgeAudioArray [SourceType.ScrapPoliceBadge]);
				PrankAnimation.RunAction (msg._from, msg._to0, "destroy_sheriff");
			} else {
				PrankAnimation.RunAction (msg._from, msg._to0, "give_sheriff");
				GameData.Data._status [msg._to0].BePolice = true;
				TempAudioList.Add (SourceType.GoodMan1 + msg._from);
				TempAudioList.Add (SourceType.FlyPoliceBadgeTo);
				TempAudioList.Add (SourceType.GoodMan1 + msg._to0);
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._from] + 
					AppConfig.JudgeAudioArray [SourceType.FlyPoliceBadgeTo] + 
					AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._to0]);
			}
			HideAllCtrlBtn ();
			ShowEnterButton ();
		}

		/// <summary>
		/// 玩家请求动作——结束发言
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionEndSpeak(GameActionMessage msg){
			Debug.LogFormat ("玩家{0}结束发言", msg._from);
		}

		/// <summary>
		/// 玩家死亡.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionDead(GameActionMessage msg){
			// A _from of 255 marks a night with no deaths.
			if (msg._from == 255) {
				Debug.Log ("昨晚平安夜，没有玩家死亡");
				RoomManager.AddMessageToChatBox ("昨天晚上平安夜");
				TempAudioList.Add (SourceType.LastNight);
				TempAudioList.Add (SourceType.SilentNight);
			} else {
				Debug.LogFormat ("玩家{0}死亡", msg._from);
				RoomManager.AddMessageToChatBox (string.Format("{0}号玩家出局", msg._from + 1));
				transform.Find(string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl> ().SetPlayerDead ();
				// A to0 of 1 means the dead player may use a skill. These clips are played and
				// cleared at once instead of waiting for the next stage change, and the clock is
				// reset to the table's daylight length.
				if (msg._to0 == 1) {
					RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.WaitForSkill]);
					TempAudioList.Add (SourceType.GoodMan1 + msg._from);
					TempAudioList.Add (SourceType.GetOut);
					TempAudioList.Add (SourceType.WaitForSkill);
					RoomManager.PlayGameVoice (TempAudioList);
					TempAudioList.Clear ();
					if (GameData.Data._role == Role.Hunter) {
						Debug.LogFormat ("是否发动技能", msg._from);
						RoomManager.AddMessageToChatBox (string.Format("<color=#00FFFF>你可以开枪带走一位玩家</color>", msg._from + 1));
						// ShowCtrlBtnWithoutDead and ShowEnterButton do nothing while the local
						// seat is flagged dead, so the flag is cleared around the two calls and
						// then set to true again. The buttons stay visible afterwards. The true
						// argument leaves the local head without a button.
						GameData.Data._status [SeatID].Dead = false;
						ShowCtrlBtnWithoutDead ("GameCtrlBtn/Gun.png", true);
						ShowEnterButton ("不开枪");
						GameData.Data._status [SeatID].Dead = true;
					}
					SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsDaylight);
				} else {
					TempAudioList.Add (SourceType.GoodMan1 + msg._from);
					TempAudioList.Add (SourceType.GetOut);
				}
				// A local player who dies can no longer type.
				if (msg._from == SeatID) {
					IsChat = false;
				}
			}
		}

		/// <summary>
		/// 猎人枪杀玩家.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionFire(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家枪杀了{1}号玩家", msg._from, msg._to0);
			// The three clips read shooter, skill, target. The gunshot plays immediately, while
			// the clips wait for the next flush.
			TempAudioList.Add (SourceType.GoodMan1 + msg._from);
			TempAudioList.Add (SourceType.UseSkill);
			TempAudioList.Add (SourceType.GoodMan1 + msg._to0);
			RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._from] + 
				AppConfig.JudgeAudioArray [SourceType.UseSkill] + 
				AppConfig.JudgeAudioArray [SourceType.GoodMan1 + msg._to0]);
			AudioManager.PlayOneShot (SourceType.HunterGun);
		}

		/// <summary>
		/// 玩家参与投票.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionVote(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家投票放逐{1}号玩家", msg._from, msg._to0);
			// Only votes cast during the day vote or day PK vote stages are recorded.
			if (msg._stage % 200 == (int)Stage.Vote_D2 || msg._stage % 200 == (int)Stage.PKVote_D2) {
				AddVoteRecord (msg._from, msg._to0);
			}
		}

		/// <summary>
		/// 玩家投票结果.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionVoteResult(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家被放逐", msg._to0);
			if (msg._to0 == 255) {
				RoomManager.AddMessageToChatBox ("没有玩家被放逐");
			} else if (msg._to1 == 1) {
				RoomManager.AddMessageToChatBox (string.Format ("{0}号玩家是个白痴，没有被放逐", msg._to0 + 1));
				GameData.Data._status [msg._to0].BeIdiot = true;
				HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", msg._to0 + 1)).GetComponent<HeadBoxCtrl> ();
				head_box.ShowRoleCard ((byte)Role.Idiot);
			}
			// The bound check keeps 255 out of the status list. An exiled sheriff loses the badge,
			// and then every head's sheriff card is redrawn from the BePolice flags.
			if (msg._to0 < PlayerNumber && GameData.Data._status [msg._to0].BePolice) {
				GameData.Data._status [msg._to0].BePolice = false;
				PrankAnimation.RunAction (msg._to0, 255, "destroy_sheriff");
			}
			foreach (HeadBoxCtrl child in GetComponentsInChildren<HeadBoxCtrl>())
			{
				if (GameData.Data._status [child.SeatID].BePolice) {
					child.ShowSheriffCard (1);
				} else {
					child.HideSheriffCard ();
				}
			}
		}

		/// <summary>
		/// 玩家自爆.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void ActionSuicide(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家自爆", msg._from);
			RoomManager.AddMessageToChatBox (string.Format("狼人自爆,{0}号玩家认狼", msg._from + 1));
			// Votes collected before the self-destruct are discarded, so no later tally includes
			// them.
			VoteRecord.Clear ();
			AudioManager.PlayOneShot (SourceType.Suicide);
		}

		/// <summary>
		/// 玩家掉线消息
		/// </summary>
		/// <param name="msg">Message.</param>
		private void GameOffline(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家断线--{1}{2}", msg._from, msg._to0, msg._to1);
			HeadBoxCtrl body = transform.Find (string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
			// A to0 of 1 shows the player offline, and any other value shows them back online.
			body.SetPlayerOffLine (msg._to0 == 1);
		}

		/// <summary>
		/// 玩家逃跑
		/// </summary>
		/// <param name="msg">Message.</param>
		private void GameEscape(GameActionMessage msg){
			Debug.LogFormat ("{0}号玩家逃跑--{1}{2}", msg._from, msg._to0, msg._to1);
			HeadBoxCtrl body = transform.Find (string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
			body.SetPlayerEscape (true);
		}

		/// <summary>
		/// 游戏阶段切换.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void GameStageChanged(GameActionMessage msg){
			// Day or night comes from the stage value: ceil(stage / 100) % 2, where 0 is announced
			// as daybreak. For example 150 gives ceil(1.5) = 2, and 2 % 2 = 0 (day), while 250
			// gives 3 % 2 = 1 (night). A line and voice are added only when the stored and new
			// values differ.
			float currentIsDay = Mathf.Ceil (GameData.Data._stage / 100f) % 2;
			float stageIsDay = Mathf.Ceil (msg._stage / 100f) % 2;
			if (currentIsDay != stageIsDay) {
				RoomManager.AddMessageToChatBox (stageIsDay == 0 ? "天亮了" : "天黑了");
				TempAudioList.Add (stageIsDay == 0 ? SourceType.BeginDay : SourceType.BeginNight);
			}
			// Every stage change clears the clock, seat buttons, enter buttons, mic, chat,
			// speaking marks and open confirmation dialogs, so each stage coroutine starts from a
			// clean screen.
			transform.Find("ClockNumber").gameObject.SetActive(false);
			GameCountdownList.Remove("GameClock");
			ShowEnterButton ();
			HideAllCtrlBtn ();
			RoomManager.CloseMic ();
			IsChat = false;
			HideSpeakingNumber ();
			foreach (var child in GameObject.Find ("CanvasDialog").GetComponentsInChildren<SendActionDialog> ()) {
				child.Close ();
			}
			// Entering Select closes a leftover game-end dialog. Entering either PK speech stage
			// first shows the tied vote result, which marks the tied seats.
			switch ((Stage)(msg._stage % 200)) {
			case Stage.Select:
				GameEndDialog gameend = GameObject.Find ("CanvasDialog").GetComponentInChildren<GameEndDialog>();
				if (gameend) {
					gameend.Close ();
				}
				break;
			case Stage.PolicePKSpeak:
			case Stage.PKSpeak_D2:
				ShowVoteResult (true);
				break;
			}
			// Stored before the coroutine starts. Each coroutine compares GameData.Data._stage
			// with its own message after waiting, so a newer stage change cancels the stale
			// controls.
			GameData.Data._stage = msg._stage;

			float delay = 0;
			bool hasSpeak = false;
			// The stage's clips are appended after clips queued by earlier actions. Player1 is
			// replaced by the acting seat's voice, so seat 2 gives GoodMan1 + 2.
			foreach (var child in AudioMap[(Stage)(msg._stage % 200)]) {
				TempAudioList.Add (child);
				if (TempAudioList [TempAudioList.Count - 1] == SourceType.Player1) {
					TempAudioList [TempAudioList.Count - 1] = SourceType.GoodMan1 + msg._from;
				} else if (TempAudioList [TempAudioList.Count - 1] == SourceType.Speak) {
					hasSpeak = true;
				}
			}
			// When the raw stage equals Result_N1 nothing is played, so queued clips such as
			// deaths carry over to the next stage. The list is cleared only when PlayGameVoice
			// reports a positive length.
			if (msg._stage != (int)Stage.Result_N1) {
				delay = RoomManager.PlayGameVoice (TempAudioList);
			}
			if (delay > 0) {
				TempAudioList.Clear ();
			}
			// The chat text is built from the stage's own map entry, not from the queued list.
			// Here Player1 is offset by the seat using int arithmetic.
			string str = string.Empty;
			foreach (SourceType type in AudioMap[(Stage)(msg._stage % 200)]) {
				str += AppConfig.JudgeAudioArray [(SourceType)((type == SourceType.Player1) ? ((int)type + msg._from) : (int)type)];
			}
			// Speech announcements are added to the chat only when ShowSpeakMessage is on; other
			// stage lines always are.
			if (!hasSpeak || LocalStorage.ShowSpeakMessage) {
				RoomManager.AddMessageToChatBox (str);
			}
			// Only speaking stages wait for the voice length before showing controls. Every other
			// stage starts at once.
			StartCoroutine (GameStageHandle [(Stage)(msg._stage % 200)] (msg, hasSpeak ? delay : 0));
		}

		/// <summary>
		/// 准备阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageSeedtime(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("准备阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			// Stages without player controls only wait, so every stage still has a coroutine to
			// start.
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 发牌阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageDeal(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("发牌阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 盗贼选牌阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageSelect(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("盗贼选牌阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			// Pattern shared by the stage coroutines: after the wait, act only if still Playing
			// and the stage is unchanged. The turn is claimed by setting _currentChairId to the
			// local seat, which GameClockEndCB uses to decide who reports Timeout. Everyone starts
			// the clock.
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.Thief) {
					// to0 and to1 carry the two role ids offered to the thief.
					ShowThiefSelectBox (msg._to0, msg._to1);
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 丘比特选择阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageCupido(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("丘比特选择阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.Cupido) {
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Love.png");
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 情侣阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageLovers(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("情侣互认阶段({0}) ---- Data({1} | {2} | {3}:丘比特指认{4}号玩家和{5}号玩家为情侣)", msg._stage, msg._from, msg._to0, msg._to1, msg._to0 + 1, msg._to1 + 1);
			yield return new WaitForSeconds (delayTime);
			// Unlike the other coroutines, this one does not check the stage, so the lover marks
			// are drawn even if the stage has moved on. to0 and to1 are the lovers' seats.
			if (RoomManager.GameCurrentStatus == GameStatus.Playing) {
				HeadBoxCtrl _lover1 = transform.Find (string.Format ("Player{0}", msg._to0 + 1)).GetComponent<HeadBoxCtrl> ();
				_lover1.ShowLoverCard (true);
				HeadBoxCtrl _lover2 = transform.Find (string.Format ("Player{0}", msg._to1 + 1)).GetComponent<HeadBoxCtrl> ();
				_lover2.ShowLoverCard (true);
			}
		}

		/// <summary>
		/// 野孩子阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageWildChild(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("野孩子阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.WildChild) {
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Example.png");
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 守卫阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageGuard(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("守卫阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// A dead guard gets no controls, but the clock still starts. A _from other than
				// 255 names a seat whose button is removed after all buttons are shown.
				if (GameData.Data._role == Role.Guard && !GameData.Data._status [SeatID].Dead) {
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Guard.png");
					GameData.Data._currentChairId = SeatID;
					if (msg._from != 255) {
						transform.Find (string.Format ("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl> ().HideCtrlButton ();
					}
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 预言家阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageSeer(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("预言家阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.Seer && !GameData.Data._status [SeatID].Dead) {
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Check.png");
					GameData.Data._currentChairId = SeatID;
					// The seer's own button is hidden by deactivating that head's CtrlButton child
					// directly.
					transform.Find (string.Format("Player{0}/CtrlButton", SeatID + 1)).gameObject.SetActive(false);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 狼人杀人阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageKill(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("狼人杀人阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.Werewolf && !GameData.Data._status [SeatID].Dead) {
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Kill.png");
					// Wolves get kill buttons, their own box and countdown, team chat and a
					// skip-kill button. The box and the stage clock both use the werewolf time.
					ShowWerewolfCtrlBox (DataRuntime.tableMap [RoomManager.TableID]._secondsWerewolf);
					GameData.Data._currentChairId = SeatID;
					IsChat = true;
					ShowEnterButton ("弃刀");
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsWerewolf);
			}
		}

		/// <summary>
		/// 女巫阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageWitch(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("女巫阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				if (GameData.Data._role == Role.Witch && !GameData.Data._status [SeatID].Dead) {
					bool isSave = false;
					bool isCtrl = false;
					GameData.Data._currentChairId = SeatID;
					// A to0 above 0 means the antidote is unused, and _from then names the victim
					// (255 for none). A to1 above 0 means the poison is unused. Self-rescue is
					// refused when the raw stage is above 200, so a witch who is the victim on
					// stage 205 sees the victim line but no save button.
					if (msg._to0 > 0) {
						if (msg._from != 255) {
							RoomManager.AddMessageToChatBox (string.Format ("<color=#00FFFF>{0}号玩家倒下了，若需要解救请点击下面的解救按钮</color>", msg._from + 1));
							isSave = true;
							isCtrl = true;
							if (msg._from == SeatID && msg._stage > 200) {
								isSave = false;
							}
						} else {
							RoomManager.AddMessageToChatBox ("今晚没有玩家倒下");
						}
					} else {
						RoomManager.AddMessageToChatBox ("您的解药已使用，无法知道哪位玩家遇害");
						ShowEnterButton ();
					}
					if (msg._to1 > 0) {
						RoomManager.AddMessageToChatBox ("可以点击\"毒\"按钮毒杀一个玩家");
						ShowCtrlBtnWithoutDead ("GameCtrlBtn/Poison.png");
						isCtrl = true;
					} else {
						RoomManager.AddMessageToChatBox ("您的毒药已使用");
					}
					// An empty label hides that button. With both potions spent both labels are
					// empty and no enter button shows.
					ShowEnterButton (isSave ? "解救" : string.Empty, isCtrl ? "不操作" : string.Empty);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 参与竞选阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePoliceJoin(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警报名阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// Every seated player claims this turn, since anyone may run.
				GameData.Data._currentChairId = SeatID;
				ShowEnterButton ("上警", "不上警");
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 竞选发言阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePoliceSpeak(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警发言阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				RoomManager.CloseMic ();
				// The speaker's seat comes in _from, and an escaped speaker gets no mic.
				if (msg._from == SeatID && !GameData.Data._status [SeatID].Escape) {
					Debug.Log ("自己发言");
					RoomManager.OpenMic ();
					GameData.Data._currentChairId = SeatID;
					IsChat = true;
					ShowEnterButton ("结束发言", "退警");
				} else if (!IsOnlooker (SeatID) && GameData.Data._status [SeatID].PoliceJoined && !GameData.Data._status [SeatID].PoliceQuitted) {
					ShowEnterButton (GameData.Data._role == Role.Werewolf ? "自爆" : string.Empty, "退警");
				}
				HideSpeakingNumber ();
				// Only the speaker's head is highlighted; earlier highlights were cleared just
				// above.
				HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
				if (head_box) {
					head_box.SetSpeaking (true);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsSpeak);
			}
		}

		/// <summary>
		/// 竞选投票阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePoliceVote(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警投票阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			// Cleared before the wait, so votes that arrive during the judge's voice are kept.
			VoteRecord.Clear ();
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// Candidates do not vote. Voters get buttons only on candidates who joined and did
				// not quit.
				if (!IsOnlooker (SeatID) && !GameData.Data._status [SeatID].PoliceJoined) {
					ShowCtrlBtnWithoutRun ();
					ShowEnterButton ("弃票");
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 竞选投票统计阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePoliceVoteCount(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警投票统计阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 竞选PK投票阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePolicePKVote(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警PK投票阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			VoteRecord.Clear ();
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// In the PK vote, ShowPKButton puts buttons only on heads marked as PK.
				if (!IsOnlooker (SeatID) && !GameData.Data._status [SeatID].PoliceJoined) {
					ShowEnterButton ("弃票");
					ShowPKButton ();
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 竞选PK投票统计阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePolicePKVoteCount(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("上警PK投票统计阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 竞选结果发布阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageResult(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("宣布上警结果、死亡、触发被动技能({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 死后移交警徽阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePoliceHeres(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("天亮警死飞警徽({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// Only the sheriff gets the badge-passing buttons. Dead is lifted around the calls
				// because both do nothing while the local seat is flagged dead, then set back to
				// true.
				if (!IsOnlooker (SeatID) && GameData.Data._status [SeatID].BePolice) {
					GameData.Data._status [SeatID].Dead = false;
					ShowEnterButton ("不飞警徽");
					ShowCtrlBtnWithoutDead ("GameCtrlBtn/Fly.png", true);
					GameData.Data._currentChairId = SeatID;
					GameData.Data._status [SeatID].Dead = true;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 留遗言阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageLastWords(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("留遗言(第一晚死的，遗言白天留)({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				RoomManager.CloseMic ();
				// Same pattern for the seat in _from. Dead is lifted only so ShowEnterButton will
				// show the end-speech button.
				if (msg._from == SeatID && !GameData.Data._status [SeatID].Escape) {
					Debug.Log ("自己发言");
					RoomManager.OpenMic ();
					GameData.Data._currentChairId = SeatID;
					IsChat = true;
					GameData.Data._status [msg._from].Dead = false;
					ShowEnterButton ("结束发言");
					GameData.Data._status [msg._from].Dead = true;
				}
				HideSpeakingNumber ();
				HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
				if (head_box) {
					head_box.SetSpeaking (true);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsSpeak);
			}
		}

		/// <summary>
		/// 熊咆哮阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageBear(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("熊咆哮阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 自由发言阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageSpeak(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("自由发言阶段({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				RoomManager.CloseMic ();
				if (msg._from == SeatID && !GameData.Data._status [SeatID].Escape) {
					Debug.Log ("自己发言");
					RoomManager.OpenMic ();
					GameData.Data._currentChairId = SeatID;
					IsChat = true;
					// The speaker may end the speech and, as a wolf, self-destruct. Other wolves
					// get only self-destruct, and a revealed idiot may type without speaking.
					ShowEnterButton ("结束发言", GameData.Data._role == Role.Werewolf ? "自爆" : string.Empty);
				} else if (GameData.Data._role == Role.Werewolf) {
					ShowEnterButton (string.Empty, "自爆");
				} else if (GameData.Data._role == Role.Idiot && GameData.Data._status [SeatID].BeIdiot) {
					Debug.Log ("白痴可以打字");
					IsChat = true;
				}
				HideSpeakingNumber ();
				HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
				if (head_box) {
					head_box.SetSpeaking (true);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsSpeak);
			}
		}

		/// <summary>
		/// 投票阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageVote(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("投票({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			VoteRecord.Clear ();
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// Voting requires a live, unrevealed, non-escaped local seat. Buttons go on every
				// live head that is not a revealed idiot, including the voter's own.
				if (!IsOnlooker (SeatID) && !GameData.Data._status [SeatID].Dead && !GameData.Data._status [SeatID].BeIdiot && !GameData.Data._status [SeatID].Escape) {
					foreach (HeadBoxCtrl child in GetComponentsInChildren<HeadBoxCtrl> ()) {
						if (!GameData.Data._status [child.SeatID].Dead && !GameData.Data._status [child.SeatID].BeIdiot) {
							child.ShowCtrlButton ("GameCtrlBtn/Vote.png");
						}
					}
					GameData.Data._currentChairId = SeatID;
					ShowEnterButton ("弃票");
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsNight);
			}
		}

		/// <summary>
		/// 投票统计阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageVoteCount(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("投票统计({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// PK发言阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePKSpeak(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("PK发言({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				RoomManager.CloseMic ();
				if (msg._from == SeatID && !GameData.Data._status [SeatID].Escape) {
					Debug.Log ("自己发言");
					RoomManager.OpenMic ();
					GameData.Data._currentChairId = SeatID;
					IsChat = true;
					ShowEnterButton ("结束发言", GameData.Data._role == Role.Werewolf ? "自爆" : string.Empty);
				} else if (GameData.Data._role == Role.Werewolf) {
					ShowEnterButton (string.Empty, "自爆");
				} else if (GameData.Data._role == Role.Idiot && GameData.Data._status [SeatID].BeIdiot) {
					Debug.Log ("白痴可以打字");
					IsChat = true;
				}
				HideSpeakingNumber ();
				HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", msg._from + 1)).GetComponent<HeadBoxCtrl>();
				if (head_box) {
					head_box.SetSpeaking (true);
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsSpeak);
			}
		}

		/// <summary>
		/// PK投票阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePKVote_D2(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("PK投票({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			VoteRecord.Clear ();
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// The clock here uses the speech length instead of the night length.
				if (!IsOnlooker (SeatID) && !GameData.Data._status [SeatID].Dead && !GameData.Data._status [SeatID].BeIdiot) {
					ShowEnterButton ("弃票");
					ShowPKButton ();
					GameData.Data._currentChairId = SeatID;
				}
				SetGameClock (DataRuntime.tableMap [RoomManager.TableID]._secondsSpeak);
			}
		}

		/// <summary>
		/// PK投票统计阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StagePKVoteCount(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("PK投票统计({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
		}

		/// <summary>
		/// 最后结算阶段.
		/// </summary>
		/// <param name="msg">Message.</param>
		private IEnumerator StageVoteResult(GameActionMessage msg, float delayTime){
			Debug.LogFormat ("宣布投票结果、死亡结果、触发被动技能({0}) ---- Data({1} | {2} | {3})", msg._stage, msg._from, msg._to0, msg._to1);
			yield return new WaitForSeconds (delayTime);
			if (RoomManager.GameCurrentStatus == GameStatus.Playing && GameData.Data._stage == msg._stage) {
				// An empty record means no votes were logged this round. Otherwise the tally is
				// shown, which also clears it.
				if (VoteRecord.Count == 0) {
					RoomManager.AddMessageToChatBox ("没有玩家投票");
				} else {
					ShowVoteResult (false);
				}
			}
		}

		/// <summary>
		/// 初始化玩家头像.
		/// </summary>
		private void InitPlayer()
		{
			// Creates one head per seat and passes Init the zero-based seat. The rest of the class
			// finds each head under this transform by the name Player{seat + 1}.
			for (int i = 0; i < PlayerNumber; i++) 
			{
				GameObject headObject = Instantiate(HeadPre, transform);
				headObject.transform.localScale = new Vector3(1, 1, 1);
				HeadBoxCtrl headBoxCtrl = headObject.GetComponent<HeadBoxCtrl>();
				headBoxCtrl.Init(i);
			}
		}

		/// <summary>
		/// 初始化角色队列.
		/// </summary>
		void InitRoleBox(){
			// Werewolf and Villager cards always come first, followed by one card per configured
			// special role. A red counter badge is added only when more than one of that card is
			// in play.
			List<string> _list = new List<string> () { "Werewolf", "Villager" };
			for (int i = 0; i < RoomManager.RoomConfig.Roles.Length; i++) {
				_list.Add (AppConfig.GetRoleAssetsName ((byte)RoomManager.RoomConfig.Roles[i]));
			}
			for (int i = 0; i < _list.Count; i++) {
				GameObject card_object = Instantiate (RolePre, transform.Find ("RoleBox"));
				card_object.transform.localScale = Vector3.one;
				card_object.transform.localPosition = Vector3.zero;
				LoadImage.LoadTexture (string.Format ("Card/Small/{0}.png", _list[i]), card_object);
				if (_list [i] == "Werewolf" && RoomManager.RoomConfig.WerewolfCount > 1) {
					card_object.transform.Find ("RedBox").gameObject.SetActive (true);
					card_object.transform.Find ("RedBox/Count").GetComponent<Text> ().text = RoomManager.RoomConfig.WerewolfCount.ToString ();
				} else if (_list [i] == "Villager" && RoomManager.RoomConfig.VillagerCount > 1) {
					card_object.transform.Find ("RedBox").gameObject.SetActive (true);
					card_object.transform.Find ("RedBox/Count").GetComponent<Text> ().text = RoomManager.RoomConfig.VillagerCount.ToString ();
				}
			}
		}

		/// <summary>
		/// 初始化游戏数据.
		/// </summary>
		void InitGame(){
			// Resets the shared game data for this seat and count, then clears votes, queued
			// voices, the mic and all timers. GameClockChangeCB(0) shows 0 without the countdown
			// sound.
			GameData.InitGameData (SeatID, PlayerNumber);
			VoteRecord.Clear ();
			TempAudioList.Clear ();
			RoomManager.CloseMic ();
			GameCountdownList.Clear ();
			GameClockChangeCB (0);
			foreach (HeadBoxCtrl child in GetComponentsInChildren<HeadBoxCtrl>()) {
				child.ResetView ();
			}
			TurnRoleCard (0);
			// A seated player is redrawn in their seat and may chat. An onlooker is set to Stand
			// and may not.
			if (!IsOnlooker (SeatID)) {
				HeadBoxCtrl head_box = transform.Find(string.Format("Player{0}", SeatID + 1)).GetComponent<HeadBoxCtrl>();
				head_box.SetPlayerSitDown (DataRuntime.UserData);
				RoomManager.GameCurrentStatus = GameStatus.Sit;
				IsChat = true;
			} else {
				RoomManager.GameCurrentStatus = GameStatus.Stand;
				IsChat = false;
			}
		}

		/// <summary>
		/// 退出房间.
		/// </summary>
		public void OutRoom(){
			Debug.Log ("退出房间。");
			// Clears the room globals, including the static LastSpeakerSeat, before switching to
			// the hall scene.
			RoomManager.RoomID = -1;
			RoomManager.TableID = -1;
			RoomManager.SeatID = 255;
			RoomManager.RootCanvas = null;
			RoomManager.RoomConfig = new WerewolfConfig (0);
			RoomManager.GameCurrentStatus = GameStatus.Stand;
			LastSpeakerSeat = 255;
			SceneController.LoadScene (SceneType.Hall);
		}

		/// <summary>
		/// 返回按钮响应.
		/// </summary>
		public void BackButtonCB(){
			Debug.Log ("BackButtonCB()");
			GameObject dialog = DialogManager.CreateDialog (SendActionDialog);
			SendActionDialog _script = dialog.GetComponent<SendActionDialog> ();
			// Only a live seated player in a running game gets the escape warning. Both paths send
			// the same quit.
			if (RoomManager.GameCurrentStatus != GameStatus.Playing || IsOnlooker(SeatID) || GameData.Data._status[SeatID].Dead) {
				_script.InitDialog ("您确定要退出房间吗？", 255, SendQuitRoom);
				AnalyticCustom.RoomBtnClick ("退出", "不在游戏中点击");
			} else {
				_script.InitDialog ("游戏进行中，您还未出局，强行退出房间将视作逃跑。您确定要退出房间吗？", 255, SendQuitRoom);
				AnalyticCustom.RoomBtnClick ("退出", "游戏进行时点击");
			}
		}

		/// <summary>
		/// 邀请按钮响应.
		/// </summary>
		public void ShareButtonCB(){
			Debug.Log("ShareButtonCB()");
            Wechat.ShareWebpage(Wechat.WXSceneId.WXSceneSession, DataRuntime.ShareLink_Table, 
				DataRuntime.ShareTitle_Table, DataRuntime.ShareContent_Table, string.Empty);
		}

		/// <summary>
		/// Sends the quit room.
		/// </summary>
		/// <param name="seat">Seat.</param>
		void SendQuitRoom(byte seat){
			// Quitting reuses JoinGameMessage, with _tableId -1 before play and -2 during play.
			// The comparison depends on GameStatus values being ordered with Playing after the
			// pre-game states.
			DataRuntime.SendMessage(new JoinGameMessage(){ 
				_chairId = SeatID,
				_userId = DataRuntime.UserData._id,
				_tableId = RoomManager.GameCurrentStatus < GameStatus.Playing ? -1 : -2});
			// The loading box stays until DoJoinGameMessage sees the local user with a negative
			// table id and hides it.
			MessageBoxManager.ShowLoading ("请稍等");
		}

		/// <summary>
		/// 显示菜单.
		/// </summary>
		public void MenuBoxButtonCB(){
			Debug.Log("MenuBoxButtonCB()");
            DialogManager.CreateDialog(MenuBoxPre);
			AnalyticCustom.RoomBtnClick ("菜单", "点击");
		}
		/// <summary>
		/// 按钮响应.
		/// </summary>
		public void MicListButtonCB(){
			Debug.Log("MicListButtonCB()");
			ShowMicQueueList ();
			AnalyticCustom.RoomBtnClick ("麦序", "点击");
		}

		/// <summary>
		/// Shows the micphone button.
		/// </summary>
		public void ShowMicButton(){
			// The mic-queue button exists only for statuses strictly between Stand and Playing,
			// which are the seated pre-game states.
			if (RoomManager.GameCurrentStatus >= GameStatus.Playing || RoomManager.GameCurrentStatus <= GameStatus.Stand) {
				transform.Find ("ButtonMicList").gameObject.SetActive (false);
				return;
			} else {
				transform.Find ("ButtonMicList").gameObject.SetActive (true);
			}
			// The first button joins the queue when the user is absent, ends the speech when
			// first, and leaves the queue otherwise. The second button offers ready until the
			// player is ready.
			if (MicQueueList.FindIndex(x => x == DataRuntime.UserData._id) < 0) {
				ShowEnterButton ("排麦", RoomManager.GameCurrentStatus == GameStatus.Ready ? string.Empty : "准备");
			} else {
				if (MicQueueList.Count > 0) {
					if (MicQueueList [0] == DataRuntime.UserData._id) {
						ShowEnterButton ("结束发言", RoomManager.GameCurrentStatus == GameStatus.Ready ? string.Empty : "准备");
					} else {
						ShowEnterButton ("下麦", RoomManager.GameCurrentStatus == GameStatus.Ready ? string.Empty : "准备");
					}
				}
			}
		}

		/// <summary>
		/// Shows the enter button.
		/// </summary>
		/// <param name="str1">String1.</param>
		/// <param name="str2">String2.</param>
		public void ShowEnterButton(string str1 = "", string str2 = ""){
			Transform button1 = transform.Find ("ButtonEnter1");
			Transform button2 = transform.Find ("ButtonEnter2");
			// Both buttons are hidden first, so a call with no labels clears them. Dead, escaped
			// and onlooker players never see them.
			button1.gameObject.SetActive (false);
			button2.gameObject.SetActive (false);
			if (IsOnlooker (SeatID) || GameData.Data._status [SeatID].Dead || GameData.Data._status [SeatID].Escape) {
				return;
			}
			if (str1.Length > 0) {
				button1.gameObject.SetActive (true);
				button1.Find ("Text").GetComponent<Text> ().text = str1;
				if (str2.Length > 0) {
					button2.gameObject.SetActive (true);
					button2.Find ("Text").GetComponent<Text> ().text = str2;
					// Two labels place the buttons at x -75 and 75. A single label centres its
					// button at 0.
					button1.localPosition = new Vector3 (-75, button1.localPosition.y, button1.localPosition.z);
					button2.localPosition = new Vector3 ( 75, button2.localPosition.y, button2.localPosition.z);
				} else {
					button1.localPosition = new Vector3 (0, button1.localPosition.y, button1.localPosition.z);
				}
			} else if (str2.Length > 0) {
				button2.gameObject.SetActive (true);
				button2.Find ("Text").GetComponent<Text> ().text = str2;
				button2.localPosition = new Vector3 (0, button2.localPosition.y, button2.localPosition.z);
			}
		}

		/// <summary>
		/// 进入游戏按钮响应1.
		/// </summary>
		public void EnterButton1CB(){
			switch (RoomManager.GameCurrentStatus) {
			case GameStatus.Sit:
			case GameStatus.Ready:
				Debug.Log ("点击排麦按钮");
				AnalyticCustom.RoomBtnClick ("排麦", "点击");
				// Action 1 joins the queue and 0 leaves it, depending on whether the user is
				// already in MicQueueList. A user who was speaking also closes the mic and stops
				// the clock locally.
				DataRuntime.SendMessage (new MicrophoneActionMessage () {
					_userId = DataRuntime.UserData._id,
					_action = (byte)(MicQueueList.FindIndex (x => x == DataRuntime.UserData._id) < 0 ? 1 : 0)
				});
				if (MicQueueList.Count > 0 && MicQueueList [0] == DataRuntime.UserData._id) {
					RoomManager.CloseMic ();
					SetGameClock (0);
				}
				ShowEnterButton (string.Empty, RoomManager.GameCurrentStatus == GameStatus.Ready ? string.Empty : "准备");
				break;
			case GameStatus.Playing:
				// In play, the first button's meaning depends on the stage and matches the labels
				// the stage coroutines set.
				Stage stage = (Stage)(GameData.Data._stage % 200);
				switch (stage) {
				case Stage.Kill_N1:
					Debug.Log ("点击弃刀按钮");
					CreateActionDialog ("Werewolf_Undo");
					break;
				case Stage.Witch_N1:
					Debug.Log ("点击解救按钮");
					CreateActionDialog ("Witch_Save");
					break;
				case Stage.PoliceJoin:
					Debug.Log ("点击上警按钮");
					CreateActionDialog ("Police_Join");
					break;
				case Stage.PoliceSpeak:
					// PoliceSpeak shows end-speech to the speaker and self-destruct to others, so
					// _currentChairId tells the two apart.
					if (GameData.Data._currentChairId == SeatID) {
						Debug.Log ("点击结束发言按钮");
						CreateActionDialog ("Speak_End");
					} else {
						Debug.Log ("点击自爆按钮");
						CreateActionDialog ("Werewolf_Suicide");
					}
					break;
				case Stage.PoliceHeres_N1:
				case Stage.PoliceHeres_D2:
					Debug.Log ("点击不飞警徽按钮");
					CreateActionDialog ("Undo");
					break;
				case Stage.PolicePKSpeak:
				case Stage.LastWords_N1:
				case Stage.Speak_D2:
				case Stage.PKSpeak_D2:
				case Stage.LastWords_D2:
					Debug.Log ("点击结束发言按钮");
					CreateActionDialog ("Speak_End");
					break;
				case Stage.PoliceVote:
				case Stage.PolicePKVote:
					Debug.Log ("选警长阶段点击弃票按钮");
					CreateActionDialog ("Police_Vote");
					break;
				case Stage.Vote_D2:
				case Stage.PKVote_D2:
					Debug.Log ("放逐阶段点击弃票按钮");
					CreateActionDialog ("Vote");
					break;
				case Stage.Result_N1:
				case Stage.VoteResult_D2:
					// At Result_N1 and VoteResult_D2 this is the hunter's no-fire button. Opening
					// with the default 255 seat selects the not-using-skill text.
					Debug.Log ("发动技能阶段点击不开枪按钮");
					CreateActionDialog ("Hunter_Fire");
					break;
				}
				break;
			}
		}

		/// <summary>
		/// 进入游戏按钮响应2.
		/// </summary>
		public void EnterButton2CB(){
			switch (RoomManager.GameCurrentStatus) {
			case GameStatus.Sit:
				Debug.Log ("点击准备按钮");
				DataRuntime.SendMessage (new ReadyMessage () {
					_chairId = SeatID,
					_tableId = RoomManager.TableID,
					_userId = DataRuntime.UserData._id,
				});
				// Status becomes Ready locally at once, without waiting for the server's Ready
				// message.
				RoomManager.GameCurrentStatus = GameStatus.Ready;
				ShowMicButton ();
				AnalyticCustom.RoomBtnClick ("准备", "点击");
				break;
			case GameStatus.Playing:
				Stage stage = (Stage)(GameData.Data._stage % 200);
				switch (stage) {
				case Stage.Witch_N1:
					Debug.Log ("点击不操作按钮");
					CreateActionDialog ("Undo");
					break;
				case Stage.PoliceJoin:
					Debug.Log ("点击不上警按钮");
					CreateActionDialog ("Undo");
					break;
				case Stage.PoliceSpeak:
				case Stage.PolicePKSpeak:
					Debug.Log ("点击退警按钮");
					CreateActionDialog ("Police_Quit");
					break;
				// The second button is self-destruct in every day speech, vote and count stage.
				case Stage.Speak_D2:
				case Stage.Vote_D2:
				case Stage.VoteCount_D2:
				case Stage.PKSpeak_D2:
				case Stage.PKVote_D2:
				case Stage.PKVoteCount_D2:
					Debug.Log ("点击自爆按钮");
					CreateActionDialog ("Werewolf_Suicide");
					break;
				}
				break;
			}
		}

		/// <summary>
		/// 发送按钮响应.
		/// </summary>
		public void SendMessageButtonCB(){
			Debug.Log ("SendMessageButtonCB()");
			if (IsOnlooker (SeatID)) {
				return;
			}
			// Reads the backing field that IsChat sets. The local echo shows seat + 1.
			if (Send_Text.text.Length > 0 && isChat) {
				DataRuntime.SendMessage (new ChatMessage(){_chairId = (byte)SeatID, _content = Send_Text.text});
				RoomManager.AddMessageToChatBox (string.Format ("<color=#7BF67B>{0}号</color>:{1}", SeatID + 1, Send_Text.text));
				Send_Text.text = string.Empty;
			}
		}

		/// <summary>
		/// 开始一个游戏倒计时.
		/// </summary>
		/// <param name="timer">Timer.</param>
		public void SetCountdown(string key, GameTimer _timer)
		{
			// A key holds only one timer, so a new one replaces the old.
			if(GameCountdownList.ContainsKey (key))
			{
				GameCountdownList.Remove (key);
			}
			GameCountdownList.Add (key, _timer);
		}

		/// <summary>
		/// 游戏倒计时.
		/// </summary>
		/// <param name="time">Time.</param>
		public void SetGameClock(int time){
			// The display updates at once. A positive time starts a fresh GameClock stamped now,
			// while 0 or less removes it and leaves the shown number.
			GameClockChangeCB (time);
			Transform clock = transform.Find ("ClockNumber");
			clock.gameObject.SetActive (true);
			if (time > 0) {
				GameTimer gameClock = new GameTimer (
					                      time, 
					                      (float)(DateTime.Now - SystemDate).TotalSeconds, 
					                      GameClockChangeCB, 
					                      GameClockEndCB);
				SetCountdown ("GameClock", gameClock);
			} else if (GameCountdownList.ContainsKey ("GameClock")) {
				GameCountdownList.Remove ("GameClock");
			}
		}

		/// <summary>
		/// 游戏倒计时.
		/// </summary>
		/// <param name="time">Time.</param>
		void GameClockChangeCB(int time){
			transform.Find ("ClockNumber").GetComponent<Text> ().text = time.ToString ();
			// The countdown sound plays on each shown value from 5 down to 1, not on 0.
			if (time <= 5 && time > 0) {
				AudioManager.PlayOneShot (SourceType.CountDown);
			}
		}

		/// <summary>
		/// 游戏倒计时结束，发送超时消息.
		/// </summary>
		void GameClockEndCB(){
			Debug.Log ("countdown end");
			if (RoomManager.GameCurrentStatus == GameStatus.Playing) {
				HideAllCtrlBtn();
				ShowEnterButton ();
				// Only the player holding the turn reports Timeout. In speaking stages that player
				// also loses mic and chat.
				if (GameData.Data._currentChairId == SeatID) {
					RoomManager.SendPlayerAction (GameAction.Timeout, 255, 255);
				}
				switch ((Stage)(GameData.Data._stage % 200)) {
				case Stage.PoliceSpeak:
				case Stage.PolicePKSpeak:
				case Stage.LastWords_N1:
				case Stage.Speak_D2:
				case Stage.PKSpeak_D2:
				case Stage.LastWords_D2:
					if (GameData.Data._currentChairId == SeatID) {
						RoomManager.CloseMic ();
						IsChat = false;
					}
					break;
				}
			} else {
				// Outside play the clock was set by a mic-queue message, so when it ends the mic
				// is just closed.
				RoomManager.CloseMic ();
			}
		}

		/// <summary>
		/// 显示除死者外的玩家的按钮.
		/// </summary>
		/// <param name="str">String.</param>
		void ShowCtrlBtnWithoutDead(string str, bool self = false){
			// Nothing is shown to a dead, escaped or onlooker local player. With self true, the
			// local player's own head loses its button after the loop has shown it.
			if(IsOnlooker(SeatID) || GameData.Data._status[SeatID].Dead || GameData.Data._status[SeatID].Escape){
				return;
			}
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				if (!GameData.Data._status[child.SeatID].Dead) {
					child.ShowCtrlButton (str);
				} 
				if (self && child.SeatID == SeatID) {
					child.HideCtrlButton ();
				}
			}
		}

		/// <summary>
		/// 显示没有退水的玩家的按钮.
		/// </summary>
		void ShowCtrlBtnWithoutRun(){
			if(IsOnlooker(SeatID) || GameData.Data._status[SeatID].Dead || GameData.Data._status[SeatID].Escape){
				return;
			}
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				// Buttons go only on candidates still in the race: joined and not quit.
				if (GameData.Data._status [child.SeatID].PoliceJoined && !GameData.Data._status [child.SeatID].PoliceQuitted) {
					child.ShowCtrlButton ("GameCtrlBtn/Vote.png");
				}
			}
		}

		/// <summary>
		/// 显示PK玩家的按钮.
		/// </summary>
		void ShowPKButton(){
			if(IsOnlooker(SeatID) || GameData.Data._status[SeatID].Dead || GameData.Data._status[SeatID].Escape){
				return;
			}
			HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", SeatID + 1)).GetComponent<HeadBoxCtrl> ();
			// A player who is in the PK gets no buttons.
			if (head_box.IsPK ()) {
				return;
			}
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				if (child.IsPK ()) {
					child.ShowCtrlButton ("GameCtrlBtn/Vote.png");
				}
			}
		}

		/// <summary>
		/// 设置警长.
		/// </summary>
		void SetSheriff(byte seat){
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				// The new sheriff receives the badge through the give_sheriff animation from 255.
				// Every other head's sheriff card is hidden.
				if (child.SeatID == seat) {
					PrankAnimation.RunAction (255, child.SeatID, "give_sheriff");
				} else {
					child.HideSheriffCard ();
				}
			}
		}

		/// <summary>
		/// 隐藏玩家身上按钮.
		/// </summary>
		public void HideAllCtrlBtn(){
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				child.HideCtrlButton ();
			}
		}

		/// <summary>
		/// 隐藏聊天消息标志.
		/// </summary>
		void HideSpeakingNumber(){
			foreach (var child in GetComponentsInChildren<HeadBoxCtrl>()) {
				child.SetSpeaking (false);
			}
		}

		/// <summary>
		/// 是否为旁观者.
		/// </summary>
		/// <returns><c>true</c>, if onlooker was ised, <c>false</c> otherwise.</returns>
		/// <param name="seatID">Seat I.</param>
		public bool IsOnlooker(short seatID){
			// Any seat outside 0..PlayerNumber-1, such as -1 before sitting or 255 after leaving,
			// counts as an onlooker. Callers test this before indexing the status list with
			// SeatID.
			if (seatID < 0 || seatID >= PlayerNumber) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 设置玩家角色.
		/// </summary>
		/// <param name="seat">Seat.</param>
		/// <param name="role">职业</param>
		void SetPlayerRole(byte seat, byte role){
			HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", seat + 1)).GetComponent<HeadBoxCtrl> ();
			head_box.ShowRoleCard (role);
			if (seat == SeatID) {
				Transform card = transform.Find ("BottomBox/Card");
				// The large card turns edge-on to 90 degrees over 0.5 s, TurnRoleCard swaps in the
				// role image, and then it turns back over 0.5 s.
				card.GetComponent<SerialAnimation> ().Create (
					new RotateTo (card, 0.5f, new Vector3(0, 90, 0)),
					new FunctionCB<byte>(TurnRoleCard, role),
					new RotateTo (card, 0.5f, new Vector3(0, 0, 0))
				);
				RoomManager.PlayerRole = AppConfig.GetRoleName (role);
				RoomManager.AddMessageToChatBox (string.Format ("您的职业是 {0}", RoomManager.PlayerRole));
			}else {
				RoomManager.AddMessageToChatBox (string.Format ("{0}号玩家职业是 {1}", seat + 1, AppConfig.GetRoleName(role)));
			}
		}

		/// <summary>
		/// 设置玩家角色.
		/// </summary>
		public void TurnRoleCard(byte role){
			Transform card = transform.Find ("BottomBox/Card");
			LoadImage.LoadTexture (string.Format ("Card/Large/{0}.png", AppConfig.GetRoleAssetsName (role)), card.gameObject);
		}

		/// <summary>
		/// 狼人键盘.
		/// </summary>
		void ShowWerewolfCtrlBox(int time){
			RoomNumberBoxCtrl boxCtrl = transform.Find("RoomNumberBox").GetComponent<RoomNumberBoxCtrl>();
			// The wolves' box gets its own timer under WerewolfClock, so it runs beside the stage
			// GameClock.
			GameTimer clock = new GameTimer (time, (float)(DateTime.Now - SystemDate).TotalSeconds,
				boxCtrl.CountdownChange, boxCtrl.CountdownEnd);
			SetCountdown ("WerewolfClock", clock);
			IsChat = true;
			boxCtrl.OpenBox (time);
		}
			
		void HideWerewolfCtrlBox(){
			RoomNumberBoxCtrl boxCtrl = transform.Find("RoomNumberBox").GetComponent<RoomNumberBoxCtrl>();
			// Ends the box as if its timer had run out, and removes the timer so Update stops
			// ticking it.
			boxCtrl.CountdownEnd ();
			IsChat = false;
			GameCountdownList.Remove ("WerewolfClock");
		}

		/// <summary>
		/// 增加投票记录.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		void AddVoteRecord(byte from, byte to){
			Debug.LogFormat ("投票记录: AddVoteRecord({0}, {1})", from, to);
			// Voters are appended in arrival order. If seat 0 and then seat 3 vote for seat 2, key
			// 2 holds "1号,4号"; an abstention from seat 5 stores "6号" under 255.
			if (VoteRecord.ContainsKey(to)) {
				VoteRecord [to] = VoteRecord [to] + string.Format(",{0}号", from + 1);
			} else {
				VoteRecord.Add (to, string.Format("{0}号", from + 1));
			}
		}
			
		/// <summary>
		/// 显示投票结果.
		/// </summary>
		void ShowVoteResult(bool isPK){
			float max = 0;
			string list = string.Empty;
			// With no recorded votes nothing is shown and the record stays empty.
			if (VoteRecord.Count == 0) {
				return;
			}
			VoteResult voteBox = RoomManager.RootCanvas.ShowVoteBox ().GetComponent<VoteResult> ();
			RoomManager.AddMessageToChatBox ("投票结果:");
			// Seats are tallied in ascending order, so tied seats are listed ascending. The 255
			// abstention key lies outside the loop and is only printed.
			for (byte i = 0; i < PlayerNumber; i++) {
				if (!VoteRecord.ContainsKey (i)) {
					continue;
				}
				RoomManager.AddMessageToChatBox (string.Format ("{0}玩家把票投给了{1}号玩家", VoteRecord [i], i + 1));
				string[] arr = VoteRecord [i].Split (',');
				float count = arr.Length;
				foreach (string child in arr) {
					// Each voter entry goes through Utilities.StringToInt and, less one, is used
					// as the voter's seat. If any voter holds the badge the target gets half an
					// extra vote, added once. Seat 2 voted by 1号 and 4号, with 4号 the sheriff,
					// totals 2.5.
					if (GameData.Data._status [Utilities.StringToInt (child) - 1].BePolice) {
						count += 0.5f;
						break;
					}
				}
				voteBox.AddItem (string.Format("{0}号({1}票) :  {2}", i + 1, count, VoteRecord [i]));
				// max and list track the highest count and every seat tied at it. Counts 2, 2.5
				// and 2.5 for seats 1, 3 and 6 give list "1号", then "3号", then "3号,6号".
				if (count > max) {
					max = count;
					list = string.Format("{0}号", i + 1);
				} else if (count == max) {
					list += string.Format(",{0}号", i + 1);
				}
			}
			if (VoteRecord.ContainsKey (255)) {
				RoomManager.AddMessageToChatBox (string.Format("{0}玩家弃票", VoteRecord [255]));
			}
			// In the PK case the tied seats get sheriff card state 4 and the PK voice is queued.
			// The numbers parsed from list are one-based, matching the Player{n} names.
			if(isPK){
				string[] arr = list.Split (',');
				for (int i = 0; i < arr.Length; i++) {
					int id = Utilities.StringToInt (arr [i]);
					HeadBoxCtrl head_box = transform.Find (string.Format ("Player{0}", id)).GetComponent<HeadBoxCtrl> ();
					head_box.ShowSheriffCard (4);
				}
				TempAudioList.Add (SourceType.PK);
				RoomManager.AddMessageToChatBox (list + "票数相同");
				RoomManager.AddMessageToChatBox (AppConfig.JudgeAudioArray [SourceType.PK]);
			}
			// Clearing here means each tally is shown once.
			VoteRecord.Clear ();
		}

		/// <summary>
		/// 获取情侣号码.
		/// </summary>
		/// <returns>The lovers.</returns>
		public List<byte> GetLovers(){
			List<byte> _list = new List<byte> ();
			// Walks the status list by index, so lovers come out in ascending seat order.
			for (byte i = 0; i < GameData.Data._status.Count; i++) {
				if (GameData.Data._status [i].BeLover) {
					_list.Add (i);
				}
			}
			return _list;
		}

		/// <summary>
		/// 创建一个选择窗口.
		/// </summary>
		/// <param name="role1">Role1.</param>
		/// <param name="role2">Role2.</param>
		public void ShowThiefSelectBox(byte role1, byte role2){
			GameObject dialog = DialogManager.CreateDialog (ThiefSelectDialog);
			ThiefSelectBox _script = dialog.GetComponent<ThiefSelectBox> ();
			_script.InitDialog (role1, role2);
		}
		/// <summary>
		/// 创建一个投票借口.
		/// </summary>
		/// <returns>The vote box.</returns>
		public GameObject ShowVoteBox(){
			return DialogManager.CreateDialog (VoteDialog);
		}
		/// <summary>
		/// 游戏结束.
		/// </summary>
		/// <param name="msg">Message.</param>
		public void ShowGameEndBox(EndGameMessage msg){
			GameObject dialog = DialogManager.CreateDialog (GameEndDialog);
			GameEndDialog _script = dialog.GetComponent<GameEndDialog> ();
			_script.InitDialog (msg);
		}
		/// <summary>
		/// 发言队列.
		/// </summary>
		public void ShowMicQueueList(){
			GameObject dialog = DialogManager.CreateDialog (MicQueueDialog);
			MicQueueDialog _script = dialog.GetComponent<MicQueueDialog> ();
			if (_script) {
				_script.RefreshList (MicQueueList);
			}
		}

		/// <summary>
		/// 显示成就达成通知.
		/// </summary>
		/// <param name="title_path">成就图片.</param>
		public void ShowTitleCompleteNotifyBox(string title_path)
		{
			GameObject dialog = Instantiate (Resources.Load<GameObject> ("Game/TitleCompleteNotify"), 
				GameObject.Find("CanvasDialog").transform);
			dialog.transform.localScale = Vector3.one;
			dialog.transform.localPosition = Vector3.zero;
			// The popup destroys itself after 3 seconds. The title scales from 0.2 to 2 in 0.3 s,
			// while the light scales to 1 and spins -720 degrees over 5 s, so the popup is gone
			// before the spin finishes.
			Destroy (dialog, 3f);
			LoadImage.LoadTexture (title_path, dialog.transform.Find ("Title").gameObject);
			dialog.transform.Find ("Title").localScale = new Vector3 (0.2f, 0.2f, 1);
			SerialAnimation title = dialog.transform.Find ("Title").GetComponent<SerialAnimation> ();
			title.Create (new ScaleTo (title.transform, 0.3f, new Vector3 (2f, 2f, 1)));
			dialog.transform.Find ("Light").localScale = new Vector3 (0.2f, 0.2f, 1);
			SerialAnimation light = dialog.transform.Find ("Light").GetComponent<SerialAnimation> ();
			light.Create (
				new ParallelAction(
					new ScaleTo(light.transform, 0.3f, new Vector3(1f, 1f, 1)),
					new Rotate(light.transform, 5f, new Vector3(0f, 0f, -720))
				)
			);
		}

		void GameReconnect(){
			Debug.LogFormat ("断线重连: roomID = {0}; tableID = {1}; SeatID = {2}; Role = {3}; Stage = {4}", 
				GameData.Data._roomId, GameData.Data._tableId, GameData.Data._chairId, GameData.Data._role, 
				GameData.Data._stage);
			// Rebuilds the board from GameData.Data: status is forced to Playing and chat is
			// turned off. Raw stages whose value % 200 is below 100 start the night music.
			SeatID = RoomManager.SeatID;
			transform.Find ("ButtonMicList").gameObject.SetActive (false);
			IsChat = false;
			RoomManager.GameCurrentStatus = GameStatus.Playing;
			transform.Find ("Background/ID").GetComponent<Text> ().text = GameData.Data._inningId;
			if (GameData.Data._stage % 200 < 100) {
				MusicManager.ToggleBackgroundMusic (MusicType.DarkNight);
			}
			// Within range, the local role is shown on the player's own head and on the large
			// card.
			if (SeatID < PlayerNumber) {
				transform.Find (string.Format ("Player{0}", SeatID + 1)).GetComponent<HeadBoxCtrl> ().ShowRoleCard ((byte)GameData.Data._role);
				LoadImage.LoadTexture (string.Format ("Card/Large/{0}.png", AppConfig.GetRoleAssetsName ((byte)GameData.Data._role)),
					transform.Find ("BottomBox/Card").gameObject);
			}
			for (int i = 0; i < GameData.Data._status.Count; i++) {
				HeadBoxCtrl child = transform.Find(string.Format("Player{0}", i + 1)).GetComponent<HeadBoxCtrl>();
				if(child == null) {
					return;
				}
				child.SetPlayerSitDown (DataRuntime.UserDataMap [GameData.Data._users [i]]);
				child.SetPlayerReady ();
				if (GameData.Data._status [i].Dead) {
					child.SetPlayerDead ();
				}
				Status p = GameData.Data._status [i];
				// During police speeches and votes, each head shows the candidate mark (2) or the
				// quit mark (3). In other stages the sheriff card is hidden, and state 1 is
				// restored below for a living sheriff.
				switch ((Stage)(GameData.Data._stage % 200)) {
				case Stage.PoliceSpeak:
				case Stage.PoliceVote:
				case Stage.PolicePKSpeak:
				case Stage.PolicePKVote://上警阶段
					if (p.PoliceQuitted) {
						child.ShowSheriffCard (3);
					} else if (p.PoliceJoined) {
						child.ShowSheriffCard (2);
					}
					break;
				default:
					child.HideSheriffCard ();
					break;
				}
				// Known wolves, lovers, a living sheriff, and escape or offline marks are applied
				// after the stage marks.
				if (p.BeWerewolf) {
					child.ShowRoleCard ((byte)Role.Werewolf);
				}
				if (p.BeLover) {
					child.ShowLoverCard (true);
				}
				if (p.BePolice && !p.Dead) {
					child.ShowSheriffCard (1);
				}
				if (p.Escape) {
					child.SetPlayerEscape (true);
				} else {
					child.SetPlayerOffLine (p.Offline);
				}
			}
		}
	}
}
