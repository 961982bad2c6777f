/*
 * Hall dialogs and their list rows. Each one reads cached tables in DataRuntime (PropMap,
 * MyBagMap, UserDataMap and others), clones an inactive template per row, and sends requests with
 * DataRuntime.SendMessage. Dialogs that need live data register with DataRuntime.AddObserver in
 * Start. They rebuild their rows in OnMessage when a reply with the matching ID arrives. Rows
 * handle their own clicks, either sending a message or opening another dialog, and managers set
 * each row's properties right after Instantiate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Client.Mono.Widget;
using Game.Client.Mono.PlatformSpecific;

namespace Game.Client.Mono.Hall
{
    /// <summary>
    /// The PropNumber setter keeps the "X" count label in step with the stored value, so set the
    /// count only through it.
    /// </summary>
    class BagPropItem : MonoBehaviour
    {
        public int PropID { get; set; }

        public Image PropImage;
        public Text Name;
        public Text Description;
        public Text PropNum;

        private int propNumber;
        public int PropNumber
        {
            get { return propNumber; }
            set
            {
                PropNum.text = "X" + value;
                propNumber = value;
            }
        }

        /// <summary>
        /// The change-name card opens the rename flow instead of being used here. Any other prop
        /// asks for confirmation, and UseCallback then sends a use request for exactly one unit.
        /// </summary>
        public void HandleUse()
        {
            if (PropID == AppConfig.CHANGE_NAME_CARD_PROP_ID)
            {   //改名卡
                CanvasHall.ChangeName();
            }
            else
            {
                MessageBoxManager.ShowMessageDialog("确定使用" + Name.text,
                    UseCallback, "使用");
            }
        }

        private void UseCallback()
        {
            MyPropUseMessage _message = new MyPropUseMessage();
            _message._propId = PropID;
            _message._count = 1;
            DataRuntime.SendMessage(_message);
            Debug.LogFormat("Send MyPropUseMessage. _propId={0}, _count={1}", _message._propId, _message._count);
        }
    }


    /// <summary>
    /// Lists the head props the player owns and marks the one in use.
    /// </summary>
    public class ChangeHeadDialogManager : DialogBase
    {
        public HeadItem ItemTemplate;   //复制消息对象的模板
        public Transform HeadContent;    //需要复制信念框到Content下

        private Dictionary<int, HeadItem> headMap = new Dictionary<int, HeadItem>();

        private void Start()
        {
            base.Start();
            ItemTemplate.gameObject.SetActive(false);
            Init();
            DataRuntime.AddObserver(this, MessageID.UpdateHeadImage);
        }

        private void OnMessage(IMessage msg)
        {
            MessageID messageID = (MessageID)msg._header._id;
            switch (messageID)
            {
                case MessageID.UpdateHeadImage:  //更换头像有回调
                    Init();
                    break;
            }
        }

        /// <summary>
        /// Takes PropMap keys whose _type is 4 and updates a row for each one that has a MyBagMap
        /// entry, whatever its count. This runs again on every UpdateHeadImage reply to move the
        /// current marker.
        /// </summary>
        private void Init()
        {
            int[] allHead = DataRuntime.PropMap.Where(x => x.Value._type == 4).Select(x => x.Key).ToArray();
            foreach (int propID in DataRuntime.MyBagMap.Keys)
            {
                if (allHead.Contains(propID))
                {
                    UpdateHead(propID);
                }
            }
        }

        /// <summary>
        /// A cached row is reused, so each icon loads once per prop. IsCurrent is refreshed on both
        /// paths by comparing against the user's _headImageIndex.
        /// </summary>
        private void UpdateHead(int propID)
        {
            HeadItem headItem = null;
            if (headMap.ContainsKey(propID))
            {
                headItem = headMap[propID];
            }
            else
            {
                //没有就创建,但是不删除
                headItem = Instantiate(ItemTemplate, HeadContent);
                headItem.gameObject.SetActive(true);
                headItem.HeadIndex = propID;
                LoadImage.LoadTexture(
                        DataRuntime.PropMap[propID]._icon,
                        headItem.HeadImg.gameObject,
                        this);
                headMap[propID] = headItem;
            }

            headItem.IsCurrent = propID == DataRuntime.UserData._headImageIndex;
        }
    }

    class ChangeNameDialogManager : DialogBase
    {
        public InputField NewName;
        public Text CardNum;
        private void Start()
        {
            base.Start();
            ShowCardNum();
            DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
        }

        private void OnMessage(IMessage msg)
        {
            if ((MessageID)msg._header._id == MessageID.MyPropUpdate)  //买的改名卡到了
            {
                ShowCardNum();
            }
        }

        /// <summary>
        /// If the bag has no card entry, the label keeps whatever text it already had.
        /// </summary>
        private void ShowCardNum()
        {
            if (DataRuntime.MyBagMap.ContainsKey(AppConfig.CHANGE_NAME_CARD_PROP_ID))
            {
                CardNum.text = "X " + DataRuntime.MyBagMap[AppConfig.CHANGE_NAME_CARD_PROP_ID];
            }
        }

        /// <summary>
        /// When the measured length goes over MAX_NICKNAME_SIZE, only the last character is dropped
        /// per call. A paste far over the limit therefore shrinks by one character per change
        /// event.
        /// </summary>
        public void HandleValueChange()
        {
            var currentCharNumber = Utilities.CalculateCharLength(NewName.text);
            if (currentCharNumber > AppConfig.MAX_NICKNAME_SIZE) //英文为单位 一个中文为2一个单位
            {
                NewName.text = NewName.text.Substring(0, NewName.text.Length - 1);
            }
        }

        /// <summary>
        /// Blank or whitespace-only names get a toast. Otherwise the trimmed name is sent and the
        /// dialog closes at once, without waiting for a reply.
        /// </summary>
        public void HandleConfirm()
        {
            if (string.IsNullOrEmpty(NewName.text.Trim()))
            {
                MessageBoxManager.Toast("昵称不能为空");
                return;
            }
            UpdateNickNameMessage _message = new UpdateNickNameMessage();
            _message._userId = DataRuntime.UserData._id;
            _message._newNickName = NewName.text.Trim();
            DataRuntime.SendMessage(_message);
            Debug.LogFormat("Send UpdateNickNameMessage, newNickName={0}", _message._newNickName);
            Close();
        }
    }

    class ChangeSkinDialogManager : DialogBase
    {
        public RectTransform Content;
        public GameObject ItemTemplate;
        public ShopDialogManager ShopDialogPrefab;

        /// <summary>
        /// Built from a shader in Start and destroyed in OnDestroy, because a Material created at
        /// runtime is not released along with the dialog.
        /// </summary>
        private Material greyMaterial;       //灰化时使用的材料
        private List<PropData> mySkin = new List<PropData>();
        private List<PropData> unGettingSkin = new List<PropData>();

        private void Start()
        {
            base.Start();
            greyMaterial = new Material(Resources.Load<Shader>("Shader/UIMaskImageGray"));
            ItemTemplate.SetActive(false);
            AddList();
            DrawList();
        }

        private void OnDestroy()
        {
            Destroy(greyMaterial);
        }

        /// <summary>
        /// Splits props whose _type is 5 into owned (bag count above 0) and not owned. A bag entry
        /// of 0 counts as not owned.
        /// </summary>
        private void AddList()
        {
            var skinList = DataRuntime.PropMap.Where(x => x.Value._type == 5).ToList();
            foreach (var item in skinList)
            {
                if (DataRuntime.MyBagMap.ContainsKey(item.Key) && DataRuntime.MyBagMap[item.Key] > 0)
                {
                    mySkin.Add(item.Value);
                }
                else
                {
                    unGettingSkin.Add(item.Value);
                }
            }
        }

        /// <summary>
        /// Rows are added in order: owned skins, then greyed unowned skins, then one default row
        /// that gets no propID.
        /// </summary>
        private void DrawList()
        {
            //我拥有的
            foreach (var prop in mySkin)
            {
                CreateItem(prop._animation, true, prop._id);
            }
            //我未拥有的
            foreach (var prop in unGettingSkin)
            {
                CreateItem(prop._animation, false, prop._id);
            }
            //初始化皮肤
            CreateItem("Skin/SkinWidthBg/ui_langren_grpfta0.png", true);  //目前没有设定具体皮肤ID对应什么图片
        }

        /// <summary>
        /// Unowned rows get the grey material. Only rows with a propID get a SkinItem holding the
        /// ID, the owned state and this manager, so the default row gets none.
        /// </summary>
        private void CreateItem(string icon, bool hasGetting, int? propID = null)
        {
            var itemObj = Instantiate(ItemTemplate, Content);
            itemObj.SetActive(true);
            LoadImage.LoadTexture(icon, itemObj, this);
            if (!hasGetting)
            {
                itemObj.GetComponent<Image>().material = greyMaterial;
            }
            if (propID.HasValue)
            {
                var item = itemObj.AddComponent<SkinItem>();
                item.PropID = propID.Value;
                item.HasGetting = hasGetting;
                item.manager = this;
            }
        }
    }

    class CheckInDialogManager : DialogBase        //签到弹框管理
    {
        private int todayNum;    //今天是第几天签到(不考虑ContinueCheckInDay是负数,即当天签到后的情况)
        private bool isCheckInToday;     //今天是否已经签到了

        public Transform[] DayItem;

        private void Start()
        {
            base.Start();
            // A negative ContinueCheckInDay means today is already signed and holds today's count.
            // For example, 3 gives day 4, and -4 also gives day 4.
            todayNum = (DataRuntime.ContinueCheckInDay >= 0) ?
                DataRuntime.ContinueCheckInDay + 1 :
                Math.Abs(DataRuntime.ContinueCheckInDay);
            InitDayItem();
            DataRuntime.AddObserver(this, MessageID.Sign);
        }

        /// <summary>
        /// A Sign reply with negative _continueDays counts as success, which matches the
        /// negative-means-signed rule in InitDayItem. The rows are redrawn and the loading from
        /// HandleCheckIn is hidden either way.
        /// </summary>
        private void OnMessage(IMessage msg)
        {
            MessageID messageID = (MessageID)msg._header._id;
            switch (messageID)
            {
                case MessageID.Sign:
                    InitDayItem();
                    MessageBoxManager.HideLoading();
                    SignMessage signMessage = (SignMessage)msg;
                    if (signMessage._continueDays < 0)
                    {
                        Close();
                        MessageBoxManager.ShowMessageDialog("签到成功");
                        AnalyticCustom.CheckIn(todayNum, "成功签到");
                    }
                    else
                    {
                        MessageBoxManager.ShowMessageDialog("签到失败");
                    }
                    break;
            }
        }

        /// <summary>
        /// x is the 1-based day of each row in DayItem order. Today's marker needs x == todayNum.
        /// Check marks show for earlier days, and for today once it is signed. For example, with
        /// todayNum 4 and not yet signed, days 1-3 get marks and day 4 gets only the today marker.
        /// </summary>
        private void InitDayItem()
        {
            int x = 1;
            isCheckInToday = DataRuntime.ContinueCheckInDay < 0;    //当连续签到天数小于0,即签到了
            foreach (var item in DayItem)
            {
                item.Find("Today").gameObject.SetActive(x == todayNum);
                bool flag = (x < todayNum || (x == todayNum && isCheckInToday));
                item.Find("HasCheck").gameObject.SetActive(flag);
                item.Find("Check").gameObject.SetActive(flag);
                string icon = string.Empty;
                string name = string.Empty;
                // Day x shows the first entry of CheckedInPrize[x - 1], keyed by prop ID with the
                // amount as its value. Key -1 is shown as gold. Missing data leaves the icon and
                // name empty and logs a warning.
                if (DataRuntime.CheckedInPrize.Count > x - 1)
                {
                    var one = DataRuntime.CheckedInPrize[x - 1];
                    if (one.Count > 0)
                    {
                        int propID = one.ElementAt(0).Key;
                        if (DataRuntime.PropMap.ContainsKey(propID))
                        {
                            PropData tmp = DataRuntime.PropMap[propID];
                            icon = tmp._icon;
                            name = one.ElementAt(0).Value + tmp._name;
                        }
                        else if (propID == -1)  //增加可能性 金币
                        {
                            icon = "Icon/ui_langren_jsyx7.png"; //定义金币图片
                            name = one.ElementAt(0).Value + "金币";
                        }
                        else
                        {
                            Debug.LogWarning("PropMap didn't contain propID=" + propID);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("prize count<1");
                    }
                }
                else
                {
                    Debug.LogWarning("CheckedInPrize count<" + (x - 1));
                }

                LoadImage.LoadTexture(icon, item.Find("PropIcon").gameObject, this);
                item.Find("GiftName").GetComponent<Text>().text = name;
                ++x;
            }
        }

        /// <summary>
        /// Only today's row sends, and only before signing; taps on other days are ignored. The
        /// loading stays up until the Sign reply arrives.
        /// </summary>
        public void HandleCheckIn(int dayNum)
        {
            if (dayNum == todayNum && !isCheckInToday)
            {
                SignMessage _message = new SignMessage();
                DataRuntime.SendMessage(_message);
                MessageBoxManager.ShowLoading("签到中");
                AnalyticCustom.CheckIn(todayNum, "签到点击");
            }
        }
    }

    public class CreateTableDialogManager : DialogBase
    {
        public TableCreateItem ItemTemplate;
        public RectTransform Dialog;
        public Transform ItemList;

        /// <summary>
        /// Must be set before Start runs, because Start reads RoomMap[RoomID].
        /// </summary>
        public int RoomID { get; set; }

        /// <summary>
        /// Dialog heights, indexed by the table type count minus 2 and clamped to 0-2.
        /// </summary>
        private int[] height = new int[] { 600, 850, 1100 };

        private void Start()
        {
            base.Start();
            ItemTemplate.gameObject.SetActive(false);
            // At most four types are shown. One or two types give 600, three give 850 and four
            // give 1100.
            var tableTypes = DataRuntime.RoomMap[RoomID]._tableTypes.Take(4).ToList();
            Dialog.sizeDelta = new Vector2(Dialog.sizeDelta.x, height[Mathf.Clamp(tableTypes.Count - 2, 0, 2)]);
            InitItemList(tableTypes);
        }

        private void InitItemList(List<TableTypeData> tableTypes)
        {
            foreach (var type in tableTypes)
            {
                AddItem(type._id, type._icon);
            }
        }

        private void AddItem(int tableType, string url)
        {
            var item = Instantiate(ItemTemplate, ItemList);
            item.gameObject.SetActive(true);
            item.RoomID = RoomID;
            item.TableType = tableType;
            LoadImage.LoadTexture(url, item.gameObject, this);
        }
    }


    class FansDialogManager : DialogBase
    {
        /// <summary>
        /// Rows asked for per page. Pages are 1-based, because currentPageNo starts at 0 and each
        /// request asks for currentPageNo + 1.
        /// </summary>
        private const byte PAGE_SIZE = 20;
        public GameObject FansItemTemplate;  //预制体
        public DropRefresh Drop;   //刷新脚本
        private short currentPageNo;   //当前的页码
        private Dictionary<int, GameObject> itemMap = new Dictionary<int, GameObject>();

        void Start()
        {
            base.Start();
            FansItemTemplate.SetActive(false);
            GetFans();
            DataRuntime.AddObserver(this, MessageID.UserFansInfo);
            // Reaching the bottom of the list asks for the next page through the same GetFans.
            Drop.BottomCallback = GetFans;
        }

        private void OnMessage(IMessage msg)
        {
            MessageID messageID = (MessageID)msg._header._id;
            switch (messageID)
            {
                case MessageID.UserFansInfo:
                    DoMessage((UserFansInfoMessage)msg);
                    Drop.LoadingComplete();
                    break;
            }
        }

        private void DoMessage(UserFansInfoMessage message)
        {
            // The counter follows the page number in the reply, so the next GetFans asks for the
            // page after the one received.
            currentPageNo = message._pageNo;
            foreach (var userId in message._usersId)
            {
                AddItem(userId._id);
            }
        }

        //发送查询粉丝列表
        private void GetFans()
        {
            //如果不发送查询消息，就不能完成取出已有的朋友
            UserFansInfoMessage getFansMsg = new UserFansInfoMessage();
            getFansMsg._pageSize = PAGE_SIZE;
            getFansMsg._pageNo = (short)(currentPageNo + 1);
            DataRuntime.SendMessage(getFansMsg);
            Debug.LogFormat("Send UserFansInfoMessage, _pageSize={0}, _pageNo={1}", getFansMsg._pageSize, getFansMsg._pageNo);
        }

        //增加预制体

        private void AddItem(int userID)
        {
            // Returns early only when both a row and cached user data exist. Past this point,
            // UserDataMap must hold the user for the indexer below.
            if (itemMap.ContainsKey(userID) && DataRuntime.UserDataMap.ContainsKey(userID))
            {
                return;
            }
            UserData userData = DataRuntime.UserDataMap[userID];
            // Clones into the template's parent, so new rows sit beside the hidden template.
            FansItem item = Instantiate(FansItemTemplate, FansItemTemplate.transform.parent).GetComponent<FansItem>();
            item.NickName.text = userData._nickname;
            item.Distance.text = Utilities.CalculateDistance(userData._longitude, userData._latitude);
            item.Sign.text = "ID:" + userData._id;
            //先激活对象
            item.gameObject.SetActive(true);
            item.UserID = userData._id;
            //头像 
            if (DataRuntime.PropMap.ContainsKey(userData._headImageIndex))
            {
                LoadImage.LoadTexture(
                    DataRuntime.PropMap[userData._headImageIndex]._icon,
                    item.Head.gameObject,
                    this);
            }
            else
            {
                Debug.LogWarning("DataRuntime.PropMap didn't contain _headImageIndex=" + userData._headImageIndex);
            }
            itemMap.Add(userData._id, item.gameObject);
        }
    }

    class FansItem : MonoBehaviour, IPointerClickHandler
    {
        public Text NickName;
        public Text Sign;
        public Image Head;
        public Text Distance;

        public int UserID { get; set; }

        /// <summary>
        /// Opens the shared personal info prefab from CanvasHall and passes it this row's user ID.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            var dialogManager = DialogManager.CreateDialog<PersonalInfoDialogManager>(CanvasHall.Instance.PersonalInfoDialogPrefab);
            dialogManager.UserID = UserID;
        }
    }

    public class FeedbackDialogManager : DialogBase     //反馈的管理器
    {
        public InputField FeedbackInput;
        public GameObject NonFeedback;
        public Text FeedbackContent;
        public ScrollRect Scroll;

        private void Start()
        {
            base.Start();
            // If there is local history, asks the server with the id of the last stored feedback.
            // The view is drawn after a short delay, and again on each Feedback reply.
            var feedbacks = LocalStorage.GetHistoryFeedback(true);
            if (feedbacks.Count > 0)
            {
                FeedbackMessage _getFeedbackMessage = new FeedbackMessage();
                _getFeedbackMessage._feedbackId = feedbacks.Last().id;
                _getFeedbackMessage._userId = DataRuntime.UserData._id;
                DataRuntime.SendMessage(_getFeedbackMessage);
                Debug.LogFormat("Send FeedbackMessage. _feedbackId={0}", _getFeedbackMessage._feedbackId);
            }
            StartCoroutine(SetContentCoroutine());
            DataRuntime.AddObserver(this, MessageID.Feedback);
        }

        private void OnMessage(IMessage message)
        {
            if (message._header._id == (ushort)MessageID.Feedback)
            {
                SetContent();
            }
        }

        /// <summary>
        /// Waits one frame's duration in seconds before the first draw.
        /// </summary>
        System.Collections.IEnumerator SetContentCoroutine()
        {
            yield return new WaitForSeconds(Time.deltaTime);
            SetContent();
        }

        void SetContent()
        {
            var feedbacks = LocalStorage.GetHistoryFeedback(true);
            if (feedbacks.Count == 0)
            {
                NonFeedback.SetActive(true);
            }
            else
            {
                NonFeedback.SetActive(false);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (var oneFeedback in feedbacks)
                {
                    builder.Append("<color='#7c0309'>" + (oneFeedback.IsMine ? "反馈内容" : "回复") + "：</color>\n");
                    builder.Append("<color='#5f5051'>" + oneFeedback.Content + "</color>\n");
                }
                // Removes the final newline. The history is non-empty on this branch, so the
                // builder holds at least one entry.
                builder.Remove(builder.Length - 1, 1);    //去掉末尾的"\n"
                FeedbackContent.text = builder.ToString();
                StartCoroutine(ScrollToBottom());
            }
        }

        /// <summary>
        /// Waits for the end of the frame so the new text is laid out first. A vertical normalized
        /// position of 0 is the bottom of the ScrollRect.
        /// </summary>
        System.Collections.IEnumerator ScrollToBottom()
        {
            yield return new WaitForEndOfFrame();
            Scroll.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Text under 10 characters only gets a toast. Otherwise one entry stamped with local time
        /// is sent and the input is cleared. The view redraws only when a Feedback reply arrives.
        /// </summary>
        public void HandleSend()
        {
            if (FeedbackInput.text.Length < 10)
            {
                MessageBoxManager.Toast("至少输入10个字符");
            }
            else
            {
                FeedbackMessage _message = new FeedbackMessage();
                _message._userId = DataRuntime.UserData._id;
                _message._data = new List<FeedbackData>()
                {
                    new FeedbackData()
                    {
                        _content = FeedbackInput.text,
                        _time = DateTime.Now
                    }
                };
                DataRuntime.SendMessage(_message);
                Debug.LogFormat("Send FeedbackMessage. content={0}", FeedbackInput.text);
                FeedbackInput.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// IsCurrent only toggles the Current marker. A click asks the server to switch the user's head
    /// to HeadIndex, and the list refreshes from the UpdateHeadImage reply.
    /// </summary>
    public class HeadItem : MonoBehaviour, IPointerClickHandler
    {
        public GameObject Current;
        public int HeadIndex { get; set; }
        public Image HeadImg;

        public bool IsCurrent { set { Current.SetActive(value); } }

        public void OnPointerClick(PointerEventData eventData)
        {
            UpdateHeadImageMessage _message = new UpdateHeadImageMessage();
            _message._userId = DataRuntime.UserData._id;
            _message._newPropId = HeadIndex;
            DataRuntime.SendMessage(_message);
            Debug.LogFormat("Send UpdateHeadImageMessage, _userId={0}, _newPropId={1}", _message._userId, _message._newPropId);
        }
    }
}
