/*
 * Represents one table in the hall list. Start fills it from DataRuntime. User-defined rooms (room
 * type 0) get role icons parsed from the table config, a lock icon when a password is set, and a
 * shortened name; other rooms show the numeric ID. On a click, user-defined rooms first pass VIP
 * and client-version checks, then any table may show a password prompt, and the flow ends in
 * EnterTable sending a JoinGameMessage. isTooOld is set while the role icons are built and read on
 * click.
 */
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Werewolf;

namespace Game.Client.Mono.Hall
{
    public class TableItem : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// 桌子密码
        /// </summary>
        public string Password { get; set; }

        public int RoomID { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// 已坐下数
        /// </summary>
        private int sitCount;
        public int SitCount
        {
            get
            {
                return sitCount;
            }
            set
            {
                sitCount = value;
                // Uses MaxUserCount as it stands at this moment, so MaxUserCount must be set
                // first: 5 seated out of 12 shows "5/12".
                PeopelNum.text = sitCount + "/" + MaxUserCount;
            }
        }

        public int MaxUserCount { get; set; }

        /// <summary>
        /// 下面是初始化数据
        /// </summary>
        public Text PeopelNum;
        public Text TableID;
        public Text Stage;

        public GameObject[] Background;
        public GameObject Corner;
        /// <summary>
        /// 房间加锁标识
        /// </summary>
        public GameObject Lock;

        public Transform RoleList;

        /// <summary>
        /// 是否自建房
        /// </summary>
        bool isUserDefineRoom;

        /// <summary>
        /// 用户需要升级
        /// </summary>
        bool isTooOld;

        public enum Status
        {
            /// <summary>
            /// 游戏未开始
            /// </summary>
            Ready,
            /// <summary>
            /// 夜晚
            /// </summary>
            Night,
            /// <summary>
            /// 白天
            /// </summary>
            Day
        }
        private Status tableStatus;
        public Status TableStatus
        {
            get
            {
                return tableStatus;
            }
            set
            {
                tableStatus = value;
                // Background entries follow the enum order Ready 0, Night 1, Day 2, and only the
                // matching one is activated.
                for (int i = 0; i < Background.Length; i++)
                {
                    Background[i].SetActive(i == (int)value);
                }
            }
        }

        void Start()
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            isUserDefineRoom = DataRuntime.RoomMap[RoomID]._type == 0;
            if (isUserDefineRoom)
            {
                InitRoleList();
                Lock.SetActive(!string.IsNullOrEmpty(Password));
                var name = DataRuntime.tableMap[ID]._name;
                // Names longer than five characters keep their first four plus "..", e.g.
                // "ABCDEFG" becomes "ABCD.."; a five-character name is shown whole.
                TableID.text = name.Length > 5 ? name.Substring(0, 4) + ".." : name;
            }
            else
            {
                TableID.text = ID.ToString();
            }
        }

        void InitRoleList()
        {
            TableData data = DataRuntime.tableMap[ID];
            // Villagers and werewolves are added with their counts shown as corner badges; every
            // other role gets num 0 and so no badge.
            WerewolfConfig config = new WerewolfConfig(data._config);
            AddRole(Role.Villager, config.VillagerCount);
            AddRole(Role.Werewolf, config.WerewolfCount);
            foreach (var role in config.Roles)
            {
                AddRole(role);
            }
        }

        void AddRole(Role role, int num = 0)
        {
            var assetsName = AppConfig.GetRoleAssetsName((byte)role);

            //判断该客户端有没有该角色
            if (role >= Role.End)
            {
                //游戏地址为空即为发行版本 发行版本需要强行屏蔽新角色
                if (string.IsNullOrEmpty(AppConfig.DownloadUrl))
                {
                    // Destroy takes effect at the end of the frame, so the remaining AddRole calls
                    // from InitRoleList still run before the item disappears.
                    Destroy(gameObject);
                    return;
                }

                //本地版本较低 预览模式
                isTooOld = true;
            }

            // 连接图标
            var go = new GameObject(assetsName);
            // The icon is still created for a role this client does not know; its sprite is loaded
            // from Card/Small by the role's assets name.
            go.transform.SetParent(RoleList);

            var rect = go.AddComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;

            var image = go.AddComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Card/Small/" + assetsName);

            if (num != 0)
            {
                // The badge is cloned from the Corner template and activated explicitly, because
                // the clone keeps the template's active state; it is pinned to the icon's
                // top-right corner at 23 by 23 units.
                var cornerGo = Instantiate(Corner, go.transform);
                cornerGo.transform.Find("Text").GetComponent<Text>().text = num.ToString();
                var cornerRect = cornerGo.GetComponent<RectTransform>();
                cornerRect.anchorMax = new Vector2(1, 1);
                cornerRect.anchorMin = new Vector2(1, 1);
                cornerRect.pivot = new Vector2(0.5f, 0.5f);
                cornerRect.localPosition = Vector3.zero;
                cornerRect.anchoredPosition = Vector2.zero;
                cornerRect.localScale = Vector3.one;
                cornerRect.sizeDelta = new Vector2(23, 23);
                cornerGo.SetActive(true);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            AnalyticCustom.TableItemBtn(ID, "点击进入");

            if (isUserDefineRoom)
            {
                // A VIP due time earlier than the server time means VIP has run out; the dialog's
                // button opens the diamond shop.
                if (DataRuntime.UserData._vipDueTime < DataRuntime.ServerTimeNow)
                {
                    MessageBoxManager.ShowMessageDialog("只有VIP才能进入自建房", ShopManager.ShowRMBDialog, "我要开通VIP");
                    return;
                }

                if (isTooOld)
                {
                    MessageBoxManager.ShowMessageDialog("您的版本太久, 需要更新客户端才能进入该房间", DownloadNewVersion, "下载新客户端");
                    return;
                }
            }
            // Normal rooms reach this point directly, and user-defined rooms reach it only after
            // both checks pass.
            if (string.IsNullOrEmpty(Password))
            {
                EnterTable();
            }
            else
            {
                MessageBoxManager.ShowInputDialog("请输入密码", 10, PasswordCallback);
            }
        }

        /// <summary>
        /// 下载新的客户端
        /// </summary>
        void DownloadNewVersion()
        {
            Application.OpenURL(AppConfig.DownloadUrl);
        }

        void PasswordCallback(string inputValue, InputDialogManager instance)
        {
            // Exact, case-sensitive comparison; on a mismatch only a toast appears and the input
            // dialog stays open for another try.
            if (inputValue == Password)
            {
                EnterTable();
                instance.Close();
            }
            else
            {
                MessageBoxManager.Toast("密码错误");
            }
        }

        void EnterTable()
        {
            JoinGameMessage message = new JoinGameMessage();
            message._tableId = ID;
            message._userId = DataRuntime.UserData._id;
            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send JoinGameMessage, _tableId={0}, _userId={1}", message._tableId, message._userId);
            MessageBoxManager.ShowLoading("加载中");
        }
    }
}
