/*
 * Shows the local user's bag as one row per prop, cloned from an inactive template under
 * ItemContent. InitBag walks DataRuntime.MyBagMap (prop ID to count), skips IDs missing from
 * PropMap and props of type 4 or 5, and creates or refreshes rows through UpdateItem. On each
 * MyPropUpdate message a prop whose real count has dropped to zero loses its row, and then the
 * whole bag is walked again to refresh the counts.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
	class BagDialogManager : DialogBase {
        public BagPropItem ItemTemplate;
        public Transform ItemContent;

        /// <summary>
        /// Row per prop ID, reused by UpdateItem so that repeated InitBag passes update existing
        /// rows in place.
        /// </summary>
        Dictionary<int, BagPropItem> itemMap = new Dictionary<int, BagPropItem>();
		void Start () {
            base.Start();
            ItemTemplate.gameObject.SetActive(false);

            InitBag(DataRuntime.MyBagMap);

            DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
        }

        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.MyPropUpdate:
                    var myPropUpdateMessage = (MyPropUpdateMessage)msg;
                    // InitBag never removes rows, so a prop whose count reaches zero has to be
                    // destroyed here or its old row would stay on screen.
                    if (myPropUpdateMessage._realCount == 0 && itemMap.ContainsKey(myPropUpdateMessage._propId))
                    {
                        Destroy(itemMap[myPropUpdateMessage._propId].gameObject);
                        itemMap.Remove(myPropUpdateMessage._propId);
                    }
                    InitBag(DataRuntime.MyBagMap);
                    break;
            }
        }

        void InitBag(Dictionary<int, int> bag)
        {
            var propMap = DataRuntime.PropMap;
            foreach (var propID in bag)
            {
                if (propMap.ContainsKey(propID.Key))
                {
                    var prop = propMap[propID.Key];

                    if(prop._type == 4 || prop._type == 5)   //极光道具不显示在列表中
                    {
                        continue;
                    }

                    UpdateItem(prop, propID.Value);
                }
                else
                {
                    Debug.LogWarning("PropMap Didn't contain PropID:" + propID.Key);
                }
            }
        }

        void UpdateItem(PropData data, int count)
        {   
            BagPropItem item;
            // An existing row is reused; otherwise a new clone is made under ItemContent and
            // activated below.
            if (itemMap.ContainsKey(data._id))
            {
                item = itemMap[data._id];
            }
            else
            {
                item = Instantiate(ItemTemplate, ItemContent);
            }
            item.gameObject.SetActive(true);
            item.Description.text = data._info;
            item.PropID = data._id;
            item.Name.text = data._name;
            item.PropNumber = count;
            // The indexer both registers a new clone and harmlessly rewrites an existing entry
            // with the same object.
            itemMap[item.PropID] = item;
        }

    }
}
