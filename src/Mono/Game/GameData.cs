/*
 * Keeps the client's shared copy of the werewolf game state in one static WerewolfClientData and
 * updates it from incoming network messages. InitGameData resets the scalar fields and builds one
 * Status entry per seat. Save then routes each message by header id: a game action updates
 * per-seat flags, and a continue-play message replaces the whole object. Every per-seat write
 * first passes StatusCheckBorder, so a seat byte at or past the status list length is ignored
 * rather than indexing out of range. InitGameData must therefore run before actions arrive,
 * because an empty status list makes every seat check fail.
 */
using Werewolf;

namespace Game.Client.Mono.Game
{
    class GameData
    {
        /// <summary>
        /// DoMessage(ContinuePlayMessage) replaces this reference, so any code that kept the
        /// previous object goes on reading the old state.
        /// </summary>
        public static WerewolfClientData Data = new WerewolfClientData();

        public static void InitGameData(short seat, int player_number)
        {
            // _currentChairId starts at -1, which matches no seat index until a StageChanged
            // message for a speaking stage sets it.
            Data._role = Role.Unknown;
            Data._chairId = seat;
            Data._currentChairId = -1;
            Data._currentLeftSeconds = 0;
            Data._stage = 0;
            // The list is cleared before it is refilled, so calling this twice with player_number
            // 6 still leaves exactly 6 entries, indexed by seats 0 to 5.
            Data._status.Clear();

            for (int i = 0; i < player_number; i++)
            {
                Data._status.Add(new Status());
            }
        }

        public static void Save(IMessage msg)
        {
            // The cast is chosen from the header id, so a header id that disagrees with the
            // object's real type throws InvalidCastException; unlisted ids are dropped.
            switch (msg._header._id)
            {
                case (int)MessageID.GameAction:
                    DoMessage((GameActionMessage)msg);
                    break;
                case (int)MessageID.ContinuePlay:
                    DoMessage((ContinuePlayMessage)msg);
                    break;
                default:
                    break;
            }
        }

        static void DoMessage(GameActionMessage message)
        {
            // All actions are ignored unless RoomManager reports the game as Playing; several
            // cases below have no body and change nothing.
            if (RoomManager.GameCurrentStatus != GameStatus.Playing)
            {
                return;
            }

            switch ((GameAction)message._action)
            {
                case GameAction.Deal:
                    GameDeal(message);
                    break;
                case GameAction.Select:
                    break;
                case GameAction.Loves:
                    break;
                case GameAction.Recognize:
                    break;
                case GameAction.Guard:
                    PlayerGuard(message);
                    break;
                case GameAction.See:
                    SeerCheck(message);
                    break;
                case GameAction.Kill:
                    break;
                case GameAction.KillResult:
                    break;
                case GameAction.Poison:
                    PlayerPoison(message);
                    break;
                case GameAction.Save:
                    PlayerSave(message);
                    break;
                case GameAction.Fire:
                    break;
                case GameAction.Police_Join:
                    PoliceJoin(message);
                    break;
                case GameAction.Police_Quit:
                    PoliceQuit(message);
                    break;
                case GameAction.Police_Vote:
                    break;
                case GameAction.Police_Result:
                    PoliceResult(message);
                    break;
                case GameAction.Police_Give:
                    PoliceGive(message);
                    break;
                case GameAction.Vote:
                    break;
                case GameAction.Dead:
                    PlayerOut(message);
                    break;
                case GameAction.Escape:
                    PlayerEscape(message);
                    break;
                case GameAction.Offline:
                    PlayerOffLine(message);
                    break;
                case GameAction.StageChanged:
                    // The stage is taken modulo 200 before matching, so 201 and 1 select the same
                    // Stage; for the listed speaking stages the sender seat becomes the current
                    // chair, and other stages leave it unchanged.
                    switch ((Stage)(message._stage % 200))
                    {
                        case Stage.PoliceSpeak:
                        case Stage.PolicePKSpeak:
                        case Stage.LastWords_N1:
                        case Stage.Speak_D2:
                        case Stage.PKSpeak_D2:
                        case Stage.LastWords_D2:
                            Data._currentChairId = message._from;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }


        static void GameDeal(GameActionMessage msg)
        {
            // _to0 is the seat and _to1 the role; the local role is set before the border check,
            // so it is assigned even when the status list is too short for that seat.
            if (msg._to0 == Data._chairId)
            {
                Data._role = (Role)msg._to1;
            }
            if (msg._to1 == (byte)Role.Werewolf)
            {
                if (!StatusCheckBorder(msg._to0))
                {
                    return;
                }
                Data._status[msg._to0].BeWerewolf = true;
            }
        }

        static void SeerCheck(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            // A _to1 of 0 marks the checked seat as good and 1 as not good; any other value leaves
            // the flag as it was.
            if (msg._to1 == 0)
            {
                Data._status[msg._to0].BeGoodPerson = true;
            }
            else if (msg._to1 == 1)
            {
                Data._status[msg._to0].BeGoodPerson = false;
            }
        }

        static void PoliceJoin(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            Data._status[msg._from].PoliceJoined = true;
        }

        static void PoliceQuit(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            Data._status[msg._from].PoliceQuitted = true;
        }

        static void PoliceResult(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            
            Data._status[msg._to0].BePolice = true;
        }

        static void PoliceGive(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            // The receiver is flagged before the giver is checked, so an out-of-range _from leaves
            // the receiver flagged and the giver untouched; if _to0 equals _from the seat ends
            // with BePolice false.
            Data._status[msg._to0].BePolice = true;
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            Data._status[msg._from].BePolice = false;
        }

        static void PlayerOut(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            Data._status[msg._from].Dead = true;
        }

        static void PlayerEscape(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            Data._status[msg._from].Escape = true;
        }

        static void PlayerOffLine(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            // A _to0 of 1 sets the seat offline; any other value clears it.
            Data._status[msg._from].Offline = msg._to0 == 1 ? true : false;
        }

        static void PlayerGuard(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            // Only one seat holds the guard flag at a time; an out-of-range target returns
            // earlier, so the previous guard then stays.
            for (int i = 0; i < Data._status.Count; i++)
            {
                Data._status[i].BeGuarded = false;
            }
            Data._status[msg._to0].BeGuarded = true;
        }

        static void PlayerPoison(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            Data._status[msg._to0].BePoisoned = true;
        }

        static void PlayerSave(GameActionMessage msg)
        {
            if (!StatusCheckBorder(msg._from))
            {
                return;
            }
            // Both seats are checked before either is written, so the saver's NoAntidote and the
            // target's BeSaved are set together or not at all.
            if (!StatusCheckBorder(msg._to0))
            {
                return;
            }
            Data._status[msg._from].NoAntidote = true;
            Data._status[msg._to0].BeSaved = true;
        }

        static bool StatusCheckBorder(byte data)
        {
            // Only an upper bound is checked because a byte cannot be negative.
            if (data < Data._status.Count)
            {
                return true;
            }
            return false;
        }

        static void DoMessage(ContinuePlayMessage message)
        {
            // Replaces the whole state and copies its chair id into RoomManager.SeatID, so seat
            // numbering follows the restored game.
            GameData.Data = message._data;
            RoomManager.SeatID = GameData.Data._chairId;
        }
    }
}
