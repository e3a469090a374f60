/*
 * Registers one consumable product per coin pack with Unity IAP in Start and keeps the store
 * controller once OnInitialized reports success. BuyProductID can only start a purchase after
 * that, and only for a product the store lists as available. In every other case it opens the
 * purchase feedback dialog with -1, and so do failed purchases and delivered ids that map to no
 * coins. ProcessPurchase turns the numeric suffix of the product id into a coin amount through
 * packCoins and passes it to AppDirector.BoughtCoin.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the coin packs through Unity IAP. Sits on AppDirector's object; products are
/// CurrencyIAPPrefix + 1..NumberOfCurrencyIAPs, all consumable.
/// </summary>
public class IAPHelper : MonoBehaviour, IStoreListener
{
	// Coins of each pack, by pack number (index 0 unused)
	static int[] packCoins = { 0, 300, 800, 2000, 5000, 12000 };

	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	void Start()
	{
		// A second Start on the same component does not initialize the store again.
		if (IsInitialized()) {
			return;
		}

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int index = 1; index <= GameConfig.NumberOfCurrencyIAPs; index++) {
			builder.AddProduct(GameConfig.CurrencyIAPPrefix + index, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		return storeController != null && storeExtensions != null;
	}

	public void BuyProductID(string inproductId)
	{
		if (IsInitialized()) {
			Product product = storeController.products.WithID(inproductId);
			if (product != null && product.availableToPurchase) {
				storeController.InitiatePurchase(product);
				return;
			}
		}

		// Store not ready or no such product
		FindObjectOfType<AppDirector>().OpenPurchaseFeedbackDialog(-1);
	}

	public void OnInitialized(IStoreController incontroller, IExtensionProvider inextensions)
	{
		storeController = incontroller;
		storeExtensions = inextensions;
	}

	public void OnInitializeFailed(InitializationFailureReason inerror)
	{
		Debug.Log("IAP init failed: " + inerror);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inargs)
	{
		int earnedGold = CoinsOfProduct(inargs.purchasedProduct.definition.id);
		if (earnedGold > 0) {
			FindObjectOfType<AppDirector>().BoughtCoin(earnedGold);
		} else {
			FindObjectOfType<AppDirector>().OpenPurchaseFeedbackDialog(-1);
		}
		// Complete is returned even when no coins were given, so Unity IAP treats the purchase as
		// finished rather than pending.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product inproduct, PurchaseFailureReason infailureReason)
	{
		Debug.Log("IAP purchase failed: " + infailureReason);
		FindObjectOfType<AppDirector>().OpenPurchaseFeedbackDialog(-1);
	}

	// "bb.thlthw.gold_3" -> 2000; 0 for an id that is no pack
	private int CoinsOfProduct(string inproductId)
	{
		if (inproductId == null || !inproductId.StartsWith(GameConfig.CurrencyIAPPrefix)) {
			return 0;
		}
		int packIndex;
		// The text after the prefix must be a whole integer. A suffix such as "3x" gives 0 coins.
		if (!int.TryParse(inproductId.Substring(GameConfig.CurrencyIAPPrefix.Length), out packIndex)) {
			return 0;
		}
		// Suffix 0, or suffix 6 with this six-entry table, gives 0. Suffix 3 gives packCoins[3] =
		// 2000, but only while NumberOfCurrencyIAPs is at least 3.
		if (packIndex < 1 || packIndex >= packCoins.Length || packIndex > GameConfig.NumberOfCurrencyIAPs) {
			return 0;
		}
		return packCoins[packIndex];
	}
}
