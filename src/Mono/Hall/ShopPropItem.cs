/*
 * Displays one shop entry and handles buying it. The property setters write the name, price,
 * description and currency icon straight into their UI elements, so those elements must be
 * assigned before the properties are set. HandleBuy first asks ShopManager.IsMoneyEnough, which
 * shows its own shortfall dialog. Only when the check passes does it open a confirmation whose
 * callback, Buy, sends a one-unit GoodsBuyMessage for GoodsID. Analytics are logged both on the
 * click and on the confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
    class ShopPropItem : MonoBehaviour
    {
        public int GoodsID { get; set; }

        public GoodsData Goodsdata { get; set; }

        public Text NameText;
        private string goodsName;
        public string GoodsName
        {
            get
            {
                return goodsName;
            }
            set
            {
                goodsName = value;
                NameText.text = value;
            }
        }

        public Text PriceText;
        private int price;
        public int Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
                // The display text goes through Utilities.FormatNum, while the raw value stays in
                // price for the balance check.
                PriceText.text = Utilities.FormatNum(value);
            }
        }

        public Text DescriptionText;
        public string Description
        {
            set
            {
                DescriptionText.text = value;
            }
        }

        public Image PropImg;

        public GameObject BtnBuy;
        public GameObject HasBuy;

        public Image[] Icons;
        private byte priceType;
        public byte PriceType
        {
            get
            {
                return priceType;
            }
            set
            {
                // Each icon in Icons gets the sprite at index value of the shop dialog's
                // IconSprite, so ShopDialogManager.Instance must exist and value must be a valid
                // index.
                foreach (Image Icon in Icons)
                {
                    Icon.sprite = ShopDialogManager.Instance.IconSprite[value];
                    priceType = value;
                }
            }
        }

        private void Start()
        {
            // Resets placement and scale after the item has been parented into the list.
            RectTransform rect = GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
        }
        public void HandleBuy()
        {
            if (ShopManager.IsMoneyEnough(priceType, price))
            {
                MessageBoxManager.ShowMessageDialog(string.Format("确定购买{0}", goodsName), Buy, "确定");
            }

            // Logged whether or not the balance check passed.
            AnalyticCustom.GoodsBuy(Goodsdata, "点击购买");
        }

        private void Buy()
        {
            GoodsBuyMessage message = new GoodsBuyMessage();
            message._count = 1;
            message._goodsId = GoodsID;
            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send GoodsBuyMessage. _Count={0}, _GoodID={1}", message._count, message._goodsId);
            MessageBoxManager.ShowLoading("购买中");

            AnalyticCustom.GoodsBuy(Goodsdata, "确定购买");
        }
    }
}
