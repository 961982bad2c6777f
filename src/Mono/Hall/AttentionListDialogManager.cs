/*
 * Keeps a dialog list of followed users in step with DataRuntime. On start it hides the template
 * row, builds rows for the IDs in UserFavoriteList whose profiles are already in UserDataMap, and
 * subscribes to favourite and user-info messages. A favourite add or remove by the local user adds
 * or destroys one row. A UsersInfoResponse re-runs the build, so rows that were skipped for lack
 * of profile data appear once that data arrives. itemMap, keyed by user ID, links each row to its
 * user and keeps a user from getting two rows.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Hall
{
    public class AttentionListDialogManager : DialogBase
    {
        public GameObject AttentionItemTemplate;
        /// <summary>
        /// One row object per followed user ID; AddItem and RemoveItem are its only writers.
        /// </summary>
        private Dictionary<int, GameObject> itemMap = new Dictionary<int, GameObject>();

        // Use this for initialization
        void Start()
        {
            base.Start();
            // The template stays inactive and is only cloned, so it never shows as a row itself.
            AttentionItemTemplate.SetActive(false);

            UpdateItemList(DataRuntime.UserFavoriteList);

            DataRuntime.AddObserver(this, MessageID.UserFavorite);
            DataRuntime.AddObserver(this, MessageID.UsersInfoResponse);
        }

        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.UserFavorite:
                    DoMessage((UserFavoriteMessage)msg);
                    break;
                case MessageID.UsersInfoResponse:
                    UpdateItemList(DataRuntime.UserFavoriteList);
                    break;
            }
        }

        void DoMessage(UserFavoriteMessage message)
        {
            // Only favourites made by the local user change this list; messages where someone else
            // follows or unfollows are ignored.
            if (message._fromUserId == DataRuntime.UserData._id)
            {
                if (message._action == (byte)UserFavoriteMessage.ACTION.ADD)
                {
                    AddItem(message._toUserId);
                }
                else if (message._action == (byte)UserFavoriteMessage.ACTION.REMOVE)
                {
                    RemoveItem(message._toUserId);
                }
            }
        }

        /// <summary>
        /// Can run more than once: AddItem skips users that already have a row, so a later pass
        /// only adds users whose profiles have arrived since.
        /// </summary>
        void UpdateItemList(List<int> users)
        {
            foreach (var user in users)
            {
                if (DataRuntime.UserDataMap.ContainsKey(user))
                {
                    AddItem(user);
                }
            }
        }

        /// <summary>
        /// Unknown IDs are ignored, so a repeated remove message does nothing.
        /// </summary>
        void RemoveItem(int userID)
        {
            if (itemMap.ContainsKey(userID))
            {
                Destroy(itemMap[userID]);
                itemMap.Remove(userID);
            }
        }

        void AddItem(int userID)
        {
            if (itemMap.ContainsKey(userID) || !DataRuntime.UserDataMap.ContainsKey(userID))   //资料未到时，UsersInfoResponse再加
            {
                return;
            }
            UserData userData = DataRuntime.UserDataMap[userID];
            // Clones are placed under the template's parent, so they line up in the same list.
            var item = Instantiate(AttentionItemTemplate, AttentionItemTemplate.transform.parent).GetComponent<AttentionItem>();
            item.NickName.text = userData._nickname;
            item.Sign.text = "ID:" + userData._id;
            item.Distance.text = Utilities.CalculateDistance(userData._longitude, userData._latitude);
            item.gameObject.SetActive(true);
            item.UserID = userData._id;
            // The head image is the icon of the prop whose ID equals _headImageIndex; without that
            // prop the row keeps the template's image and only a warning is logged.
            if (DataRuntime.PropMap.ContainsKey(userData._headImageIndex))
            {
                LoadImage.LoadTexture(DataRuntime.PropMap[userData._headImageIndex]._icon, item.Head.gameObject, this);
            }
            else
            {
                Debug.LogWarning("DataRuntime.PropMap didn't contain _headImageIndex=" + userData._headImageIndex);
            }

            // Keyed by the profile's _id, which equals userID here because it came from
            // UserDataMap[userID].
            itemMap.Add(userData._id, item.gameObject);
        }
    }
}
