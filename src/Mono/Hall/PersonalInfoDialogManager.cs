/*
 * Shows a player profile popup for the user id in UserID, in one of two modes. The local player's
 * own profile offers rename, title, skin, gender, logout and the following and fans lists. Another
 * player's profile offers follow/unfollow, following into a room and gift buttons. Start checks
 * that the user is cached in DataRuntime.UserDataMap, picks the mode, fills the widgets from that
 * UserData through Init and InitUserInfo, and registers for server messages. OnMessage repaints
 * from the cached UserData and hides the loading overlay that HandleAttention and HandleFollow put
 * up before sending requests. Gift items built here call GiftProp, which keeps the chosen goods
 * until the confirmation dialog invokes Gift.
 */
using Game.Client.Mono.Hall;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using Game.Client.Mono.Welcome;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Client.Mono.Hall
{
    public class PersonalInfoDialogManager : DialogBase
    {
        /// <summary>
        /// Last nickname painted by InitUserInfo; GiftProp inserts it into the gift confirmation
        /// text.
        /// </summary>
        string nickName;

        public RectTransform Dialog;
        public GameObject BtnChangeName;
        public GameObject BtnShowtTitle;
        public GameObject BtnShowSkin;
        public GameObject BtnFollow;
        public GameObject BtnExit;

        public Text NickName;
        public Text Distance;
        public ToggleGroup GenderGroup;
        public Toggle GenderMale;
        public Toggle GenderFemale;
        public GameObject GenderMaleImage;
        public GameObject GenderFemaleImage;
        public GameObject DistanceObj;
        public Image Head;
        public Text ID;
        public Text VIPDay;
        public GameObject NonVIP;
        public GameObject VIP;
        public Text Gold;
        public Text Diamond;
        public Image Achievement;
        public Image Skin;
        public Text WinRatio;
        public Text RunRatio;
        public Text CharmCount;
        public Text FansCount;
        public Text OtherFansCount;
        public Text FavoriteCount;
        public Transform GiftList;
        public PersonnalInfoGiftListItem GiftItemTemplate;
        public GameObject MyAttention;
        public GameObject Attention;
        public GameObject FansBtn;
        public GameObject OtherFans;

        public GameObject AttentionListDialogPrefab;
        public GameObject FansDialogPrefab;
        public GameObject TitleDialogPrefab;
        public GameObject ChangeHeadDialogPrefab;
        public GameObject ChangeSkinDialogPrefab;
        public ShopDialogManager ShopDialogPrefab;
        
        /// <summary>
        /// Must be assigned, normally through UserID, before Start runs. Start looks this id up in
        /// DataRuntime.UserDataMap and destroys the dialog if the id is absent.
        /// </summary>
        public int userID = 0;
        /// <summary>
        /// True when UserID equals the local player's id. It decides which buttons and panels are
        /// shown and which messages are observed.
        /// </summary>
        bool isMyDialog;

        /// <summary>
        /// True when UserID is in the local player's favorite list. It picks the attention button
        /// label and whether HandleAttention sends ADD or REMOVE. It is always false on the own
        /// profile.
        /// </summary>
        bool isMyFansDialog;

        /// <summary>
        /// Goods chosen in GiftProp, held until the confirmation dialog calls Gift, which reads its
        /// _id.
        /// </summary>
        GoodsData giftPropTemp;

        public int UserID
        {
            // Setting the id also refreshes the ID label; for example, 1024 shows as "ID:1024".
            set
            {
                userID = value;
                ID.text = "ID:" + userID;
            }
            get
            {
                return userID;
            }
        }

        // Use this for initialization
        void Start()
        {
            // This check runs before base.Start, so an unknown user leaves no observers
            // registered. It also keeps the later UserDataMap[UserID] lookups in Init from
            // running.
            if (!DataRuntime.UserDataMap.ContainsKey(UserID))
            {
                Debug.LogWarningFormat("DataRuntime.UserDataMap didn't contain userID:{0}", UserID);
                Destroy(gameObject);
                return;
            }

            base.Start();

            // Both flags must be set before Init, which reads them to toggle the layout.
            isMyDialog = DataRuntime.UserData._id == UserID;
            isMyFansDialog = isMyDialog ? false : DataRuntime.UserFavoriteList.Contains(UserID);

            Init();
            if (isMyDialog)
            {
                //在vip界面购买成功会收到这个消息
                DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
                DataRuntime.AddObserver(this, MessageID.UpdateSkin);
                DataRuntime.AddObserver(this, MessageID.UpdateHeadImage);
                DataRuntime.AddObserver(this, MessageID.UpdateTitle);
                DataRuntime.AddObserver(this, MessageID.UpdateNickName);
            }
            else
            {
                //其他用户信息发生变化时
                DataRuntime.AddObserver(this, MessageID.Follow);
            }
            // Follow/unfollow replies matter in both modes: the own profile refreshes its
            // following count, and another player's profile refreshes its button label.
            DataRuntime.AddObserver(this, MessageID.UserFavorite);

            RequestUserInfo();
        }

        void OnMessage(IMessage msg)
        {
            // Updates to the own profile repaint from the cached UserData. Title and skin updates
            // also hide the loading overlay. A Follow message only clears the overlay set by
            // HandleFollow.
            switch ((MessageID)msg._header._id)
            {
                case MessageID.UpdateNickName:
                case MessageID.UpdateHeadImage:
                case MessageID.MyPropUpdate:
                    InitUserInfo(DataRuntime.UserDataMap[UserID]);
                    break;
                case MessageID.UpdateTitle:
                case MessageID.UpdateSkin:
                    MessageBoxManager.HideLoading();
                    InitUserInfo(DataRuntime.UserDataMap[UserID]);
                    break;
                case MessageID.UserFavorite:
                    DoMessage((UserFavoriteMessage)msg);
                    break;
                case MessageID.Follow:
                    MessageBoxManager.HideLoading();
                    break;
                default:
                    break;
            }
        }

        void DoMessage(UserFavoriteMessage message)
        {
            MessageBoxManager.HideLoading();
            // An _action of 0 is treated as failure. Any other value is the applied action, and
            // only ADD marks the viewed user as followed, so a REMOVE reply switches the button
            // back to "关注".
            if (message._action == 0)
            {
                MessageBoxManager.Toast("关注失败");
            }
            else
            {
                isMyFansDialog = message._action == (byte)UserFavoriteMessage.ACTION.ADD;
                InitAttentionButton();
                // Repaints the profile from the cached UserData after the change.
                InitUserInfo(DataRuntime.UserDataMap[UserID]);
            }
        }

        void RequestUserInfo()
        {
            UsersInfoRequestMessage message = new UsersInfoRequestMessage();
            // The request carries the local player's favorite-list ids. The list reference itself
            // is assigned, so the logged Count is the number of ids sent.
            message._usersId = DataRuntime.UserFavoriteList;
            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send UsersInfoRequestMessage. count={0}", message._usersId.Count);
        }

        void Init()
        {
            // Own-profile controls and other-player controls are shown exclusively of each other.
            // BtnShowSkin, MyAttention and Attention are toggled later in InitAttentionButton.
            BtnChangeName.SetActive(isMyDialog);
            BtnShowtTitle.SetActive(isMyDialog);
            FansBtn.SetActive(isMyDialog);

            OtherFans.SetActive(!isMyDialog);
            BtnFollow.SetActive(!isMyDialog);
            BtnExit.SetActive(isMyDialog);
            GenderGroup.gameObject.SetActive(isMyDialog);
            DistanceObj.SetActive(!isMyDialog);

            // For Apple sign-in the exit button is relabelled "退出游戏". This matches HandleExit,
            // which quits the application for that login type instead of returning to the welcome
            // scene.
            if (LocalStorage.LastLoginType == (int)LoginType.Apple)
            {
                BtnExit.transform.Find("Text").GetComponent<Text>().text = "退出游戏";
            }

            UserData userData = DataRuntime.UserDataMap[UserID];
            InitUserInfo(userData);
            InitAttentionButton();
            InitGiftList();

            // Gender is encoded as 1 for male and any other value for female, the same rule
            // InitUserInfo uses for the gender icons.
            GenderMale.isOn = userData._sex == 1;
            GenderFemale.isOn = userData._sex != 1;
        }

        void InitUserInfo(UserData userData)
        {
            nickName = userData._nickname;
            NickName.text = userData._nickname;
            Distance.text = Utilities.CalculateDistance(userData._longitude, userData._latitude);

            GenderMaleImage.SetActive(userData._sex == 1);
            GenderFemaleImage.SetActive(userData._sex != 1);

            // The "###,###" format yields an empty string for zero, hence the explicit "0". For
            // example, 1234567 becomes "1,234,567".
            Gold.text = userData._money == 0 ? "0" : userData._money.ToString("###,###");
            // Gold and diamond balances are visible only on the own profile, though their texts
            // are filled in both modes.
            Diamond.transform.parent.gameObject.SetActive(isMyDialog);
            Gold.transform.parent.gameObject.SetActive(isMyDialog);
            Diamond.text = userData._diamond == 0 ? "0" : userData._diamond.ToString("###,###");

            SetVIP(userData._vipDueTime);

            // Title index 0 means no title and hides the badge. An unknown index only logs a
            // warning and leaves the badge as it was.
            if (userData._titleIndex != 0)
            {
                if (DataRuntime.TitleMap.ContainsKey(userData._titleIndex))
                {
                    Achievement.gameObject.SetActive(true);
                    LoadImage.LoadTexture(DataRuntime.TitleMap[userData._titleIndex]._icon, Achievement.gameObject, this);
                }
                else
                {
                    Debug.LogWarning("DataRuntime.TitleMap didn't containe titleIndex=" + userData._titleIndex);
                }
            }
            else
            {
                Achievement.gameObject.SetActive(false);
            }

            // Head and skin icons come from the prop table by index. A missing entry only logs a
            // warning and keeps the previous image.
            if (DataRuntime.PropMap.ContainsKey(userData._headImageIndex))
            {
                LoadImage.LoadTexture(DataRuntime.PropMap[userData._headImageIndex]._icon, Head.gameObject, this);
            }
            else
            {
                Debug.LogWarning("DataRuntime.PropMap didn't contain _headImageIndex=" + userData._headImageIndex);
            }

            if (DataRuntime.PropMap.ContainsKey(userData._skinIndex))
            {
                LoadImage.LoadTexture(DataRuntime.PropMap[userData._skinIndex]._icon, Skin.gameObject, this);
            }
            else
            {
                Debug.LogWarning("DataRuntime.PropMap didn't contain _skinIndex=" + userData._skinIndex);
            }


            // Rates are stored in hundredths of a percent: a _percentageWinning of 1234 displays
            // as "总胜率：12.34%".
            WinRatio.text = "总胜率：" + (userData._percentageWinning / 100f).ToString("0.00") + "%";
            RunRatio.text = "逃跑率：" + (userData._percentageEscape / 100f).ToString("0.00") + "%";

            FansCount.text = userData._fansCount.ToString();
            // Both fans labels get the same count. Which one is visible depends on the mode,
            // through FansBtn and OtherFans in Init.
            OtherFansCount.text = userData._fansCount.ToString();

            CharmCount.text = "魅力值：" + userData._glamour;
        }

        void SetVIP(System.DateTime dueTime)
        {
            // A due time equal to the server time still counts as VIP.
            if (dueTime < DataRuntime.ServerTimeNow)
            {
                NonVIP.SetActive(true);
                VIPDay.gameObject.SetActive(false);
                VIP.SetActive(false);
            }
            else
            {
                NonVIP.SetActive(false);
                VIP.SetActive(true);
                if (isMyDialog)
                {
                    VIPDay.gameObject.SetActive(true);
                    // Remaining days are shown only to the owner. The "0" format rounds them, with
                    // a floor of one: 0.3 days shows "1天" and 2.6 days shows "3天".
                    System.TimeSpan span = dueTime.Subtract(DataRuntime.ServerTimeNow);
                    VIPDay.text = System.Math.Max(span.TotalDays, 1).ToString("0") + "天";
                }
                else
                {
                    VIPDay.gameObject.SetActive(false);
                }
            }
        }

        void InitGiftList()
        {
            // The own profile has no gift list, so the list is hidden and the dialog height is set
            // to 740.
            if (isMyDialog)
            {
                GiftList.gameObject.SetActive(false);
                Dialog.sizeDelta = new Vector2(Dialog.sizeDelta.x, 740);
            }
            else
            {
                // The template stays hidden and is only cloned; each clone is activated on its
                // own.
                GiftItemTemplate.gameObject.SetActive(false);
                // Gift candidates are props whose _id lies in 300 to 399, capped at the first four
                // that the PropMap enumeration yields.
                var propList = (from x in DataRuntime.PropMap where x.Value._id >= 300 && x.Value._id < 400 select x).Take(4).ToList();
                foreach (var prop in propList)
                {
                    PersonnalInfoGiftListItem item = Instantiate(GiftItemTemplate, GiftList);
                    // PropID is the PropMap key. GiftProp later looks it up in GoodsMap, so a prop
                    // without a goods entry only logs a warning when clicked.
                    item.PropID = prop.Key;
                    item.Manager = this;
                    item.gameObject.SetActive(true);
                    LoadImage.LoadTexture(prop.Value._icon, item.PropIcon.gameObject, this);
                }
            }

        }

        /// <summary>
        /// Called from Init and again after each follow reply, so the label and the count track
        /// isMyFansDialog and the favorite list.
        /// </summary>
        void InitAttentionButton()
        {
            MyAttention.SetActive(isMyDialog);
            Attention.SetActive(!isMyDialog);
            BtnShowSkin.SetActive(isMyDialog);

            if (!isMyDialog)
            {
                Attention.transform.Find("Text").GetComponent<Text>().text = isMyFansDialog ? "取消关注" : "关注";
            }
            else
            {
                FavoriteCount.text = Utilities.FormatNum(DataRuntime.UserFavoriteList.Count);
            }
        }

        public void GiftProp(int propID)
        {
            // Gifting applies only to other players' profiles.
            if (isMyDialog)
                return;
            if (!DataRuntime.GoodsMap.ContainsKey(propID))
            {
                Debug.LogWarning("DataRuntime.GoodsMap didn't contain propID=" + propID);
                return;
            }

            GoodsData prop = DataRuntime.GoodsMap[propID];

            AnalyticCustom.InteractionProp(prop, "点击");

            // The gold minimum is checked first, whichever currency the gift costs. Failing it
            // offers a button that opens the shop.
            if (DataRuntime.UserData._money < AppConfig.Min_Gold_Gift)
            {
                MessageBoxManager.ShowMessageDialog(string.Format("送礼物至少需要{0}金币", AppConfig.Min_Gold_Gift), () => ShopManager.ShowShopDialog(), "去商城");
                return;
            }

            // A false result from ShopManager.IsMoneyEnough ends the flow here without another
            // message.
            if (!ShopManager.IsMoneyEnough(prop._priceType, prop._price))
                return;

            // Must be stored before the dialog opens, because Gift runs later as the confirm
            // callback and reads it.
            giftPropTemp = prop;

            // A _priceType of 1 is labelled as diamonds; any other value is labelled as gold.
            string priceTypeName = prop._priceType == 1 ? "钻石" : "金币"; ;
            MessageBoxManager.ShowMessageDialog(string.Format("是否花费<color='red'>{0}{1}</color>\n送<color='red'>{2}</color>给\n{3}", prop._price, priceTypeName, prop._name, nickName), Gift);
        }

        /// <summary>
        /// Confirm callback of GiftProp: sends one giftPropTemp from the local player to UserID,
        /// then closes the profile.
        /// </summary>
        void Gift()
        {
            InteractionMessage message = new InteractionMessage();
            message._from = DataRuntime.UserData._id;
            message._to = UserID;
            message._propId = giftPropTemp._id;
            message._count = 1;
            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send InteractionMessage, _from={0}, _to={1}, _propId={2}, _count={3}", message._from, message._to, message._propId, message._count);
            Close();
        }

        public void HandleChangeGender()
        {
            if (!isMyDialog)
                return;
            // A request is sent only when the selected toggle differs from the stored sex (1 male,
            // otherwise female), so selecting the current gender sends nothing.
            if ((DataRuntime.UserData._sex == 1 && GenderFemale.isOn) || (DataRuntime.UserData._sex != 1 && GenderMale.isOn))
            {
                Debug.Log(GenderMale.isOn);
                UpdateSexMessage message = new UpdateSexMessage();
                message._userId = DataRuntime.UserData._id;
                message._newUserSex = (byte)(GenderMale.isOn ? 1 : 0);
                DataRuntime.SendMessage(message);
                Debug.LogFormat("Send UpdateSexMessage, _userId={0}, _newUserSex={1}", message._userId, message._newUserSex);
            }
        }

        /// <summary>
        /// 关注或取消关注
        /// </summary>
        public void HandleAttention()
        {
            UserFavoriteMessage message = new UserFavoriteMessage();
            // An already followed user gets REMOVE, and anyone else gets ADD. The loading overlay
            // shown below is hidden when the UserFavorite reply reaches DoMessage.
            message._action = (byte)(isMyFansDialog ? UserFavoriteMessage.ACTION.REMOVE : UserFavoriteMessage.ACTION.ADD);
            message._toUserId = UserID;
            message._fromUserId = DataRuntime.UserData._id;
            Debug.LogFormat("Send UserFavoriteMessage. _action={0}, _toUserId={1},_fromUserId={2}", message._action, message._toUserId, message._fromUserId);
            DataRuntime.SendMessage(message);

            MessageBoxManager.ShowLoading("加载中");

            AnalyticCustom.PersonalDialogBtnClick(isMyFansDialog ? "取消关注" : "关注");
        }

        //我的关注
        public void HandleMyAttention()
        {
            DialogManager.CreateDialog(AttentionListDialogPrefab);
            AnalyticCustom.PersonalDialogBtnClick("我的关注");
        }

        //粉丝列表
        public void HandleShowFansDialog()
        {
            DialogManager.CreateDialog(FansDialogPrefab);
            AnalyticCustom.PersonalDialogBtnClick("粉丝列表");
        }

        /// <summary>
        /// 显示头像选择框
        /// </summary>
        public void HandleShowChangeHeadDialog()
        {
            if (isMyDialog)
            {
                // The head picker opens only outside the game scene. The plain analytics event is
                // logged either way.
                if (SceneController.CurrentScene != SceneType.Game)
                {
                    DialogManager.CreateDialog(ChangeHeadDialogPrefab);
                    AnalyticCustom.PersonalDialogBtnClick("头像", true);
                }
                AnalyticCustom.PersonalDialogBtnClick("头像");
            }
        }

        /// <summary>
        /// 显示称号选择框
        /// </summary>
        public void HandleShowTitleDialog()
        {
            DialogManager.CreateDialog(TitleDialogPrefab);
            AnalyticCustom.PersonalDialogBtnClick("称号");
        }

        /// <summary>
        /// 显示皮肤选择框
        /// </summary>
        public void HandleShowChangeSkinDialog()
        {
            DialogManager.CreateDialog(ChangeSkinDialogPrefab);
            AnalyticCustom.PersonalDialogBtnClick("皮肤");
        }

        /// <summary>
        /// 点击更改昵称
        /// </summary>
        public void HandleChangeName()
        {
            AnalyticCustom.PersonalDialogBtnClick("改名");
            // Renaming is blocked in the game scene with a message, and the extra analytics call
            // with true is made only in that case.
            if (SceneController.CurrentScene == SceneType.Game)
            {
                AnalyticCustom.PersonalDialogBtnClick("改名", true);
                MessageBoxManager.ShowMessageDialog("在房间内不能更改昵称");
            }
            else
            {
                CanvasHall.ChangeName();
            }
        }

        //点击跟随
        public void HandleFollow()
        {
            AnalyticCustom.PersonalDialogBtnClick("跟随");
            if (SceneController.CurrentScene == SceneType.Game)
            {
                AnalyticCustom.PersonalDialogBtnClick("跟随", true);
                MessageBoxManager.ShowMessageDialog("在房间内不能跟随");
            }
            else
            {
                FollowMessage message = new FollowMessage();
                message._userId = UserID;
                DataRuntime.SendMessage(message);
                Debug.LogFormat("Send FollowMessage. _userId={0}", message._userId);
                // The overlay is hidden when a Follow message reaches OnMessage. That message is
                // observed only on other players' profiles, which is also the only mode where
                // BtnFollow is shown.
                MessageBoxManager.ShowLoading("跟随中");
            }
        }

        //点击退出登录
        public void HandleExit()
        {
            AnalyticCustom.PersonalDialogBtnClick("退出登录");
            if (SceneController.CurrentScene == SceneType.Game)
            {
                AnalyticCustom.PersonalDialogBtnClick("退出登录", true);
                MessageBoxManager.ShowMessageDialog("在房间内不能退出登录");
                return;
            }

            // Apple sign-in quits the app. Other logins return to the welcome scene and reset the
            // stored login type to -1.
            if (LocalStorage.LastLoginType == (int)LoginType.Apple)
            {
                Application.Quit();
            }
            else
            {
                SceneController.GoToWelcome();
                LocalStorage.LastLoginType = -1;
            }
        }
    }

    /// <summary>
    /// Clickable gift entry created by InitGiftList, which sets PropID and Manager before
    /// activating it. A click forwards PropID to Manager.GiftProp.
    /// </summary>
    public class PersonnalInfoGiftListItem : MonoBehaviour, IPointerClickHandler
    {
        public int PropID
        {
            set;
            get;
        }

        public PersonalInfoDialogManager Manager { set; get; }

        public Image PropIcon;

        public void OnPointerClick(PointerEventData eventData)
        {
            Manager.GiftProp(PropID);
        }
    }
}
