/*
 * Dialog for creating a user-defined werewolf table. It keeps four counters: player total,
 * speaking seconds, werewolves and villagers. Each setter writes its value to a Text. Every
 * handler keeps werewolves plus villagers plus roles marked in roleCheckMap equal to the player
 * total, either by moving one unit between werewolves and villagers or by changing the total
 * together with one of them. Each special role icon is a UserDefineTableRoleItem that asks
 * OnRoleCheckChange before toggling, and checking a role takes one villager slot. HandleConfirm
 * packs the counts and the checked roles into a TableData config and sends a CreateTableMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;
using Werewolf;
using System.Linq;

namespace Game.Client.Mono.Hall
{
    internal class UserDefineTableDialogManager : DialogBase
    {
        public int RoomID { get; set; }

        /// <summary>
        /// 角色列表
        /// </summary>
        public Transform RoleList;
        /// <summary>
        /// 房间名
        /// </summary>
        public InputField Name;
        /// <summary>
        /// 密码
        /// </summary>
        public InputField Password;

        Material grayMaterial;

        public Material GrayMaterial
        {
            get
            {
                if (!grayMaterial)
                {
                    // Built once from the ImageGray shader on first access, then shared by all
                    // unchecked role icons.
                    grayMaterial = new Material(Resources.Load<Shader>("Shader/ImageGray"));
                }
                return grayMaterial;
            }
        }

        int peopleNum;

        /// <summary>
        /// 人数显示
        /// </summary>
        public Text PeopleNumText;
        int PeopleNum
        {
            get
            {
                return peopleNum;
            }
            set
            {
                peopleNum = value;
                PeopleNumText.text = value.ToString();
            }
        }

        int speakSecond;

        /// <summary>
        /// 限时显示
        /// </summary>
        public Text SpeakSecondText;
        int SpeakSecond
        {
            get
            {
                return speakSecond;
            }
            set
            {
                speakSecond = value;
                SpeakSecondText.text = speakSecond + "秒";
            }
        }

        int werewolvesNum;

        /// <summary>
        /// 狼人显示
        /// </summary>
        public Text WerewolvesNumText;
        int WerewolvesNum
        {
            get
            {
                return werewolvesNum;
            }
            set
            {
                werewolvesNum = value;
                WerewolvesNumText.text = value.ToString();
            }
        }

        int villageNum;

        /// <summary>
        /// 村民显示
        /// </summary>
        public Text VillageNumText;
        int VillageNum
        {
            get
            {
                return villageNum;
            }
            set
            {
                villageNum = value;
                VillageNumText.text = value.ToString();
            }
        }

        //const常量
        const int MIN_SPEAK_SECOND = 60;
        /// <summary>
        /// Speaking time moves in steps of 10 from 60 to 240, so it always fits the byte cast in
        /// HandleConfirm.
        /// </summary>
        const int MAX_SPEAK_SECOND = 240;

        /// <summary>
        /// The player total ranges from 9 to 16.
        /// </summary>
        const int MIN_PEOPLE = 9;
        const int MAX_PEOPLE = 16;

        private void Start()
        {
            base.Start();
            InitRoleList();
            // The defaults satisfy the count rule: 4 werewolves + 5 villagers = 9 players, with no
            // special role checked.
            PeopleNum = MIN_PEOPLE;
            SpeakSecond = MIN_SPEAK_SECOND;
            WerewolvesNum = 4;
            VillageNum = 5;
        }

        /// <summary>
        /// 角色选中情况
        /// </summary>
        System.Collections.Generic.Dictionary<byte, bool> roleCheckMap = new System.Collections.Generic.Dictionary<byte, bool>();

        void InitRoleList()
        {
            // Creates one icon for each role value from Witch up to, but not including, Role.End.
            for (byte roleIndex = (byte)Role.Witch; roleIndex < (byte)Role.End; roleIndex++)
            {
                var assetsName = AppConfig.GetRoleAssetsName(roleIndex);

                // 连接图标
                var go = new GameObject(assetsName);
                go.transform.parent = RoleList;

                var rect = go.AddComponent<RectTransform>();
                rect.localScale = Vector3.one;
                rect.localPosition = Vector3.zero;

                var image = go.AddComponent<Image>();
                image.sprite = Resources.Load<Sprite>("Card/Large/" + assetsName);

                var roleItem = go.AddComponent< UserDefineTableRoleItem>();
                roleItem.RoleIndex = roleIndex;
                roleItem.Manager = this;
                // Roles up to Werewolf start checked, and UserDefineTableRoleItem ignores clicks
                // on them.
                roleItem.IsChecked = (roleIndex <= (byte)Role.Werewolf) ? true : false;

                roleCheckMap[roleIndex] = false;    //初始每个角色都未选中
            }
        }

        /// <summary>
        /// 角色选中情况某个角色改变
        /// 决定是否能改变
        /// </summary>
        /// <param name="isChecked"></param>
        /// <returns></returns>
        public bool OnRoleCheckChange(byte roleIndex, bool isChecked)
        {
            // 特殊角色完备选择逻辑 1.剩余村民不能少于2个 2.丘比特野孩子不能同时存在
            if (VillageNum <= 1 || WerewolvesNum <= 1)
            {
                // While villagers or werewolves are down to 1, a check request is refused; an
                // uncheck request goes on to the next test.
                if (isChecked)
                {
                    return false;
                }
            }
            if (isChecked && roleCheckMap[(byte)Role.Cupido] && roleIndex == (byte)Role.WildChild
                || roleCheckMap[(byte)Role.WildChild] && roleIndex == (byte)Role.Cupido)
            {
                MessageBoxManager.Toast("野孩子和丘比特不能同时出现");
                return false;
            }

            //人数计算
            if (isChecked)
            {
                // Checking a role takes one villager slot and unchecking gives it back, e.g. 5
                // villagers become 4 when a role is checked.
                VillageNum--;
            }
            else
            {
                VillageNum++;
            }

            //角色选择map状态改变
            roleCheckMap[roleIndex] = isChecked;
            return true;
        }


        #region 创建界面
        public void HandleMinusPeople()
        {
            if (PeopleNum <= MIN_PEOPLE)
            {
                return;
            }
            // The removed player comes from the werewolves unless only one is left, and then from
            // the villagers: 10 players with 5 werewolves and 5 villagers become 9 players with 4
            // and 5.
            PeopleNum--;
            if (WerewolvesNum <= 1)
            {
                VillageNum--;
            }
            else
            {
                WerewolvesNum--;
            }
        }

        public void HandlePlusPeople()
        {
            if (PeopleNum >= MAX_PEOPLE)
            {
                return;
            }
            PeopleNum++;
            // A new player always joins as a villager.
            VillageNum++;
        }

        public void HandleMinusSpeakSecond()
        {
            if (SpeakSecond <= MIN_SPEAK_SECOND)
            {
                return;
            }
            SpeakSecond -= 10;
        }

        public void HandlePlusSpeakSecond()
        {
            if (SpeakSecond >= MAX_SPEAK_SECOND)
            {
                return;
            }
            SpeakSecond += 10;
        }

        public void HandleMinusWerewolves()
        {
            if (WerewolvesNum <= 1)
            {
                return;
            }
            WerewolvesNum--;
            VillageNum++;
        }

        public void HandlePlusWerewolves()
        {
            // PeopleNum / 2 is integer division, so 9 players cap werewolves at 4 and 10 players
            // cap them at 5; at least one villager must also remain.
            if (WerewolvesNum >= PeopleNum / 2 || VillageNum <= 1)
            {
                return;
            }
            WerewolvesNum++;
            VillageNum--;
        }

        public void HandleMinusVillager()
        {
            // Mirror of HandlePlusWerewolves: one villager turns into a werewolf under the same
            // limits.
            if (VillageNum <= 1 || WerewolvesNum >= PeopleNum / 2)
            {
                return;
            }
            VillageNum--;
            WerewolvesNum++;
        }

        public void HandlePlusVillager()
        {
            // VillageNum may grow up to PeopleNum, as long as at least one werewolf remains.
            if (VillageNum >= PeopleNum || WerewolvesNum <= 1)
            {
                return;
            }
            VillageNum++;
            WerewolvesNum--;
        }

        public void HandleConfirm()
        {
            // Only the name is required; an empty password creates an open table.
            if(string.IsNullOrEmpty(Name.text))
            {
                MessageBoxManager.ShowMessageDialog("房间名不能为空", null, "确定");
                return;
            }

            MessageBoxManager.ShowLoading("创建中");
            AnalyticCustom.CreateTable(RoomID, "自定义", "创建桌子");

            CreateTableMessage message = new CreateTableMessage();
            TableData tableData = new TableData(); //请求中包含的proto
            tableData._password = Password.text;
            tableData._name = Name.text;
            tableData._secondsSpeak = (byte)SpeakSecond;

            // Deferred query over the entries of roleCheckMap marked true; it runs when ToArray is
            // called.
            var cards =  from pair in roleCheckMap
                         where pair.Value
                         select (Role)pair.Key;
            
            tableData._config = WerewolfConfig.GetTheConfig((byte)VillageNum, (byte)WerewolvesNum, cards.ToArray());

            message._roomId = RoomID;
            message._tableData = tableData;
            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send CreateTableMessage, _roomId={0}, _name={1}, _secondsSpeak={2}, config={3}", message._roomId, tableData._name, tableData._secondsSpeak, tableData._config);
            // The dialog closes right after sending and does not wait for a reply.
            Close();
        }
        #endregion
    }
}
