/*
 * Shows the gold and diamond shop: goods with a _priceType other than 0, split into prop, head and
 * skin tabs, with the player's balances on top. The static Instance keeps one shop alive at a
 * time. Start fills the balances, starts the Init coroutine that builds the items after a short
 * delay, and subscribes to updates. InitTab should be set before Start, since it picks the tab
 * TabManager opens first. Purchase and bag updates mark head and skin items as owned through
 * goodsItemMap.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Hall
{
    public class ShopDialogManager : DialogBase
    {
        public static ShopDialogManager Instance;
        public Text GoldNum;
        public Text DiamonNum;
        public Transform PropListContent;
        public Transform HeadImgContent;
        public Transform SkinContent;

        public GameObject PropItemTemplate;
        public GameObject SkinItemTemplate;
        public GameObject HeadItemTemplate;

        public Sprite[] IconSprite;

        public TabManager Tab;
        public FirstTab InitTab
        {
            set;
            get;
        }

        public enum FirstTab
        {
            Prop,
            Head,
            Skin
        }

        void Start()
        {
            // Opening a second shop destroys the previous one before this one takes over Instance.
            if (Instance)  //如果同时打开多个商店
            {
                Destroy(Instance.gameObject);
            }

            base.Start();
            Instance = this;
            PropItemTemplate.SetActive(false);
            SkinItemTemplate.SetActive(false);
            HeadItemTemplate.SetActive(false);

            InitUserInfo();
            StartCoroutine(Init(DataRuntime.GoodsMap.Where(x => x.Value._priceType != 0).Select(x => x.Value).ToList()));

            DataRuntime.AddObserver(this, MessageID.UpdateUserInfo);
            DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
            DataRuntime.AddObserver(this, MessageID.GoodsBuy);
            // Set at the end of Start, so the creator of the dialog must assign InitTab right
            // after instantiating it.
            Tab.InitActiveIndex = (short)InitTab;
        }

        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.UpdateUserInfo:
                    InitUserInfo();
                    break;
                case MessageID.MyPropUpdate:
                    DoMessage((MyPropUpdateMessage)msg);
                    break;
                case MessageID.GoodsBuy:
                    DoMessage((GoodsBuyMessage)msg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// One item per goods id, filled by AddProp; InitBuyStatus looks items up here.
        /// </summary>
        Dictionary<int, ShopPropItem> goodsItemMap = new Dictionary<int, ShopPropItem>();


        void DoMessage(MyPropUpdateMessage message)
        {
            InitUserInfo();
            // Balances are refreshed on each bag change; item status is updated only for goods
            // known to GoodsMap.
            if (DataRuntime.GoodsMap.ContainsKey(message._propId))
            {
                var goods = DataRuntime.GoodsMap[message._propId];
                bool hasBuy = DataRuntime.MyBagMap.ContainsKey(goods._id);
                // When hasBuy is false, InitBuyStatus leaves the item unchanged.
                InitBuyStatus(goods, hasBuy);
            }
        }

        void DoMessage(GoodsBuyMessage message)
        {
            MessageBoxManager.HideLoading();
            Debug.LogFormat("Get GoodsBuyMessage, _goodsId={0}, _count={1}", message._goodsId, message._count);

            if (DataRuntime.GoodsMap.ContainsKey(message._goodsId))
            {
                GoodsData goods = DataRuntime.GoodsMap[message._goodsId];

                MessageBoxManager.Toast(string.Format("成功购买<color='yellow'>{0}</color>", goods._name));
                AnalyticCustom.GoodsBuy(goods, "购买成功");

                // A successful buy marks the goods as owned without consulting the bag.
                InitBuyStatus(goods, true);
            }
        }

        void InitBuyStatus(GoodsData goodsData, bool hasBuy)
        {
            // Only heads (2) and skins (3) are one-time purchases. The item for the goods id must
            // already be in goodsItemMap, and an owned state is not reverted here.
            if (goodsData._type == 3 || goodsData._type == 2)
            {
                if (hasBuy)
                {
                    goodsItemMap[goodsData._id].HasBuy.SetActive(true);
                    goodsItemMap[goodsData._id].BtnBuy.SetActive(false);
                }
            }
        }

        void InitUserInfo()
        {
            GoldNum.text = Utilities.FormatNum(DataRuntime.UserData._money);
            DiamonNum.text = Utilities.FormatNum(DataRuntime.UserData._diamond);
        }

        IEnumerator Init(List<GoodsData> goodsList)
        {
            //等待Tab初始化数据
            yield return new WaitForSeconds(Time.deltaTime);

            foreach (GoodsData goods in goodsList)
            {
                AddProp(goods);
            }
        }

        void AddProp(GoodsData goodsData)
        {
            Transform contentParent;
            GameObject propTemplate = PropItemTemplate;

            // Type 1 goes to the prop list with the default template, 2 to heads and 3 to skins;
            // other types are skipped.
            switch (goodsData._type)
            {
                case 1:
                    contentParent = PropListContent;
                    break;
                case 2:
                    contentParent = HeadImgContent;
                    propTemplate = HeadItemTemplate;
                    break;
                case 3:
                    contentParent = SkinContent;
                    propTemplate = SkinItemTemplate;
                    break;
                default:
                    return;
            }
            ShopPropItem item = Instantiate(propTemplate, contentParent).GetComponent<ShopPropItem>();
            // Heads and skins already in MyBagMap show the owned marker instead of the buy button.
            if (goodsData._type == 2 || goodsData._type == 3)
            {
                bool hasBuy = DataRuntime.MyBagMap.ContainsKey(goodsData._id);
                item.HasBuy.SetActive(hasBuy);
                item.BtnBuy.SetActive(!hasBuy);
            }
            item.GoodsID = goodsData._id;
            item.GoodsName = goodsData._name;
            item.Description = goodsData._desp;
            item.Price = goodsData._price;
            item.PriceType = goodsData._priceType;
            item.Goodsdata = goodsData;
            string animation = string.Empty;
            if (DataRuntime.PropMap.ContainsKey(goodsData._id))
            {
                animation = DataRuntime.PropMap[goodsData._id]._animation;
            }
            // Skins show their PropMap animation asset instead of the goods icon. Without a
            // PropMap entry, the path stays empty.
            LoadImage.LoadTexture(goodsData._type == 3 ? animation : goodsData._icon, item.PropImg.gameObject, this);
            item.gameObject.SetActive(true);

            goodsItemMap[item.GoodsID] = item;
        }
    }
}
