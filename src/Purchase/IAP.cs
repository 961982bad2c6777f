/*
 * Buys one diamond-shop item through Unity IAP. Purchase keeps a single shared listener, remembers
 * the goods and shows a loading box. It then either initializes the store with that product or,
 * once a controller exists, starts the purchase at once. OnInitialized stores the controller and
 * starts the purchase. The failure callbacks and the paid callback hide the loading box, and a
 * paid purchase stores its receipt locally for the server to verify.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Game.Client.Mono.Public;

namespace Purchase
{
	/// <summary>
	/// 应用内购买（Unity IAP）：钻石商城的商品交给商店支付
	/// </summary>
	public class IAP : IStoreListener
	{
		private static IAP instance;
		private IStoreController controller;
		private GoodsData goods;

		public static void Purchase(GoodsData goods)
		{
			if (instance == null)
			{
				instance = new IAP();
			}
			instance.goods = goods;
			MessageBoxManager.ShowLoading("支付中");
			if (instance.controller == null)
			{
				ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				builder.AddProduct(goods._id.ToString(), ProductType.Consumable);
				UnityPurchasing.Initialize(instance, builder);
			}
			else
			{
				instance.controller.InitiatePurchase(goods._id.ToString());
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			controller.InitiatePurchase(goods._id.ToString());
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogWarning("IAP initialize failed: " + error);
			MessageBoxManager.HideLoading();
			MessageBoxManager.ShowMessageDialog("无法连接商店，请稍后再试");
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Debug.Log("IAP paid: " + e.purchasedProduct.definition.id);
			MessageBoxManager.HideLoading();
			//收据待服务器验证
			LocalStorage.AddUnVerifyReceiptApple(e.purchasedProduct.definition.id, e.purchasedProduct.receipt);
			// Complete tells the store that the purchase is finished; from here the receipt waits
			// in LocalStorage.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.LogWarningFormat("IAP purchase failed: {0}, {1}", product.definition.id, reason);
			MessageBoxManager.HideLoading();
			MessageBoxManager.ShowMessageDialog(string.Format("购买{0}失败，未支付", goods._name));
		}
	}
}
