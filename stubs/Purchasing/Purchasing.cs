// Stands in for Unity IAP (UnityEngine.Purchasing), the part IAPHelper calls. It is a billing stand-in that
// answers unpaid: every purchase fails as declined. Only a test's own call, UnityPurchasing.StandInPaysFromNowOn(true),
// makes it pay; then ProcessPurchase gets the product.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string inid, ProductType intype)
		{
			id = inid;
			type = intype;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public bool availableToPurchase { get; }

		internal Product(ProductDefinition indefinition)
		{
			definition = indefinition;
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		List<Product> all = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> indefinitions)
		{
			foreach (ProductDefinition definition in indefinitions) {
				all.Add(new Product(definition));
			}
		}

		// null for an id the store does not sell
		public Product WithID(string inid)
		{
			return all.Find(product => product.definition.id == inid);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product inproduct)
		{
			purchasedProduct = inproduct;
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored, so each call returns a new empty builder.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule infirst, params IPurchasingModule[] inrest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string inid, ProductType intype)
		{
			definitions.RemoveAll(definition => definition.id == inid);
			definitions.Add(new ProductDefinition(inid, intype));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool pays;

		// Test hook: only a test's own call makes the store pay
		public static void StandInPaysFromNowOn(bool inpays)
		{
			pays = inpays;
		}

		/// <summary>
		/// Unity IAP initializes asynchronously; this stub calls OnInitialized or
		/// OnInitializeFailed before returning.
		/// </summary>
		public static void Initialize(IStoreListener inlistener, ConfigurationBuilder inbuilder)
		{
			if (inbuilder.definitions.Count == 0) {
				inlistener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			inlistener.OnInitialized(new StoreController(inlistener, inbuilder.definitions), new ExtensionProvider());
		}

		class ExtensionProvider : IExtensionProvider
		{
		}

		class StoreController : IStoreController
		{
			IStoreListener listener;

			public ProductCollection products { get; }

			public StoreController(IStoreListener inlistener, List<ProductDefinition> indefinitions)
			{
				listener = inlistener;
				products = new ProductCollection(indefinitions);
			}

			public void InitiatePurchase(string inproductId)
			{
				Product product = products.WithID(inproductId);
				if (product == null) {
					listener.OnPurchaseFailed(new Product(new ProductDefinition(inproductId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
					return;
				}
				InitiatePurchase(product);
			}

			public void InitiatePurchase(Product inproduct)
			{
				if (inproduct == null || products.WithID(inproduct.definition.id) == null) {
					listener.OnPurchaseFailed(inproduct, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!pays) {
					Debug.Log("[store] purchase declined: " + inproduct.definition.id);
					listener.OnPurchaseFailed(inproduct, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				Debug.Log("[store] purchase paid: " + inproduct.definition.id);
				// The returned result is ignored: a Pending purchase is not kept or delivered
				// again, as Unity IAP would, and the call completes synchronously.
				listener.ProcessPurchase(new PurchaseEventArgs(inproduct));
			}
		}
	}
}
