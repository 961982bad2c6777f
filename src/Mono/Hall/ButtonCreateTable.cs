/*
 * Opens a table-creation dialog, for the room this button is bound to, when the button is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
    class ButtonCreateTable : MonoBehaviour, IPointerClickHandler
    {
        public int RoomID { set; get; }
        public CreateTableDialogManager CreateTableDialogPrefab { get; set; }
        public GameObject UserDefineTableDialogPrefab { get; set; }

        /// <summary>
        /// The click is logged first. Rooms of type 0 need an unexpired VIP time. If it lies before
        /// server time, a message with a shop button is shown and no dialog opens; otherwise the
        /// user-defined dialog opens. Other room types open the standard dialog, and either dialog
        /// receives RoomID.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            AnalyticCustom.CreateTableBtnClick(RoomID);
            if (DataRuntime.RoomMap[RoomID]._type == 0)
            {
                if (DataRuntime.UserData._vipDueTime < DataRuntime.ServerTimeNow)
                {
                    MessageBoxManager.ShowMessageDialog("只有VIP才能创建自建房", ShopManager.ShowRMBDialog, "我要开通VIP");
                    return;
                }
                UserDefineTableDialogManager win = DialogManager.CreateDialog<UserDefineTableDialogManager>(UserDefineTableDialogPrefab);
                win.RoomID = RoomID;
            }
            else
            {
                CreateTableDialogManager win = DialogManager.CreateDialog<CreateTableDialogManager>(CreateTableDialogPrefab);
                win.RoomID = RoomID;
            }
        }
    }
}
