/*
 * Runs the invitation dialog. Start clears the explain flag and fills the view from
 * DataRuntime.InviteInfo, showing or hiding each part by the inviter ID and the award flags.
 * Buttons send the inviter code, award claims and share requests through DataRuntime.SendMessage.
 * ShowExplain swaps the two boxes for a scrolling text, so closing from that view takes two
 * presses in OnClose.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.PlatformSpecific;
using Game.Client.Mono.Hall;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Game
{
    public class InviteGiftDialog : DialogBase
    {
        private bool ExplainFlag; // 这个标记用来设置是否显示玩法explain是（true）否（false）。 
        public InputField Send_Text;
        public PersonalInfoDialogManager UserInfoDialog;

        private void Start()
        {
            base.Start();
            ExplainFlag = false; //开始是不显示exp的
            ShowDialog();
        }

        /// <summary>
        /// Does nothing while InviteInfo is null. It always resets to the two-box view, so calling
        /// it after ShowExplain hides the text but leaves ExplainFlag set.
        /// </summary>
        public void ShowDialog()
        {
            if (DataRuntime.InviteInfo == null)
            {
                return;
            }
            InviteInfoMessage message = DataRuntime.InviteInfo;

            transform.Find("Dialog/SmallBox1").gameObject.SetActive(true);
            transform.Find("Dialog/SmallBox2").gameObject.SetActive(true);
            transform.Find("Dialog/ScrollView").gameObject.SetActive(false);

            // The inviter ID picks the state: 0 shows the code input and enter button, -1 shows
            // the out-of-time text, 10000 or above shows the friend text and head box, and any ID
            // of 0 or more shows TextAward.
            transform.Find("Dialog/SmallBox1/InputField").gameObject.SetActive(message._myInvitationUserId == 0);
            transform.Find("Dialog/SmallBox1/EnterButton").gameObject.SetActive(message._myInvitationUserId == 0);
            transform.Find("Dialog/SmallBox1/TextAward").gameObject.SetActive(message._myInvitationUserId >= 0);
            transform.Find("Dialog/SmallBox1/TextFriend").gameObject.SetActive(message._myInvitationUserId >= 10000);
            transform.Find("Dialog/SmallBox1/TextOutTime").gameObject.SetActive(message._myInvitationUserId == -1);
            transform.Find("Dialog/SmallBox1/NoGet").gameObject.SetActive(message._myInvitationUserId >= 10000 && message._invitedAward == 1);
            // && binds before ||, so this shows for ID 0, or for ID 10000+ with _invitedAward 0.
            // With ID 0 the next line leaves it shown but disabled, since interactable needs ID
            // 10000+.
            transform.Find("Dialog/SmallBox1/GetButton").gameObject.SetActive(message._myInvitationUserId >= 10000 && message._invitedAward == 0 || message._myInvitationUserId == 0);
            transform.Find("Dialog/SmallBox1/GetButton").GetComponent<Button>().interactable = (message._invitedAward == 0 && !(message._myInvitationUserId < 10000));

            transform.Find("Dialog/SmallBox1/HeadBox").gameObject.SetActive(message._myInvitationUserId >= 10000);
            // The head, name and VIP frame are filled only when the inviter's data is cached. The
            // icon lookup also needs the head index to be in PropMap.
            if (DataRuntime.UserDataMap.ContainsKey(message._myInvitationUserId))
            {
                transform.Find("Dialog/SmallBox1/HeadBox/Head").gameObject.SetActive(true);
                LoadImage.LoadTexture(DataRuntime.PropMap[DataRuntime.UserDataMap[message._myInvitationUserId]._headImageIndex]._icon, transform.Find("Dialog/SmallBox1/HeadBox/Head").gameObject);

                transform.Find("Dialog/SmallBox1/HeadBox/NameBox").gameObject.SetActive(true);
                transform.Find("Dialog/SmallBox1/HeadBox/NameBox/Nickname").GetComponent<Text>().text = DataRuntime.UserDataMap[message._myInvitationUserId]._nickname;
                if (DataRuntime.UserDataMap[message._myInvitationUserId]._vipDueTime > DataRuntime.ServerTimeNow)
                {
                    LoadImage.LoadTexture("Game/ui_langren_fjtx2.png", transform.Find("Dialog/SmallBox1/HeadBox/HeadFrame").gameObject);
                }
            }

            transform.Find("Dialog/SmallBox2/Text1").GetComponent<Text>().text = string.Format("您已推荐<color=#ff0000>{0}</color>人加入全民狼人杀", message._inviteCount);
            transform.Find("Dialog/SmallBox2/Text2").GetComponent<Text>().text = string.Format("已领取: <color=#ff0000>{0}</color>钻石, <color=#ff0000>{1}</color>天VIP", message._awardedDiamond, message._awardedVIP);
            transform.Find("Dialog/SmallBox2/Text3").GetComponent<Text>().text = string.Format("未领取: <color=#ff0000>{0}</color>钻石, <color=#ff0000>{1}</color>天VIP", message._awardDiamond, message._awardVIP);
            // Shows only while some diamond or VIP award is still unclaimed.
            transform.Find("Dialog/SmallBox2/GetButton").gameObject.SetActive(message._awardDiamond > 0 || message._awardVIP > 0);
        }

        public void SendInvitationCode()
        {
            // Input that is empty or parses below 10000 is dropped without feedback. The message
            // is sent and the field cleared only after the user confirms.
            if (Send_Text.text.Length > 0)
            {
                int friendNum = Utilities.StringToInt(Send_Text.text);
                if (friendNum < 10000)
                {
                    return;
                }
                MessageBoxManager.ShowMessageDialog(string.Format("您的邀请人ID: <color=#ffffff>{0}</color>", Send_Text.text), () =>
                {
                    //发送信息
                    DataRuntime.SendMessage(new InviteSetMessage() { _myInvitationUserId = friendNum});
                    Send_Text.text = string.Empty;
                });
            }
        }

        /// <summary>
        /// Sets ExplainFlag so that OnClose goes back to the boxes instead of closing.
        /// </summary>
        public void ShowExplain()
        {
            transform.Find("Dialog/SmallBox1").gameObject.SetActive(false);
            transform.Find("Dialog/SmallBox2").gameObject.SetActive(false);
            transform.Find("Dialog/ScrollView").gameObject.SetActive(true);
            ExplainFlag = true;
            transform.Find("Dialog/ScrollView/Viewport/Content/Text").GetComponent<Text>().text = DataRuntime.InviteGift_Description;
        }

        public void GetGift1()
        {
            BeInvitedAwardMessage message = new BeInvitedAwardMessage();
            DataRuntime.SendMessage(message);
        }

        public void GetGift2()
        {
            InviteAwardMessage message = new InviteAwardMessage();
            DataRuntime.SendMessage(message);
        }

        /// <summary>
        /// WeiXinCB and FriendCB send the same link, title and text, and differ only in the share
        /// scene.
        /// </summary>
        public void WeiXinCB()
        {
            Wechat.ShareWebpage(Wechat.WXSceneId.WXSceneSession, DataRuntime.ShareLink_Invite, DataRuntime.ShareTitle_Invite, DataRuntime.ShareContent_Invite, "");
        }

        public void FriendCB()
        {
            Wechat.ShareWebpage(Wechat.WXSceneId.WXSceneTimeline, DataRuntime.ShareLink_Invite, DataRuntime.ShareTitle_Invite, DataRuntime.ShareContent_Invite, "");
        }

        /// <summary>
        /// Only fills the field; SendInvitationCode still does the sending.
        /// </summary>
        public void SetFriendID(string id)
        {
            Send_Text.text = id;
        }

        /// <summary>
        /// Reads InviteInfo with no null check, so the invite data must already be loaded.
        /// </summary>
        public void ShowFriendInfoBox()
        {
            var dialog = DialogManager.CreateDialog<PersonalInfoDialogManager>(UserInfoDialog);
            dialog.UserID = DataRuntime.InviteInfo._myInvitationUserId;
        }

        void OnClose()
        {
            if (ExplainFlag)
            {
                transform.Find("Dialog/SmallBox1").gameObject.SetActive(true);
                transform.Find("Dialog/SmallBox2").gameObject.SetActive(true);
                transform.Find("Dialog/ScrollView").gameObject.SetActive(false);
                ExplainFlag = false;
            }
            else
            {
                Close();
            }
        }

    }
}
