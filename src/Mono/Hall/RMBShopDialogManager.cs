/*
 * Lists goods priced in real money (_priceType 0) as purchase items and starts an in-app purchase
 * when one is bought. Start hides the template, clones one RMBShopItem per goods into
 * PropListContent, and activates the clones together after a 0.1 s delay. GoodsBuy replies hide
 * the loading overlay.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Client.Mono.Hall
{
    public class RMBShopDialogManager : DialogBase
    {
        public Transform PropListContent;

        public GameObject PropItemTemplate;

        Dictionary<int, RMBShopItem> map = new Dictionary<int, RMBShopItem>();

        void Start()
        {
            base.Start();
            // Clones of an inactive template start inactive, so items stay hidden until the
            // delayed SetActive call.
            PropItemTemplate.SetActive(false);

            Init(DataRuntime.GoodsMap.Where(x => x.Value._priceType == 0).Select(x => x.Value).ToList());

            DataRuntime.AddObserver(this, MessageID.MyPropUpdate);
            DataRuntime.AddObserver(this, MessageID.GoodsBuy);
        }

        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.MyPropUpdate:
                    break;
                case MessageID.GoodsBuy:
                    MessageBoxManager.HideLoading();
                    break;
                default:
                    break;
            }
        }

        void Init(List<GoodsData> goodsList)
        {
            foreach (GoodsData goods in goodsList)
            {
                AddProp(goods);
            }

            //为了特殊处理 丰富度
            Invoke("SetActive", 0.1f);
        }

        void SetActive()
        {
            foreach (KeyValuePair<int, RMBShopItem> goods in map)
            {
                goods.Value.gameObject.SetActive(true);
            }
        }

        void AddProp(GoodsData goodsData)
        {
            RMBShopItem item = Instantiate(PropItemTemplate, PropListContent).GetComponent<RMBShopItem>();

            item.GoodsID = goodsData._id;
            item.Goodsdata = goodsData;
            item.GoodsName = goodsData._name;
            // Prices are divided by 100 with integer division: 12800 shows as "128元" and 999 as
            // "9元".
            item.Price = goodsData._price / 100;
            item.Description.text = goodsData._desp;
            // The wild badge appears only for a price of exactly 12800; the limit badge appears
            // for 32800 and above.
            item.GiftWild.SetActive(goodsData._price == 12800);
            item.GiftLimit.SetActive(goodsData._price >= 32800);

            LoadImage.LoadTexture(goodsData._icon, item.PropImg.gameObject, this);

            // Keyed by goods id. With a duplicate id, only the last item is kept here, so only
            // that one is activated by SetActive.
            map[item.GoodsID] = item;
        }
    }

    internal class RMBShopItem : MonoBehaviour
    {
        public int GoodsID
        {
            set;
            get;
        }

        public GoodsData Goodsdata { set; get; }

        public Text NameText;
        public Text PriceText;
        public Text Description;
        public Image PropImg;
        public GameObject GiftWild;
        public GameObject GiftLimit;

        string goodsName;
        public string GoodsName
        {
            set
            {
                goodsName = value;
                NameText.text = value;
            }
            get
            {
                return goodsName;
            }
        }

        int price;
        public int Price
        {
            set
            {
                price = value;
                PriceText.text = string.Format("{0}元", Utilities.FormatNum(value)) ;
            }
            get
            {
                return price;
            }

        }

        private void Start()
        {
            RectTransform rect = this.GetComponent<RectTransform>();
            // Resets position and scale after the clone is parented under the list content.
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;

        }

        public void HandleBuy()
        {
            AnalyticCustom.GoodsBuy(Goodsdata, "点击购买");
            // GoodsID must still be present in DataRuntime.GoodsMap when the button is pressed.
            Purchase.IAP.Purchase(DataRuntime.GoodsMap[GoodsID]);
        }
    }
}
