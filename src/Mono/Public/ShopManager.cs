/*
 * Opens the gold shop, diamond shop and gift-bag dialogs through DialogManager, and checks the
 * user's balance before a purchase. The two shop prefabs are loaded once, in the static
 * constructor on first use of the class. Each gift-bag prefab is loaded from Resources on every
 * call.
 */
using Game.Client.Mono.Hall;
using UnityEngine;
using UnityEngine.UI;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Public
{
    static class ShopManager 
    {
        // 金币商城预设体
        static GameObject ShopDialog;
        // 钻石商城预设体
        static GameObject RMBShopDialog;

        static ShopManager(){
            ShopDialog = Resources.Load<GameObject>("ShopDialog/ShopDialog");
            RMBShopDialog = Resources.Load<GameObject>("ShopDialog/RMBShopDialog");
        } 
    
        //show the RMBShop Dialog
        public static void ShowRMBDialog() {
           DialogManager.CreateDialog(RMBShopDialog);
        }

        //show the Shop Dialog
        public static void ShowShopDialog() {
            DialogManager.CreateDialog(ShopDialog);
        }

        /// <summary>
        /// 判断金额是否足够
        /// </summary>
        /// <param name="priceType">金币或者钻石</param>
        /// <param name="price"></param>
        /// <returns></returns>
        public static bool IsMoneyEnough(int priceType,int price)
        {
            // Price type 2 is checked against gold (_money) and type 1 against diamonds
            // (_diamond); any other type returns true without a check. On a shortfall a dialog
            // linking to the matching shop appears and false is returned, e.g. 500 gold against a
            // type-2 price of 800. Callers therefore do not need a message of their own.
            if (priceType == 2)
            {
                if (DataRuntime.UserData._money < price)
                {
                    MessageBoxManager.ShowMessageDialog("您的金币不足", ShowShopDialog, "去商城");
                    return false;
                }
            }
            if(priceType == 1)
            {
                if (DataRuntime.UserData._diamond < price)
                {
                    MessageBoxManager.ShowMessageDialog("您的钻石不足", ShowRMBDialog, "去商城");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 弹出首冲礼包
        /// </summary>
        public static void ShowFirstRechargeGift()
        {
            DialogManager.CreateDialog(Resources.Load<GameObject>("GiftBag/FirstRechargeGift"));
        }
        /// <summary>
        /// 弹出128充值礼包
        /// </summary>
        public static void ShowRecharge128Gift()
        {
            DialogManager.CreateDialog(Resources.Load<GameObject>("GiftBag/Recharge128Gift"));
        }
        /// <summary>
        /// 弹出328充值礼包
        /// </summary>
        public static void ShowRecharge328Gift()
        {
            DialogManager.CreateDialog(Resources.Load<GameObject>("GiftBag/Recharge328Gift"));
        }
    }
}
