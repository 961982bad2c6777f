/*
 * Routes incoming server messages to per-type handlers. Most handlers copy their payloads into the
 * static client caches on DataRuntime, AppConfig and LocalStorage, and a few also drive UI or
 * analytics. A static constructor fills one shared MessageID-to-delegate table once. OnMessage
 * reads the numeric header ID, skips heartbeats and invokes the matching handler, ignoring IDs
 * that have no entry. Each handler casts the generic message to its concrete class, so an ID must
 * only be registered with the handler that expects that class. Several handlers compare against
 * DataRuntime.UserData._id, so they rely on the login information having arrived first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Client.Mono.Public;
using Werewolf;

namespace Game.Client
{
    public class MessageManager
    {
        /// <summary>
        /// The table is shared by all callers and is filled only in the static constructor, so
        /// lookups never need an instance of MessageManager.
        /// </summary>
        static Dictionary<MessageID, MessageHandler> handlerMap
            = new Dictionary<MessageID, MessageHandler>();
        public MessageManager()
        {
        }

        /// <summary>
        /// Runs once before the class is first used. Dictionary.Add throws on a repeated key, so
        /// registering the same MessageID twice would make the type initializer fail and every
        /// later OnMessage call throw.
        /// </summary>
        static MessageManager()
        {
            handlerMap.Add(MessageID.Tables, DoTablesMessage);
            handlerMap.Add(MessageID.Rooms, DoRoomsMessage);
            handlerMap.Add(MessageID.AllTitles, DoAllTitlesMessage);
            handlerMap.Add(MessageID.CreateTable, DoCreateTableMessage);
            handlerMap.Add(MessageID.LoginInfo, DoLoginInfoMessage);
            handlerMap.Add(MessageID.VoiceServers, DoVoiceServersMessage);
            handlerMap.Add(MessageID.GoodsList, DoGoodsListMessage);
            handlerMap.Add(MessageID.PropsList, DoPropsListMessage);
            handlerMap.Add(MessageID.MyPropsList, DoMyPropsListMessage);
            handlerMap.Add(MessageID.MyTitles, DoMyTitlesMessage);
            handlerMap.Add(MessageID.UsersInfo, DoUsersInfoMessage);
            handlerMap.Add(MessageID.UserFavoriteList, DoUserFavoriteListMessage);
            handlerMap.Add(MessageID.UserFansInfo, DoUserFansInfoMessage);
            handlerMap.Add(MessageID.UserFavorite, DoUserFavoriteMessage);
            handlerMap.Add(MessageID.UsersInfoResponse, DoUsersInfoResponseMessage);
            handlerMap.Add(MessageID.MyPropUpdate, DoMyPropUpdateMessage);
            handlerMap.Add(MessageID.UpdateUserInfo, DoUpdateUserInfoMessage);
            handlerMap.Add(MessageID.UpdateNickName, DoUpdateNickNameMessage);
            handlerMap.Add(MessageID.UpdateSkin, DoUpdateSkinMessage);
            handlerMap.Add(MessageID.UpdateHeadImage, DoUpdateHeadImageMessage);
            handlerMap.Add(MessageID.UpdateTitle, DoUpdateTitleMessage);
            handlerMap.Add(MessageID.UpdateSex, DoUpdateSexMessage);
            handlerMap.Add(MessageID.Sign, DoSignMessage);
            handlerMap.Add(MessageID.TitleCompleteNotify, DoTitleCompleteNotifyMessage);
            handlerMap.Add(MessageID.Feedback, DoFeedbackMessage);
            handlerMap.Add(MessageID.ServerConfig, DoServerConfigMessage);
            handlerMap.Add(MessageID.Notify, DoNotifyMessage);
            handlerMap.Add(MessageID.ContinuePlay, DoContinuePlayMessage);
            handlerMap.Add(MessageID.Interaction, DoInteractionMessage);
            handlerMap.Add(MessageID.Upgrade, DoUpgradeMessage);
            handlerMap.Add(MessageID.JoinGame, DoJoinGameMessage);
            handlerMap.Add(MessageID.JoinGameByShare, DoJoinGameByShareMessage);
            handlerMap.Add(MessageID.InviteInfo, DoInviteInfoMessage);
        }

        /// <summary>
        /// Entry point for every decoded message; it needs no instance because both the table and
        /// the handlers are static.
        /// </summary>
        public static void OnMessage(IMessage msg)
        {
            // Heartbeats return before the debug log, so keep-alive traffic never reaches the
            // console.
            if (msg._header._id == (int)MessageID.Heart) return;

            Debug.Log("#########Message is " + msg.GetType() + ", Time=" + DateTime.Now.ToString("yyyyMMdd-HH:mm:ss.FFF"));

            MessageID id = (MessageID)msg._header._id;

            // An ID with no registered handler is dropped silently; the log line above is the only
            // sign that it arrived.
            if (handlerMap.ContainsKey(id))
            {
                handlerMap[id](msg);
            }
        }

        #region Message Handler

        /// <summary>
        /// Every handler takes the base message and casts it itself, so a message of the wrong
        /// class for its ID throws InvalidCastException at that cast.
        /// </summary>
        private delegate void MessageHandler(IMessage message);

        /// <summary>
        /// Sets the local user's record both as DataRuntime.UserData and in UserDataMap. Later
        /// handlers use that record to recognise messages about the local player. The handler also
        /// reports the user ID and gender to Unity Analytics.
        /// </summary>
        private static void DoLoginInfoMessage(IMessage msg)
        {
            LoginInfoMessage message = (LoginInfoMessage)msg;
            Debug.LogFormat("Get LoginInfoMessage, _continueSignedDays={0}, _loginTimes={1}, _payCount={2}", 
                message._continueSignedDays, message._loginTimes, message._totalPay);

            DataRuntime.UserData = message._userData;
            DataRuntime.UserDataMap[message._userData._id] = message._userData;
            DataRuntime.ContinueCheckInDay = message._continueSignedDays;
            DataRuntime.LoginCount = message._loginTimes;
            DataRuntime.PayAmount = message._totalPay;

            UnityEngine.Analytics.Analytics.SetUserId(DataRuntime.UserData._id.ToString());
            // A _sex of 0 is reported as female, and every other value, not only 1, is reported as
            // male.
            UnityEngine.Analytics.Analytics.SetUserGender(DataRuntime.UserData._sex == 0 ? UnityEngine.Analytics.Gender.Female : UnityEngine.Analytics.Gender.Male);
        }

        private static void DoUsersInfoMessage(IMessage msg)
        {
            UsersInfoMessage message = (UsersInfoMessage)msg;
            Debug.LogFormat("Get UsersInfoMessage: userID={0}", message._UserData._id);

            // The map is updated for any user, but the own-user record is replaced only when the
            // IDs match, which requires UserData to be set already.
            DataRuntime.UserDataMap[message._UserData._id] = message._UserData;
            if (message._UserData._id == DataRuntime.UserData._id)
            {
                DataRuntime.UserData = message._UserData;
            }
        }

        private static void DoRoomsMessage(IMessage msg)
        {
            RoomsMessage message = (RoomsMessage)msg;
            Debug.LogFormat("Get RoomsMessage, count={0}", message._rooms.Count);

            // Entries are added or overwritten by ID, and rooms missing from this message stay in
            // the map, so repeated messages can only grow it.
            foreach (RoomData room in message._rooms)
            {
                DataRuntime.RoomMap[room._id] = room;
            }
        }

        private static void DoTablesMessage(IMessage msg)
        {
            TablesMessage message = (TablesMessage)msg;
            Debug.LogFormat("Get TablesMessage,_roomId={0},_pageSize={1},_pageNumber={2}, count={3}",
                message._roomId, message._pageSize, message._pageNumber, message._tables.Count);
            // Uses the same merge as rooms: a page of tables only adds or replaces entries and
            // never removes tables the server no longer lists.
            foreach (TableData table in message._tables)
            {
                DataRuntime.tableMap[table._id] = table;
            }
        }

        private static void DoAllTitlesMessage(IMessage msg)
        {
            AllTitlesMessage message = (AllTitlesMessage)msg;
            Debug.LogFormat("Get AllTitlesMessage， count={0}", message._allAchieves.Count);

            // The list is kept as sent, and each title is also indexed in TitleMap under the key
            // _level + achieve _id. When two titles produce the same key, only the later one
            // remains.
            DataRuntime.AchieveList = message._allAchieves;
            foreach (AchieveData achieveData in message._allAchieves)
            {
                foreach (TitleData ti in achieveData._titles)
                {
                    DataRuntime.TitleMap[ti._level + achieveData._id] = ti;
                }
            }
        }

        private static void DoCreateTableMessage(IMessage msg)
        {
            CreateTableMessage message = (CreateTableMessage)msg;
            Debug.LogFormat("Get CreateTableMessage. _roomId={0}, _roomTypeId={1}", message._roomId, message._roomTypeId);

            DataRuntime.tableMap[message._tableData._id] = message._tableData;
            // The loading overlay is dismissed whether or not the room is known.
            MessageBoxManager.HideLoading();

            // Analytics fire only when the room is cached. A room of _type 0 is reported with a
            // fixed custom label; otherwise the name comes from the first table type whose _id
            // equals _roomTypeId. If no table type matches, no event is sent.
            if (DataRuntime.RoomMap.ContainsKey(message._roomId))
            {
                RoomData roomData = DataRuntime.RoomMap[message._roomId];
                if (roomData._type == 0)
                {
                    AnalyticCustom.CreateTable(message._roomId, "自定义", "创建成功");
                }
                else
                {
                    TableTypeData[] ttd = roomData._tableTypes.Where(x => x._id == message._roomTypeId).ToArray();
                    if (ttd.Length > 0)
                    {
                        AnalyticCustom.CreateTable(message._roomId, ttd[0]._name, "创建成功");
                    }
                }
            }
        }

        private static void DoVoiceServersMessage(IMessage msg)
        {
            VoiceServersMessage message = (VoiceServersMessage)msg;

            Debug.LogFormat("Get VoiceServersMessage, count={0}", message._servers.Count);
            foreach (VoiceServerData x in message._servers)
            {
                // Updates by server ID, like rooms and tables.
                DataRuntime.VoiceServerMap[x._id] = x;
            }
        }

        private static void DoGoodsListMessage(IMessage msg)
        {
            GoodsListMessage message = (GoodsListMessage)msg;
            Debug.LogFormat("Get GoodsListMessage, count={0}", message._goods.Count);

            foreach (GoodsData g in message._goods)
            {
                DataRuntime.GoodsMap[g._id] = g;
            }
        }

        private static void DoPropsListMessage(IMessage msg)
        {
            PropsListMessage message = (PropsListMessage)msg;
            Debug.LogFormat("Get PropsListMessage, _MaxUpdateDate={0}, _Count={1}", message._maxUpdateDate, message._props.Count);

            // Replaces the whole catalogue with the message's collection instead of merging, so
            // props absent from this message disappear from PropMap.
            DataRuntime.PropMap = message._props;
        }

        private static void DoMyPropsListMessage(IMessage msg)
        {
            MyPropsListMessage message = (MyPropsListMessage)msg;
            Debug.LogFormat("Get MyPropsListMessage,count={0}", message._props.Count);

            // Replaces the whole bag in the same way, which is the baseline that
            // DoMyPropUpdateMessage later edits entry by entry.
            DataRuntime.MyBagMap = message._props;
        }

        private static void DoMyPropUpdateMessage(IMessage msg)
        {
            MyPropUpdateMessage message = (MyPropUpdateMessage)msg;
            Debug.LogFormat("Get MyPropUpdateMessage, _propId={0}, _count={1}, _realCount={2}",
                message._propId, message._count, message._realCount);

            // Currency-like IDs write straight into the local user's fields. _realCount is taken
            // as the new absolute value, while _count is only logged.
            if (message._propId == MyPropUpdateMessage.PropID_Glamour)
            {
                DataRuntime.UserData._glamour = message._realCount;
            }
            else if (message._propId == MyPropUpdateMessage.PropID_Diamond)
            {
                DataRuntime.UserData._diamond = message._realCount;
            }
            else if (message._propId == MyPropUpdateMessage.PropID_Exp)
            {
                DataRuntime.UserData._experience = message._realCount;
            }
            else if (message._propId == MyPropUpdateMessage.PropID_GoldCoin)
            {
                DataRuntime.UserData._money = message._realCount;
            }
            else if (message._propId == MyPropUpdateMessage.PropID_VipTime)
            {
                // For VIP time, _realCount is remaining seconds turned into a local due time: 3600
                // gives a due time one hour after the message is handled.
                DataRuntime.UserData._vipDueTime = DateTime.Now.AddSeconds(message._realCount);
            }
            else
            {
                // Any other ID is a bag item and is accepted only when the prop catalogue knows
                // it. Unknown IDs leave the bag untouched and log a warning.
                if (DataRuntime.PropMap.ContainsKey(message._propId))
                {
                    // A real count of zero deletes the bag entry instead of storing 0.
                    if (message._realCount == 0)
                    {
                        DataRuntime.MyBagMap.Remove(message._propId);
                    }
                    else
                    {
                        DataRuntime.MyBagMap[message._propId] = message._realCount;
                    }
                }
                else
                {
                    Debug.LogWarningFormat("DataRuntime.PropMap didn't contain propID:{0}", message._propId);
                }
            }
        }

        private static void DoMyTitlesMessage(IMessage msg)
        {
            MyTitlesMessage message = (MyTitlesMessage)msg;
            Debug.LogFormat("Get MyTitlesMessage, Count={0}", message._myTitles.Count);
            DataRuntime.MyTitles = message._myTitles;
        }

        private static void DoUserFavoriteMessage(IMessage msg)
        {
            UserFavoriteMessage message = (UserFavoriteMessage)msg;
            Debug.LogFormat("Get UserFavoriteMessage. _action={0}, _toUserId={1}, _fromUserId={2}", message._action, message._toUserId, message._fromUserId);

            // The local follow list changes only for actions the local user made; actions by other
            // users only affect the fan count below.
            if (message._fromUserId == DataRuntime.UserData._id)
            {
                //关注和取消
                if (message._action == (byte)UserFavoriteMessage.ACTION.ADD)
                {
                    DataRuntime.UserFavoriteList.Add(message._toUserId);
                }
                else if (message._action == (byte)UserFavoriteMessage.ACTION.REMOVE)
                {
                    DataRuntime.UserFavoriteList.Remove(message._toUserId);
                }
            }
            if (DataRuntime.UserDataMap.ContainsKey(message._toUserId))
            {
                // ADD adds one fan and any other action value subtracts one. Users not in the
                // cache are skipped, so their count changes only when their record is fetched
                // again.
                DataRuntime.UserDataMap[message._toUserId]._fansCount += (message._action == (byte)UserFavoriteMessage.ACTION.ADD ? 1 : -1);
            }
        }
        private static void DoUserFavoriteListMessage(IMessage msg)
        {
            UserFavoriteListMessage message = (UserFavoriteListMessage)msg;
            Debug.LogFormat("Get UserFavoriteListMessage. count={0}", message._users.Count);

            // Replaces the follow list with the message's collection, which DoUserFavoriteMessage
            // then edits in place.
            DataRuntime.UserFavoriteList = message._users;
        }

        private static void DoUserFansInfoMessage(IMessage msg)
        {
            UserFansInfoMessage message = (UserFansInfoMessage)msg;
            Debug.LogFormat("Get UserFansInfoMessage. _sortType={0},_pageSize={1}, _pageNo={2}, _searchKey={3},_usersId.count={4}",
                message._sortType, message._pageSize, message._pageNo, message._searchKey, message._usersId.Count);

            // Each returned user is cached, and the one matching the local ID also replaces
            // DataRuntime.UserData, so both views hold the same record.
            foreach (UserData x in message._usersId)
            {
                if (x._id == DataRuntime.UserData._id)
                {
                    DataRuntime.UserData = x;
                }
                DataRuntime.UserDataMap[x._id] = x;
            }
        }
        private static void DoUsersInfoResponseMessage(IMessage msg)
        {
            UsersInfoResponseMessage message = (UsersInfoResponseMessage)msg;
            Debug.LogFormat("Get UsersInfoResponseMessage. count={0}", message._usersId.Count);

            // Works the same way as the fans handler: every user is cached and the local user's
            // record is refreshed.
            foreach (UserData x in message._usersId)
            {
                if (x._id == DataRuntime.UserData._id)
                {
                    DataRuntime.UserData = x;
                }
                DataRuntime.UserDataMap[x._id] = x;
            }
        }

        private static void DoUpdateNickNameMessage(IMessage msg)
        {
            UpdateNickNameMessage message = (UpdateNickNameMessage)msg;
            Debug.LogFormat("Get UpdateNickNameMessage. newNickName={0}", message._newNickName);

            // Only DataRuntime.UserData is changed here. Unlike the title, skin, sex and
            // head-image handlers, this one never looks up UserDataMap.
            DataRuntime.UserData._nickname = message._newNickName;
        }
        private static void DoUpdateUserInfoMessage(IMessage msg)
        {
            // Only logs the arrival; no cached data changes.
            Debug.LogFormat("Get UpdateUserInfoMessage");
        }
        private static void DoUpdateTitleMessage(IMessage msg)
        {
            UpdateTitleMessage message = (UpdateTitleMessage)msg;
            Debug.LogFormat("Get UpdateTitleMessage, _userId={0}, _newTitle={1}", message._userId, message._newTitle);

            // Title, skin, sex and head-image updates only edit users already in UserDataMap. For
            // any other user the change is dropped with a warning.
            if (DataRuntime.UserDataMap.ContainsKey(message._userId))
            {
                DataRuntime.UserDataMap[message._userId]._titleIndex = message._newTitle;
            }
            else
            {
                Debug.LogWarning("DataRuntime.UserDataMap didn't contain userID=" + message._userId);
            }
        }
        private static void DoTitleCompleteNotifyMessage(IMessage msg)
        {
            TitleCompleteNotifyMessage message = (TitleCompleteNotifyMessage)msg;
            Debug.LogFormat("Get TitleCompleteNotifyMessage, _userId={0}, _achieveId={1}, _level={2}", message._userId, message._achieveId, message._level);

            // Completions for other users are logged and ignored. For the local user, MyTitles
            // maps the achievement ID to the reported level, overwriting any previous level.
            if (DataRuntime.UserData._id != message._userId)
            {
                Debug.LogWarningFormat("DataRuntime.UserData._id={0}, message._userId={1}", DataRuntime.UserData._id, message._userId);
                return;
            }
            DataRuntime.MyTitles[message._achieveId] = message._level;
        }

        private static void DoFeedbackMessage(IMessage msg)
        {
            FeedbackMessage message = (FeedbackMessage)msg;
            List<FeedbackData> fdList = message._data;
            Debug.LogFormat("Get FeedbackMessage, count={0}", fdList.Count);
            foreach (FeedbackData data in fdList)
            {
                // Every entry in the list is stored, and the first argument is true exactly when
                // _replyId is 0.
                LocalStorage.AddFeedback(data._replyId == 0, data._content, data._replyId, data._id);
            }
        }

        private static void DoUpdateSkinMessage(IMessage msg)
        {
            UpdateSkinMessage message = (UpdateSkinMessage)msg;
            Debug.LogFormat("Get UpdateSkinMessage, _userId={0}, _newPropId={1}", message._userId, message._newPropId);

            if (DataRuntime.UserDataMap.ContainsKey(message._userId))
            {
                // Uses the same lookup as the title update, and _newPropId becomes the skin index.
                DataRuntime.UserDataMap[message._userId]._skinIndex = message._newPropId;
            }
            else
            {
                Debug.LogWarning("DataRuntime.UserDataMap didn't contain userID=" + message._userId);
            }
        }
        private static void DoUpdateSexMessage(IMessage msg)
        {
            UpdateSexMessage message = (UpdateSexMessage)msg;
            Debug.LogFormat("Get UpdateSexMessage, _userId={0}, _newUserSex={1}", message._userId, message._newUserSex);

            if (DataRuntime.UserDataMap.ContainsKey(message._userId))
            {
                DataRuntime.UserDataMap[message._userId]._sex = message._newUserSex;
            }
            else
            {
                Debug.LogWarning("DataRuntime.UserDataMap didn't contain userID=" + message._userId);
            }
        }
        private static void DoUpdateHeadImageMessage(IMessage msg)
        {
            UpdateHeadImageMessage message = (UpdateHeadImageMessage)msg;
            Debug.LogFormat("Get UpdateHeadImageMessage, _userId={0}, _newPropId={1}", message._userId, message._newPropId);

            if (DataRuntime.UserDataMap.ContainsKey(message._userId))
            {
                // Uses the same lookup again, and _newPropId becomes the head-image index.
                DataRuntime.UserDataMap[message._userId]._headImageIndex = message._newPropId;
            }
            else
            {
                Debug.LogWarning("DataRuntime.UserDataMap didn't contain userID=" + message._userId);
            }
        }
        private static void DoSignMessage(IMessage msg)
        {
            SignMessage message = (SignMessage)msg;
            Debug.LogFormat("Get SignMessage. _continueDays={0}", message._continueDays);

            // The server's count replaces the local one rather than being incremented.
            DataRuntime.ContinueCheckInDay = message._continueDays;
        }

        private static void DoContinuePlayMessage(IMessage msg)
        {
            // While already in the game scene the message is ignored. Otherwise it is cached in
            // DataRuntime before JoinGame is called with the table and chair IDs from its client
            // data.
            if (SceneController.CurrentScene != SceneType.Game)
            {
                DataRuntime.ContinuePlayMessageCache = (ContinuePlayMessage)msg;
                WerewolfClientData cd = DataRuntime.ContinuePlayMessageCache._data;
                SceneController.JoinGame(cd._tableId, cd._chairId);
            }
        }

        private static void DoServerConfigMessage(IMessage msg)
        {
            ServerConfigMessage message = (ServerConfigMessage)msg;
            Debug.LogFormat("Get ServerConfigMessage. _serverTime={0}, _signAward={1}, _resourceUrlPrefix={2}, _serverIP={3}, _serverPort={4}",
                message._serverTime, message._signAward, message._resourceUrlPrefix, message._serverIP, message._serverPort);

            AppConfig.ResourceWebSite = message._resourceUrlPrefix;
            AppConfig.GVoiceAppID = message._tencentVoiceAppId;
            AppConfig.GVoiceAppKey = message._tencentVoiceAppKey;
            AppConfig.CompanyPhone = message._tel;
            AppConfig.WechatPublic = message._wechatmp;
            AppConfig.QQ = message._qq;
            AppConfig.Email = message._email;
            AppConfig.IsShowInviteGift = message._flexibleIcon == 1;

            // Stores server minus local time in milliseconds: a server clock 2 seconds ahead gives
            // 2000, and a clock that is behind gives a negative value.
            DataRuntime.ServerTimeDiff = (message._serverTime - DateTime.Now).TotalMilliseconds;
            // The check-in prize comes from the message's own parsing of its award data rather
            // than from a raw field.
            DataRuntime.CheckedInPrize = message.parseTheAward();

            // Share settings are read by fixed keys: 10 to 12 fill the invite link, title and
            // content, and 20 to 22 fill the table ones. A missing key leaves the earlier value in
            // place.
            if (message._shareConfig.ContainsKey(10)) { DataRuntime.ShareLink_Invite = message._shareConfig[10]; }
            if (message._shareConfig.ContainsKey(11)) { DataRuntime.ShareTitle_Invite = message._shareConfig[11]; }
            if (message._shareConfig.ContainsKey(12)) { DataRuntime.ShareContent_Invite = message._shareConfig[12]; }

            if (message._shareConfig.ContainsKey(20)) { DataRuntime.ShareLink_Table = message._shareConfig[20]; }
            if (message._shareConfig.ContainsKey(21)) { DataRuntime.ShareTitle_Table = message._shareConfig[21]; }
            if (message._shareConfig.ContainsKey(22)) { DataRuntime.ShareContent_Table = message._shareConfig[22]; }

            if (message._activityConfig.ContainsKey(1)) { DataRuntime.InviteGift_Description = message._activityConfig[1]; }
            
            Debug.Log("非DEBUG版本");
           
            // If the configured address differs from the stored one, the new address is saved, the
            // socket is disconnected and a fresh connection is opened. CanLogin is set to true
            // only on the path where no redirect is needed.
            if (message._serverIP != LocalStorage.ServerIP || message._serverPort != LocalStorage.ServerPort)
            {
                Debug.Log("重定向服务器");
                //需要重定向
                LocalStorage.ServerIP = message._serverIP;
                LocalStorage.ServerPort = message._serverPort;
                DataRuntime._socket.Disconnect(false);
                DataRuntime.ConnectServer();
            }
            else
            {
                DataRuntime.CanLogin = true;
            }
        }
        private static void DoInviteInfoMessage(IMessage msg)
        {
            InviteInfoMessage message = (InviteInfoMessage)msg;
            Debug.LogFormat("InviteInfoMessage: InviteInfoMessage._myInvitationUserId={0}", message._myInvitationUserId);
            DataRuntime.InviteInfo = message;

            // Requires a scene object named CanvasDialog. The Unity bool test skips ShowDialog
            // when no InviteGiftDialog is found beneath it.
            Game.Client.Mono.Game.InviteGiftDialog dlg = GameObject.Find("CanvasDialog").GetComponentInChildren<Game.Client.Mono.Game.InviteGiftDialog>();
            if (dlg)
            {
                dlg.ShowDialog();
            }
        }

        private static void DoUpgradeMessage(IMessage msg)
        {
            UpgradeMessage message = (UpgradeMessage)msg;
            Debug.LogFormat("Get UpgradeMessage._versionCode={0}, _versionName={1}, _beMust={2}, _url={3}, _info={4}",
                message._versionCode, message._versionName, message._beMust, message._url, message._info);

            // Only the download URL is kept; the version, mandatory flag and info text are logged
            // but not stored.
            AppConfig.DownloadUrl = message._url;
        }

        private static void DoJoinGameMessage(IMessage msg)
        {
            JoinGameMessage message = (JoinGameMessage)msg;
            Debug.LogFormat("Get JoinGameMessage, _tableId={0},_chairId={1},_userId={2}", message._tableId, message._chairId, message._userId);

            //失败
            if (message._tableId <= 0)
            {
                // A table ID of 0 or below means the join failed, so only the loading overlay is
                // hidden. On success this handler does nothing more.
                MessageBoxManager.HideLoading();
            }
        }

        private static void DoJoinGameByShareMessage(IMessage msg)
        {
            JoinGameByShareMessage message = (JoinGameByShareMessage)msg;
            Debug.LogFormat("Get JoinGameByShareMessage, _tableId={0},_chairId={1},_userId={2}", message._tableId, message._chairId, message._userId);

            //失败
            if (message._tableId <= 0)
            {
                // Uses the same failure rule as DoJoinGameMessage.
                MessageBoxManager.HideLoading();
            }
        }

        private static void DoNotifyMessage(IMessage msg)
        {
            NotifyMessage message = (NotifyMessage)msg;
            Debug.LogFormat("Get NotifyMessage. MessageType={0}, MessageIndex={1}, MessageString={2}",
                message.MessageType, message.MessageIndex, message.MessageString);

            // System messages become the current notice, type 5 is shown as a toast, and any other
            // type is only logged.
            if (message.MessageType == (byte)NotifyMessage.TYPE.SYSTEM_MSG)
            {
                DataRuntime.CurrentNotice = message.MessageString;
            }
            else if (message.MessageType == 5)
            {
                MessageBoxManager.Toast(message.MessageString);
            }
        }
        private static void DoInteractionMessage(IMessage msg)
        {
            InteractionMessage message = (InteractionMessage)msg;
            Debug.LogFormat("Get InteractionMessage. _from={0}, _propId={1}", message._from, message._propId);

            // Counts as a successful purchase for analytics only when the item is in the goods
            // catalogue and the local user sent it.
            if (DataRuntime.GoodsMap.ContainsKey(message._propId) && message._from == DataRuntime.UserData._id)
            {
                AnalyticCustom.InteractionProp(DataRuntime.GoodsMap[message._propId], "购买成功");
            }
        }
        #endregion

    }
}
