/*
 * Represents one table type in a room's create list. A click looks up that type's price in
 * DataRuntime.RoomMap. It then either asks the user to confirm the cost or calls Create at once.
 * Create sends a CreateTableMessage with RoomID and TableType and shows a loading box.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;
using System.Linq;

namespace Game.Client.Mono.Hall
{
    public class TableCreateItem : MonoBehaviour, IPointerClickHandler
    {
        public int RoomID { get; set; }

        public int TableType { get; set; }

        /// <summary>
        /// 点击直接创建桌子
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Takes the first table type whose _id equals TableType; if none matches, ToArray()[0]
            // throws IndexOutOfRangeException.
            var tableTypeData = DataRuntime.RoomMap[RoomID]._tableTypes.Where(o => o._id == TableType).ToArray()[0];
            AnalyticCustom.CreateTable(RoomID, tableTypeData._name, "创建桌子");
            if (tableTypeData._price > 0)
            {
                // In the wording, priceType 0 is shown as gold and any other value as diamonds.
                MessageBoxManager.ShowMessageDialog(string.Format("确认花费<color='red'>{0}{1}</color>创建房间"
                    , tableTypeData._price, tableTypeData._priceType == 0 ? "金币" : "钻石")
                    , Create, "确定");
            }
            else
            {
                Create();
            }

        }

        private void Create()
        {
            CreateTableMessage createRoom = new CreateTableMessage();
            createRoom._roomId = RoomID;
            createRoom._roomTypeId = this.TableType;
            DataRuntime.SendMessage(createRoom);
            Debug.LogFormat("Send CreateTableMessage, _roomId={0}, _roomTypeId={1}", RoomID, this.TableType);
            MessageBoxManager.ShowLoading("创建中");
        }
    }
}
