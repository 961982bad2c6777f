/*
 * Drives the hall screen: one tab and one swipeable page per room, a table list per room, the
 * user's header info, the notice line and buttons that open dialogs. Start builds rooms from
 * DataRuntime.RoomMap, selects the current room, subscribes to server messages and starts a
 * repeating table refresh. Every table request goes through GetTableList, which throttles each
 * room separately. TablesMessage replies rebuild or extend a room's rows and
 * TablesDataUpdateMessage changes seat counts. LocalStorage.LastRoomID is the shared current room:
 * tab changes write it and every refresh path reads it.
 */
using Game.Client.Mono.Game;
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Werewolf;

namespace Game.Client.Mono.Hall
{
    public class CanvasHall : MonoBehaviour
    {
        /// <summary>
        /// Rooms whose _type equals this use the user-defined list page and table-row prefabs
        /// instead of the normal ones.
        /// </summary>
        public const int USER_DEFINE_ROOM_TYPE = 0;

        /// <summary>
        /// GetTableList drops a request for a room that comes within this many seconds of the
        /// previous one for that room.
        /// </summary>
        const float MIN_TABLE_DATA_REFRESH_INTERVAL = 5.0f;
        /// <summary>
        /// Period of the repeating refresh started in Start, which is also the delay before its
        /// first call.
        /// </summary>
        const float TABLE_DATA_REFRESH_INTERVAL = 15.0f;
        /// <summary>
        /// Page size sent with every TablesMessage request.
        /// </summary>
        const short PAGE_NUM_PER_REQUEST = 40;

        /// <summary>
        ///  每日一次登陆一次进网络返回前只显示一次该界面
        /// </summary>
        static bool isShowAlphaTestGiftBag = false;

        public GameObject ShopDialog;
        public PageView pageView;
        public Text NickName;
        public Text GoldNum;
        public Text DiamondNum;
        public Text NoticeText;
        public Image HeadImg;
        public GameObject VIP;
        public GameObject NonVIP;
        public GameObject BtnInviteGift;

        //  各房间分类标签项
        //  房间数量根据服务器发来的消息决定
        public Transform TabContent;
        public Transform PageContent;

        public Toggle TabItemPrefab;
        public TableItem TableItemPrefab;
        public GameObject TableListPrefab;
        public TableItem UserDefineTableItemPrefab;

        public GameObject UserDefineTableListPrefab;

        public GameObject MenuDialogPrefab;
        public GameObject SettingDialogPrefab;
        public GameObject AboutDialogPrefab;
        public GameObject BagDialogPrefab;
        public GameObject UserDefineTablePrefab;
        public PersonalInfoDialogManager PersonalInfoDialogPrefab;
        public CreateTableDialogManager CreateTableDialogPrefab;
        public RMBShopDialogManager RMBShopDialogPrefab;
        public GameObject CheckInDialogPrefab;
        public GameObject ChangeHeadDialogPregab;
        public GameObject ChangeNameDialogPrefab;
        public InviteGiftDialog InviteGiftDialog;

        /// <summary>
        /// Lets SetPageIndex skip moving the page view the first time it finds a tab turned on.
        /// </summary>
        private bool firstLoading = true;

        /// <summary>
        /// Room ID to its tab toggle; SetTabActive uses a room's position among these keys as its
        /// page index.
        /// </summary>
        private Dictionary<int, Toggle> tabMap = new Dictionary<int, Toggle>();
        /// <summary>
        /// Room ID to its list page, which carries the DropRefresh and ScrollRect used by
        /// refreshes.
        /// </summary>
        private Dictionary<int, GameObject> roomMap = new Dictionary<int, GameObject>();
        /// <summary>
        /// Last page number for which the server returned at least one table; it starts at 1 and
        /// feeds BottomRefresh.
        /// </summary>
        private Dictionary<int, short> roomPageMap = new Dictionary<int, short>();
        /// <summary>
        /// Time of the last table request for each room, read and written only by GetTableList
        /// apart from seeding in InitRoomList.
        /// </summary>
        private Dictionary<int, DateTime> lastRequestTimeMap = new Dictionary<int, DateTime>();
        /// <summary>
        /// Per room, table ID to row; allTableMap holds the same rows keyed by table ID alone, so
        /// seat updates need no room lookup.
        /// </summary>
        private Dictionary<int, Dictionary<int, TableItem>> tableMap = new Dictionary<int, Dictionary<int, TableItem>>();
        private Dictionary<int, TableItem> allTableMap = new Dictionary<int, TableItem>();

        /// <summary>
        /// Assigned in Start; the static helpers ShowInviteGift, ChangeName and BuyChangeNameCard
        /// reach their prefabs through it.
        /// </summary>
        public static CanvasHall Instance = null;

        void Awake()
        {
            // Hooked in Awake so that it is already in place when Start's SetTabActive calls
            // pageView.PageChanged; swiping then switches the matching tab.
            pageView.OnPageChanged = SetItemOn;
        }

        // Use this for initialization
        void Start()
        {
            // Rooms must be built first: InitRoomList fills the maps indexed by room ID and makes
            // LocalStorage.LastRoomID name an existing room before RefreshList uses it.
            InitRoomList(DataRuntime.RoomMap);
            InitUserInfo(DataRuntime.UserData);
            InitNotice();

            RefreshList(LocalStorage.LastRoomID);

            BtnInviteGift.SetActive(AppConfig.IsShowInviteGift);

            DataRuntime.AddObserver(this, MessageID.Tables);
            DataRuntime.AddObserver(this, MessageID.JoinGame);
            DataRuntime.AddObserver(this, MessageID.TablesDataUpdate);
            DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
            DataRuntime.AddObserver(this, MessageID.UpdateNickName);
            DataRuntime.AddObserver(this, MessageID.UpdateUserInfo);
            DataRuntime.AddObserver(this, MessageID.UpdateHeadImage);
            DataRuntime.AddObserver(this, MessageID.Notify);
            Instance = this;

            // A non-negative check-in day opens the check-in dialog on entering the hall.
            if (DataRuntime.ContinueCheckInDay >= 0)
            {
                HandleShowCheckInDialog();
            }

            // Being static, the flag keeps this dialog to once per process even when the hall
            // scene is loaded again; it also needs a LoginCount of exactly 1.
            if (!isShowAlphaTestGiftBag && DataRuntime.LoginCount == 1)
            {
                isShowAlphaTestGiftBag = true;
                DialogManager.CreateDialog(Resources.Load<GameObject>("GiftBag/AlphaTestGift"));
            }

            // Called by name; each call still has to pass the per-room throttle in GetTableList.
            InvokeRepeating("RefreshTableDataInterval", TABLE_DATA_REFRESH_INTERVAL, TABLE_DATA_REFRESH_INTERVAL);
        }

        // 打开游戏的分享链接: t=加密的桌子ID 进入桌子, iu=邀请人ID 打开邀请有礼
        void Update()
        {
            string uri = DataRuntime.OpenUri;
            // The table value is everything after the key up to the next & or #; the inviter value
            // must be all digits, which is what lets int.Parse read it below.
            Match table = Regex.Match(uri, "[?&]" + AppConfig.URI_TABLEID_KEY + "=([^&#]+)");
            Match inviter = Regex.Match(uri, "[?&]" + AppConfig.URI_INVITE_USER_ID_KEY + "=([0-9]+)");
            // When both keys are present, the table link takes precedence over the inviter link.
            if (table.Success)
            {
                // The captured value is passed through Utilities.DecryptWithURL and parsed as the
                // table ID; the loading box stays up until a JoinGame message hides it.
                DataRuntime.SendMessage(new JoinGameByShareMessage { _tableId = int.Parse(Utilities.DecryptWithURL(table.Groups[1].Value)), _userId = DataRuntime.UserData._id });
                MessageBoxManager.ShowLoading("加载中");
            }
            else if (inviter.Success)
            {
                ShowInviteGift(int.Parse(inviter.Groups[1].Value));
            }
        }

        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.JoinGame:
                    DoMessage((JoinGameMessage)msg);
                    break;
                case MessageID.Tables:
                    DoMessage((TablesMessage)msg);
                    break;
                case MessageID.TablesDataUpdate:
                    DoMessage((TablesDataUpdateMessage)msg);
                    break;
                // These four profile-related messages all just redraw the header from
                // DataRuntime.UserData.
                case MessageID.UpdateUserInfo:
                case MessageID.UpdateNickName:
                case MessageID.UpdateHeadImage:
                case MessageID.MyPropUpdate:
                    InitUserInfo(DataRuntime.UserData);
                    break;
                case MessageID.Notify:
                    InitNotice();
                    break;
            }
        }

        void DoMessage(NotifyMessage message)
        {
            if (message.MessageType == (byte)NotifyMessage.TYPE.SYSTEM_MSG)
            {
                InitNotice();
            }
        }

        void DoMessage(JoinGameMessage message)
        {
            Debug.LogFormat("Get JoinGameMessage, _userId={0}, _tableId={1}, _chairId={2}", message._userId, message._tableId, message._chairId);

            // Only a join for this user with a real seat (chair ID 0 or higher) moves to the game
            // scene; any JoinGame reply clears the loading box.
            if (DataRuntime.UserData._id == message._userId && message._chairId >= 0)
            {
                SceneController.JoinGame(message._tableId, message._chairId);
                AnalyticCustom.TableItemBtn(message._tableId, "进入成功");            
            }

            MessageBoxManager.HideLoading();
        }

        void DoMessage(TablesMessage message)
        {
            // Replies for rooms that have no page here are ignored.
            if (roomMap.ContainsKey(message._roomId))
            {
                // Stops the pull-to-refresh indicator whatever the reply contains.
                roomMap[message._roomId].GetComponent<DropRefresh>().LoadingComplete();

                // An empty page does not advance roomPageMap: if page 2 is stored and page 3 comes
                // back empty, the value stays 2 and the next bottom pull asks for page 3 again.
                if (message._tables.Count > 0)
                {
                    roomPageMap[message._roomId] = message._pageNumber;
                }

                // Page 1 means a fresh list, so every row of this room is destroyed and removed
                // from both maps before the new tables are added; later pages only append or
                // update.
                if (message._pageNumber == 1)
                {
                    var tables = tableMap[message._roomId];

                    while (tables.Count > 0)
                    {
                        var id = tables.ElementAt(0).Key;
                        // Unity's bool test on the component is false for an already destroyed
                        // object, so Destroy is skipped for it while the map entries are still
                        // removed.
                        if (tables[id])
                        {
                            Destroy(tables[id].gameObject);
                        }
                        tables.Remove(id);
                        allTableMap.Remove(id);
                    }
                }

                AddTables(message._tables);
            }
        }

        void DoMessage(TablesDataUpdateMessage message)
        {
            // Keys are table IDs and values are seat counts; only rows already listed are updated,
            // and unknown IDs are only logged.
            foreach (var pair in message._userCount)
            {
                if (allTableMap.ContainsKey(pair.Key))
                {
                    allTableMap[pair.Key].SitCount = pair.Value;
                }
                else
                {
                    Debug.LogWarning("allTableMap didn't contain tableID: " + pair.Key);
                }
            }
            
        }

        void SetVIP(DateTime dueTime)
        {
            // The user counts as VIP while the due time is later than DataRuntime.ServerTimeNow.
            bool isVip = dueTime > DataRuntime.ServerTimeNow;
            VIP.SetActive(isVip);
            NonVIP.SetActive(!isVip);
        }

        /// <summary>
        /// Target of the repeating timer; it always refreshes page 1 of the current room.
        /// </summary>
        void RefreshTableDataInterval()
        {
            GetTableList(LocalStorage.LastRoomID);
        }

        void GetTableList(int roomID, short page = 1)
        {
            // Example: with the last request at t=0, a pull at t=3 is not over 5 seconds, so
            // nothing is sent and the indicator is closed at once; a pull at t=6 sends the request
            // and moves the stored time to t=6.
            if (DateTime.Now.Subtract(lastRequestTimeMap[roomID]).TotalSeconds > MIN_TABLE_DATA_REFRESH_INTERVAL)
            {
                lastRequestTimeMap[roomID] = DateTime.Now;

                TablesMessage request = new TablesMessage();
                request._pageNumber = page;
                request._pageSize = PAGE_NUM_PER_REQUEST;
                request._roomId = roomID;
                DataRuntime.SendMessage(request);

                Debug.LogFormat("Send TablesMessage, _pageNumber={0}, _pageSize={1}, _roomId={2}", request._pageNumber, request._pageSize, request._roomId);
            }
            else
            {
                roomMap[roomID].GetComponent<DropRefresh>().LoadingComplete();
            }
        }

        void RefreshList(int roomID)
        {
            GetTableList(roomID);

            // The loading indicator only starts when the room has no rows yet, as on its first
            // visit.
            if (tableMap.ContainsKey(roomID) && tableMap[roomID].Count == 0)
            {
                roomMap[roomID].GetComponent<DropRefresh>().BeginLoad();
            }
        }

        void InitNotice()
        {
            NoticeText.text = DataRuntime.CurrentNotice;
        }

        void InitUserInfo(UserData userData)
        {
            NickName.text = userData._nickname;
            // The ###,### format gives an empty string for zero, hence the explicit "0"; 1234567
            // becomes 1,234,567 using the current culture's group separator.
            GoldNum.text = userData._money == 0 ? "0" : userData._money.ToString("###,###");
            DiamondNum.text = userData._diamond == 0 ? "0" : userData._diamond.ToString("###,###");
            if (DataRuntime.PropMap.ContainsKey(userData._headImageIndex))
            {
                LoadImage.LoadTexture(DataRuntime.PropMap[userData._headImageIndex]._icon, HeadImg.gameObject, this);
            }
            else
            {
                Debug.LogWarning("DataRuntime.PropMap didn't contain _headImageIndex=" + userData._headImageIndex);
            }
            SetVIP(userData._vipDueTime);
        }

        void InitRoomList(Dictionary<int, RoomData> roomList)
        {
            int idx = 0;
            // Each room is a page 720 units wide: the content grows by 720 per room and page idx
            // sits at x = idx * 720, so the third room (idx 2) starts at 1440.
            pageView.PageCount = roomList.Count;
            var pageScrollView = pageView.transform.Find("Content").GetComponent<RectTransform>();
            pageScrollView.sizeDelta += new Vector2(roomList.Count * 720, 0); //得到所有 room总的宽度

            foreach (var room in roomList.Values)
            {
                Toggle toggle = Instantiate(TabItemPrefab, TabContent);
                toggle.transform.localScale = Vector3.one;
                toggle.transform.localPosition = Vector3.zero;
                // All tabs share the ToggleGroup on TabContent, so only one can be on at a time.
                toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
                toggle.transform.Find("Label1").GetComponent<Text>().text = room._name;
                toggle.transform.Find("Label2").GetComponent<Text>().text = room._name;

                // Any tab's change re-runs SetPageIndex over all tabs.
                toggle.onValueChanged.AddListener(SetPageIndex);

                // SetItemOn finds a tab by this name, and SetPageIndex turns it back into a page
                // index with Substring(4), which drops the "Item" prefix.
                toggle.name = "Item" + idx;

                GameObject placePrefab = TableListPrefab;
                if (room._type == USER_DEFINE_ROOM_TYPE)
                {
                    placePrefab = UserDefineTableListPrefab;
                }

                GameObject roomPage = Instantiate(placePrefab, PageContent);

                var rectTransform = roomPage.GetComponent<RectTransform>();
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;
                rectTransform.anchoredPosition = new Vector2(idx * 720, 0);
                roomPage.name = "Room" + room._id;

                roomPage.GetComponent<PageScrollItem>().ParentView = pageView;
                roomPage.GetComponent<DropRefresh>().TopCallback = TopRefresh;
                roomPage.GetComponent<DropRefresh>().BottomCallback = BottomRefresh;

                // Each page's create button is told its room and both dialog prefabs, so it can
                // open the dialog that suits the room type.
                var button = roomPage.transform.Find("Viewport").Find("Content").Find("BtnCreate").GetComponent<ButtonCreateTable>();
                button.RoomID = room._id;
                button.CreateTableDialogPrefab = CreateTableDialogPrefab;
                button.UserDefineTableDialogPrefab = UserDefineTablePrefab;

                tabMap[room._id] = toggle;

                roomMap[room._id] = roomPage;

                roomPageMap[room._id] = 1;

                // Seeded MIN_TABLE_DATA_REFRESH_INTERVAL seconds in the past, which puts the room
                // at the edge of the throttle window when its first request is made.
                lastRequestTimeMap[room._id] = DateTime.Now.AddSeconds(-MIN_TABLE_DATA_REFRESH_INTERVAL);

                tableMap[room._id] = new Dictionary<int, TableItem>();

                idx++;
            }
            // A stored room that no longer exists falls back to the first room in roomMap.
            if (!roomMap.ContainsKey(LocalStorage.LastRoomID))
            {
                LocalStorage.LastRoomID = roomMap.ElementAt(0).Key;
            }
            SetTabActive();
        }

        /// <summary>
        /// A pull at the top asks for page 1, which clears and rebuilds the room's rows when it
        /// arrives.
        /// </summary>
        void TopRefresh()
        {
            GetTableList(LocalStorage.LastRoomID);
        }

        void BottomRefresh()
        {
            print("bottom");
            // Asks for the page after the last non-empty one; e.g. once page 2 has returned
            // tables, this requests page 3.
            GetTableList(LocalStorage.LastRoomID, (short)(roomPageMap[LocalStorage.LastRoomID] + 1));
        }

        void AddTables(List<TableData> tableList)
        {
            foreach (var table in tableList)
            {
                // Tables that name a room with no page are logged and dropped.
                if (!roomMap.ContainsKey(table._roomId))
                {
                    Debug.LogWarningFormat("A wrong type, tableID={0}, roomID={1}", table._id, table._roomId);
                    continue;
                }

                // Tables already listed are refreshed in place, so overlapping pages never
                // duplicate a row.
                if (allTableMap.ContainsKey(table._id))
                {
                    SetTableItem(allTableMap[table._id], table);
                    continue;
                }

                var tableItem = CreateTableItem(table);

                tableMap[tableItem.RoomID][tableItem.ID] = tableItem;
                allTableMap[tableItem.ID] = tableItem;
            }
        }

        #region 标签相关

        void SetTabActive()
        {
            if (tabMap.ContainsKey(LocalStorage.LastRoomID))
            {
                ChangeTab(tabMap[LocalStorage.LastRoomID], true);

                // i is the room's position among tabMap's keys and serves as the page index: the
                // pages scroll to -i*720 and the tab strip to -(i*240 - 480), clamped at 0, so i =
                // 3 moves the strip 240 left while i of 0 to 2 leaves it at 0.
                for (int i = 0; i < tabMap.Count; i++)
                {
                    if (tabMap.Keys.ElementAt(i) == LocalStorage.LastRoomID)
                    {
                        pageView.GetComponent<ScrollRect>().content.anchoredPosition = -new Vector3(i * 720, 0);
                        TabContent.GetComponent<RectTransform>().anchoredPosition = -new Vector3(Math.Max(i * 240 - 480, 0), 0);
                        pageView.PageChanged(i);
                        break;
                    }
                }
            }
            else
            {
                // Without a matching tab, the first tab is switched on and its room is stored as
                // the current one.
                ChangeTab(tabMap.First().Value, true);

                LocalStorage.LastRoomID = tabMap.First().Key;
            }
        }

        /// <summary>
        /// Called by the page view when a swipe lands on page _index; it turns on the tab named
        /// Item plus that index.
        /// </summary>
        void SetItemOn(int _index)
        {
            var tab = TabContent.Find(string.Format("Item{0}", _index)).GetComponent<Toggle>();
            ChangeTab(tab, true);
        }

        /// <summary>
        /// Runs on every tab change: the tab that is on moves the page view to its index (except
        /// the first time), and every tab is passed to ChangeTab with its current state.
        /// </summary>
        void SetPageIndex(bool arg = true)
        {
            foreach (var tab in tabMap.Values)
            {
                if (tab.isOn)
                {
                    if (!firstLoading)
                    {
                        pageView.PageChanged(int.Parse(tab.name.Substring(4)));
                    }

                    firstLoading = false;
                }
                ChangeTab(tab, tab.isOn);
            }
        }

        /// <summary>
        /// Turning a tab on makes its room current and refreshes that room's tables; if the room
        /// was already current, its list also scrolls back to the top.
        /// </summary>
        void ChangeTab(Toggle toggle, bool isOn)
        {
            if (isOn)
            {
                var index = -1;
                foreach (var pair in tabMap)
                {
                    if (toggle == pair.Value)
                    {
                        index = pair.Key;
                        if (index == LocalStorage.LastRoomID)
                        {
                            roomMap[index].GetComponent<ScrollRect>().content.anchoredPosition = new Vector2(0, 0);
                        }
                        LocalStorage.LastRoomID = index;
                    }
                }
                RefreshList(LocalStorage.LastRoomID);
            }

            // Setting isOn raises onValueChanged when the value changes, and that calls
            // SetPageIndex again.
            toggle.isOn = isOn;
            // Label1 is shown while the tab is off and Label2 while it is on.
            toggle.transform.Find("Label1").gameObject.SetActive(!isOn);
            toggle.transform.Find("Label2").gameObject.SetActive(isOn);
        }

        #endregion

        #region 房间相关

        TableItem CreateTableItem(TableData tableData)
        {
            var prefab = TableItemPrefab;

            // User-defined rooms use their own row prefab, as their list pages do in InitRoomList.
            bool isUserDefine = DataRuntime.RoomMap[tableData._roomId]._type == USER_DEFINE_ROOM_TYPE;

            if (isUserDefine)
            {
                prefab = UserDefineTableItemPrefab;
            }

            // Rows go into the room page's Viewport/Content, the same container that holds
            // BtnCreate.
            TableItem tableItem = Instantiate(prefab, roomMap[tableData._roomId].transform.Find("Viewport").Find("Content"));
            SetTableItem(tableItem, tableData);

            return tableItem;
        }

        void SetTableItem(TableItem tableItem, TableData tableData)
        {
            // WerewolfConfig reads the table's _config; only its UserCount is used here, as the
            // seat limit shown on the row.
            var config = new WerewolfConfig(tableData._config);

            tableItem.MaxUserCount = config.UserCount;

            tableItem.SitCount = tableData._sitCount;

            // _stage counts 200 per round: a remainder under 100 is night and 100 to 199 is day,
            // and _stage / 200 + 1 is the round number; e.g. 250 gives round 2 at night, while 0
            // means not started and shows the ready text.
            bool isNight = tableData._stage % 200 < 100;
            bool isBegan = tableData._stage != 0;
            tableItem.Stage.text = isBegan ? string.Concat("第", (tableData._stage / 200 + 1).ToString(), "个", isNight ? "晚上" : "白天") : "准备开始";

            if (!isBegan)
            {
                tableItem.TableStatus = TableItem.Status.Ready;
            }
            else
            {
                tableItem.TableStatus = isNight ? TableItem.Status.Night : TableItem.Status.Day;
            }

            tableItem.ID = tableData._id;
            tableItem.RoomID = tableData._roomId;
            tableItem.Password = tableData._password;
        }

        #endregion

        #region 弹框函数

        public void HandleShowInviteGift()
        {
            DialogManager.CreateDialog(InviteGiftDialog);
        }

        /// <summary>
        /// Static so that link handling in Update can call it; the invite dialog opens with the
        /// inviter's ID already filled in.
        /// </summary>
        public static void ShowInviteGift(int inviteUid)
        {
            var inviteGiftDialog = DialogManager.CreateDialog(Instance.InviteGiftDialog);

            inviteGiftDialog.SetFriendID(inviteUid.ToString());
        }

        public void HandleShowMenu()
        {
            DialogManager.CreateDialog(MenuDialogPrefab);
        }

        public void HandleShowShopDialog()
        {
            DialogManager.CreateDialog(ShopDialog);

            AnalyticCustom.HallBtnClick("普通商城");
        }

        public void HandleShowPurchaseDialog()
        {
            DialogManager.CreateDialog(RMBShopDialogPrefab);

            AnalyticCustom.HallBtnClick("钻石商城");
        }

        public void HandleShowAboutDialog()
        {
            DialogManager.CreateDialog(AboutDialogPrefab);

            AnalyticCustom.HallBtnClick("关于");
        }

        public void HandleShowBagDialog()
        {
            DialogManager.CreateDialog(BagDialogPrefab);

            AnalyticCustom.HallBtnClick("背包");
        }

        public void HandleShowSettingDialog()
        {
            DialogManager.CreateDialog(SettingDialogPrefab);

            AnalyticCustom.HallBtnClick("设置");
        }

        public void HandleShowCheckInDialog()
        {
            DialogManager.CreateDialog(CheckInDialogPrefab);

            AnalyticCustom.HallBtnClick("签到");

        }

        public void ShowChangeHeadDialog()
        {
            DialogManager.CreateDialog(ChangeHeadDialogPregab);

            AnalyticCustom.HallBtnClick("头像");
        }

        public void HandleShowHelpDialog()
        {
        }

        public void HandleShowPersonalInfoDialog()
        {
            PersonalInfoDialogManager dialog = DialogManager.CreateDialog(PersonalInfoDialogPrefab);
            // Opens the personal-info dialog for the local user.
            dialog.UserID = DataRuntime.UserData._id;

            AnalyticCustom.HallBtnClick("个人");
        }

        public void HandleCreateRoom()
        {
            print(1);
        }

        public void HandleChangeName()
        {
            ChangeName();

            AnalyticCustom.HallBtnClick("改名");
        }

        /// <summary>
        /// ID 201 is looked up both in MyBagMap and in GoodsMap. With at least one in the bag, the
        /// dialog opens directly; otherwise a confirm box offers to buy it only if
        /// ShopManager.IsMoneyEnough allows its price, and nothing is shown when it does not.
        /// </summary>
        public static void ChangeName()
        {
            if (DataRuntime.MyBagMap.ContainsKey(201) && DataRuntime.MyBagMap[201] > 0)
            {
                DialogManager.CreateDialog(Instance.ChangeNameDialogPrefab);
            }
            else
            {
                var card1 = DataRuntime.GoodsMap[201];
                if (ShopManager.IsMoneyEnough(card1._priceType, card1._price))
                {
                    AnalyticCustom.QuickBuy(201, "触发");

                    // A price type of 2 gets the first currency label, and any other type gets the
                    // second.
                    MessageBoxManager.ShowMessageDialog(string.Format("您没有改名卡, 是否花费<color=red>{0}{1}</color>购买改名卡", card1._price, card1._priceType == 2 ? "金币" : "钻石"), BuyChangeNameCard, "确定", false);
                }
            }
        }

        /// <summary>
        /// Sends a purchase of one unit of goods 201 and opens the dialog at once, without waiting
        /// for a reply to the purchase.
        /// </summary>
        static void BuyChangeNameCard()
        {
            AnalyticCustom.QuickBuy(201, "确认购买");

            GoodsBuyMessage request = new GoodsBuyMessage();
            request._count = 1;
            request._goodsId = 201;
            DataRuntime.SendMessage(request);

            Debug.LogFormat("Send GoodsBuyMessage, _count={0}, _goodsId={1}", request._count, request._goodsId);

            DialogManager.CreateDialog(Instance.ChangeNameDialogPrefab);
        }

        #endregion

    }
}
