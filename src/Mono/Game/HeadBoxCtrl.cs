/*
 * Drives one player's seat widget on the table ring: it places the head box at a ring slot, shows
 * the occupant and their badges, and slides the box around the ring when seats rotate. Init must
 * run first, because it loads the ring positions and fixes SeatID. MoveHeadBox sets a target
 * through ChangeLocation, and Update then walks the box one slot per step until it reaches that
 * target. Sitting and standing write the user id into GameData.Data._users at SeatID, and the
 * lover card writes the seat's BeLover status. A click either requests this seat or opens the
 * occupant's info dialog, and the control button opens an action dialog chosen by the current
 * stage.
 */
using System.Collections.Generic;
using Game.Client.Mono.Hall;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Werewolf;

namespace Game.Client.Mono.Game
{
    public class HeadBoxCtrl : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Ring of local positions for the current player count, taken from RootCanvas.Locations; a
        /// slot index points into this list.
        /// </summary>
        List<Vector3> Location;

        /// <summary>
        /// Ring slot the box sits at, or is moving toward while IsMoveFlag is set.
        /// </summary>
        public int LocationIndex;

        /// <summary>
        /// 玩家数据
        /// </summary>
        UserData _UserData;

        /// <summary>
        /// 是否移动
        /// </summary>
        private bool IsMoveFlag = false;

        /// <summary>
        /// 当前位置
        /// </summary>
        private int CurrentLocation = 0;

        /// <summary>
        /// 每一步方向
        /// </summary>
        int NextStep;

        /// <summary>
        /// 每一步需要的时间
        /// </summary>
        float StepMoveTime;

        /// <summary>
        /// 动画持续时间 s
        /// </summary>
        readonly float MoveTime = 0.5f;

        /// <summary>
        /// Last sheriff badge type shown; HideSheriffCard resets it to 0, and IsPK tests for 4.
        /// </summary>
        byte SheriffType;

        /// <summary>
        /// 座位号
        /// </summary>
        public byte SeatID { get; private set; }

        #region unity

        void Start()
        {
        }

        void Update()
        {
            if (IsMoveFlag)
            {
                // Adding Location.Count keeps the sum non-negative when NextStep is -1 at slot 0;
                // with 8 slots, CurrentLocation 0 and NextStep -1 gives (0+8-1)%8 = 7.
                int index = (CurrentLocation + Location.Count + NextStep) % Location.Count;
                // Speed is the current segment length divided by StepMoveTime, so each segment
                // takes about StepMoveTime whatever its length.
                float move = (Time.deltaTime / StepMoveTime) * Vector3.Distance(Location[index], Location[CurrentLocation]);
                float rest = Vector3.Distance(transform.localPosition, Location[index]);
                Vector3 pos = Vector3.MoveTowards(transform.localPosition, Location[index], move);
                transform.localPosition = pos;

                // Once this frame's move covers the remaining distance, the box counts as arrived
                // at the neighbour slot; movement stops and the seat number reappears only when
                // that slot is the target.
                if (move >= rest)
                {
                    CurrentLocation = index;
                    if (CurrentLocation == LocationIndex)
                    {
                        IsMoveFlag = false;
                        ShowSeatNumber(true);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// 设置该座位位置
        /// </summary>
        /// <param name="index">Index.</param>
        public void Init(int index)
        {
            // The ring is picked by PlayerNumber, so RootCanvas must hold positions for that
            // count.
            Location = RoomManager.RootCanvas.Locations[RoomManager.RootCanvas.PlayerNumber];
            LocationIndex = index;
            transform.localPosition = new Vector3(Location[LocationIndex].x, Location[LocationIndex].y, 0);

            // With a local seat in range, slots are rotated so that slot index shows seat (index +
            // SeatID) mod count; with 8 seats and local seat 3, slot 0 shows seat 3. Otherwise
            // slot and seat match.
            if (RoomManager.SeatID > 0 && RoomManager.SeatID < Location.Count)
            {
                SeatID = (byte)((index + RoomManager.SeatID) % Location.Count);
            }
            else
            {
                SeatID = (byte)index;
            }

            // Object names and displayed seat numbers are one-based.
            name = string.Format("Player{0}", SeatID + 1);
            transform.Find("SeatNumber").GetComponent<Text>().text = (SeatID + 1).ToString();

            ShowSeatNumber(true);
        }

        public void ResetView()
        {
            // SetAlpha also clears image materials, which undoes the gray look from SetPlayerDead.
            SetAlpha(transform, 1);
            if (_UserData != null)
            {
                // An occupied seat goes back to the half alpha that SetPlayerSitDown applies and
                // SetPlayerReady lifts to 1.
                SetAlpha(transform.Find("HeadBox"), 0.5f);
            }
            HideSheriffCard();
            HideCtrlButton();
            ShowLoverCard(false);
            // Role 0 hides the role card.
            ShowRoleCard(0);
            SetPlayerOffLine(false);
            SetPlayerEscape(false);
            SetSpeaking(false);
            transform.Find("GameOut").gameObject.SetActive(false);
        }

        public void SetPlayerSitDown(UserData data)
        {
            // Sitting the same user again is skipped.
            if (_UserData != null && data._id == _UserData._id)
            {
                return;
            }

            _UserData = data;
            GameData.Data._users[SeatID] = data._id;

            var go = transform.Find("HeadBox/Head").gameObject;
            go.SetActive(true);
            // The user's entry in DataRuntime.UserDataMap supplies the head image index that
            // selects the icon in PropMap.
            LoadImage.LoadTexture(DataRuntime.PropMap[DataRuntime.UserDataMap[data._id]._headImageIndex]._icon, go.gameObject);

            transform.Find("HeadBox/NameBox").gameObject.SetActive(true);
            transform.Find("HeadBox/NameBox/Nickname").GetComponent<Text>().text = data._nickname;

            // The VIP frame is loaded only while the VIP due time is later than the server's
            // current time.
            if (_UserData._vipDueTime > DataRuntime.ServerTimeNow)
            {
                LoadImage.LoadTexture("Game/ui_langren_fjtx2.png", transform.Find("HeadBox/HeadFrame").gameObject);
            }

            SetAlpha(transform.Find("HeadBox"), 0.5f);
        }

        public void SetPlayerStandUp(int userID)
        {
            // A stand-up for a different user than the one seated is ignored; an empty seat
            // accepts any id and still resets.
            if (_UserData != null && _UserData._id != userID)
            {
                return;
            }

            GameData.Data._users[SeatID] = 0;
            transform.Find("HeadBox/Head").gameObject.SetActive(false);
            transform.Find("HeadBox/NameBox").gameObject.SetActive(false);
            LoadImage.LoadTexture("Game/ui_langren_fjtx1.png", transform.Find("HeadBox/HeadFrame").gameObject);
            _UserData = null;

            ResetView();
        }

        public void SetPlayerReady()
        {
            SetAlpha(transform.Find("HeadBox"), 1);
        }

        public void SetPlayerDead()
        {
            Image[] images = transform.Find("HeadBox").GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                // Each image gets a new material from the ImageGray shader that keeps its texture.
                Material matGray = new Material(Resources.Load<Shader>("Shader/ImageGray"));
                matGray.mainTexture = image.material.mainTexture;
                image.material = matGray;
            }
            transform.Find("GameOut").gameObject.SetActive(true);
        }

        public void SetPlayerOffLine(bool flag)
        {
            transform.Find("OffLine").gameObject.SetActive(flag);
        }

        public void SetPlayerEscape(bool flag)
        {
            transform.Find("Escape").gameObject.SetActive(flag);
        }

        public int GetUserID()
        {
            // On an empty seat _UserData is null, so this call dereferences null.
            return _UserData._id;
        }

        public void SetAlpha(Transform parent, float a)
        {
            // RGB is kept and only alpha is replaced; GetComponentsInChildren also covers parent
            // itself but by default skips inactive objects.
            var Texts = parent.GetComponentsInChildren<Text>();
            foreach (var text in Texts)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, a);
            }

            var Images = parent.GetComponentsInChildren<Image>();

            foreach (var image in Images)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, a);
                image.material = null;
            }
        }

        /// <summary>
        /// 按下
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while the box is moving.
            if (IsMoveFlag)
            {
                return;
            }

            if (_UserData == null)
            {
                // An empty seat outside play sends a sit request for the local user at this table
                // and SeatID; during play the click does nothing.
                if (RoomManager.GameCurrentStatus != GameStatus.Playing)
                {
                    var msg = new SitMessage(DataRuntime.UserData._id,
                                        RoomManager.TableID, SeatID);

                    DataRuntime.SendMessage(msg);

                    MessageBoxManager.ShowLoading("正在换桌");
                }
            }
            else
            {
                PersonalInfoDialogManager dialog = DialogManager.CreateDialog<PersonalInfoDialogManager>(RoomManager.RootCanvas.UserInfoDialog);
                dialog.UserID = _UserData._id;
            }
        }

        /// <summary>
        /// 更换位置
        /// </summary>
        /// <param name="location">（自己）目标位置</param>
        void ChangeLocation(int location)
        {
            //目标位置是当前位置
            if (location == LocationIndex)
            {
                return;
            }

            IsMoveFlag = true;
            ShowSeatNumber(false);

            CurrentLocation = LocationIndex;
            LocationIndex = location;

            //计算顺逆时针
            int d = (LocationIndex + Location.Count - CurrentLocation) % Location.Count;
            if (d < Location.Count / 2 + 1)
            {
                NextStep = 1;
                StepMoveTime = MoveTime / d;
            }
            else
            {
                NextStep = -1;
                StepMoveTime = MoveTime / (Location.Count - d);
            }
        }

        /// <summary>
        /// 移动
        /// </summary>
        public void MoveHeadBox(int number)
        {
            // number is the count of slots to shift, wrapped by the ring size.
            ChangeLocation((LocationIndex + number) % Location.Count);
        }

        private Vector3 SetWidgetPosition(float pos1, float pos2)
        {
            // The offset is reoriented by where the box sits: x ≥ 280 flips x, y ≤ -450 turns
            // (90,45) into (-45,90), y ≥ 530 turns it into (-45,-90), and anywhere else it is
            // unchanged.
            if (transform.localPosition.x >= 280f)
            {
                return new Vector3(-pos1, pos2, 0);
            }
            if (transform.localPosition.y <= -450f)
            {
                return new Vector3(-pos2, pos1, 0);
            }
            if (transform.localPosition.y >= 530f)
            {
                return new Vector3(-pos2, -pos1, 0);
            }
            return new Vector3(pos1, pos2, 0);
        }

        private void ShowSeatNumber(bool show)
        {
            var go = transform.Find("SeatNumber");
            go.gameObject.SetActive(show);

            if (show)
            {
                // The offset depends on the current position, so it is recomputed each time the
                // number is shown.
                go.localPosition = SetWidgetPosition(90f, 0);
            }
        }

        public void SetSpeaking(bool speaking)
        {
            transform.Find("Speaking").gameObject.SetActive(speaking);
        }

        public void ShowRoleCard(byte role)
        {
            var go = transform.Find("RoleCard");
            // Any nonzero role shows and loads the small card for that role.
            go.gameObject.SetActive(role > 0);
            if (role > 0)
            {
                LoadImage.LoadTexture(string.Format("Card/Small/{0}.png", AppConfig.GetRoleAssetsName(role)), go.gameObject);
                go.localPosition = SetWidgetPosition(90f, 45f);
            }
        }

        public void ShowLoverCard(bool flag)
        {
            var go = transform.Find("FereCard");
            go.gameObject.SetActive(flag);
            if (flag)
            {
                LoadImage.LoadTexture("Card/Small/Lover.png", go.gameObject);
                go.localPosition = SetWidgetPosition(90f, -50f);
            }
            // The seat's BeLover status follows the card, so ResetView clears it as well.
            GameData.Data._status[SeatID].BeLover = flag;
        }

        public void ShowSheriffCard(byte type)
        {
            var go = transform.Find("SheriffCard");
            // The badge uses a fixed offset and is not reoriented by SetWidgetPosition; a type
            // above 4 shows the object without loading a texture.
            go.gameObject.SetActive(type > 0);
            SheriffType = type;
            //1：上警，2：参加上警-羊-未上警 3：退水-淤泥 4：PK-黑白两道
            switch (type)
            {
                case 1:
                    LoadImage.LoadTexture("Card/Small/Sheriff.png", go.gameObject);
                    break;
                case 2:
                    LoadImage.LoadTexture("Card/Small/SheriffJoin.png", go.gameObject);
                    break;
                case 3:
                    LoadImage.LoadTexture("Card/Small/SheriffOut.png", go.gameObject);
                    break;
                case 4:
                    LoadImage.LoadTexture("Card/Small/SheriffPK.png", go.gameObject);
                    break;
                default:
                    break;
            }

            if (type > 0)
            {
                go.localPosition = new Vector3(-40f, 40f, 0);
            }
        }

        public void HideSheriffCard()
        {
            transform.Find("SheriffCard").gameObject.SetActive(false);
            SheriffType = 0;
        }

        public bool IsPK()
        {
            if (SheriffType == 4)
            {
                return true;
            }
            return false;
        }

        public void ShowCtrlButton(string image_str)
        {
            // Dead seats never get a control button.
            if (GameData.Data._status[SeatID].Dead)
            {
                return;
            }
            GameObject go = transform.Find("CtrlButton").gameObject;
            go.SetActive(true);
            LoadImage.LoadTexture(image_str, go);
        }

        public void HideCtrlButton()
        {
            transform.Find("CtrlButton").gameObject.SetActive(false);
        }

        public void CtrlButtonCB()
        {
            // The stage is taken modulo 200, as in GameData; in the Cupido stage this seat becomes
            // a lover and loses its button, and Cupido_Set opens once GetLovers returns two seats.
            // The other listed stages open the named action dialog for this seat.
            switch ((Stage)(GameData.Data._stage % 200))
            {
                case Stage.Cupido:
                    ShowLoverCard(true);
                    transform.Find("CtrlButton").gameObject.SetActive(false);               
                    if (RoomManager.RootCanvas.GetLovers().Count == 2)
                    {
                        RoomManager.RootCanvas.CreateActionDialog("Cupido_Set");
                    }
                    break;
                case Stage.WildChild_N1:
                    RoomManager.RootCanvas.CreateActionDialog("WildChild_Select", SeatID);
                    break;
                case Stage.Guard_N1:
                    RoomManager.RootCanvas.CreateActionDialog("Guard", SeatID);
                    break;
                case Stage.Seer_N1:
                    RoomManager.RootCanvas.CreateActionDialog("Seer_Check", SeatID);
                    break;
                case Stage.Kill_N1:
                    RoomManager.RootCanvas.CreateActionDialog("Werewolf_Kill", SeatID);
                    break;
                case Stage.Witch_N1:
                    RoomManager.RootCanvas.CreateActionDialog("Witch_Poison", SeatID);
                    break;
                case Stage.PoliceVote:
                case Stage.PolicePKVote:
                    RoomManager.RootCanvas.CreateActionDialog("Police_Vote", SeatID);
                    break;
                case Stage.Vote_D2:
                case Stage.PKVote_D2:
                    RoomManager.RootCanvas.CreateActionDialog("Vote", SeatID);
                    break;
                case Stage.Result_N1:
                case Stage.VoteResult_D2:
                    RoomManager.RootCanvas.CreateActionDialog("Hunter_Fire", SeatID);
                    break;
                case Stage.PoliceHeres_N1:
                case Stage.PoliceHeres_D2:
                    RoomManager.RootCanvas.CreateActionDialog("Police_Fly", SeatID);
                    break;
                default:
                    break;
            }
        }
    }
}
