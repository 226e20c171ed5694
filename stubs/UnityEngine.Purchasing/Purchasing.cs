// Stand-in for Unity IAP (UnityEngine.Purchasing), the old four-method IStoreListener form,
// written from the game's calls (src/Purchaser.cs). It is a billing stand-in that always answers
// unpaid: the store initialises at once and lists exactly the products that were added, and every
// purchase fails with UserCancelled. Only a test's own call of StoreStandIn.AcceptNextPurchase()
// can make the next purchase (that one only) go through to ProcessPurchase; no setting,
// environment variable or game code arms it. Restoring finds nothing to restore.

using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal List<string> ids = new List<string>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			ids.Add(id);
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public bool availableToPurchase { get; internal set; }
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();

		public Product WithID(string id)
		{
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener);
			foreach (string id in builder.ids)
			{
				store.products.all.Add(new Product
				{
					availableToPurchase = true,
					definition = new ProductDefinition { id = id, storeSpecificId = id },
					metadata = new ProductMetadata { localizedPriceString = "$1.99" }
				});
			}
			listener.OnInitialized(store, store);
		}
	}

	// the one test hook: arms exactly the next purchase
	public static class StoreStandIn
	{
		internal static bool accept_next;

		public static void AcceptNextPurchase()
		{
			accept_next = true;
		}
	}

	internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		IStoreListener listener;

		public ProductCollection products { get; } = new ProductCollection();

		internal Store(IStoreListener listener)
		{
			this.listener = listener;
		}

		public void InitiatePurchase(Product product)
		{
			bool accept = StoreStandIn.accept_next;
			StoreStandIn.accept_next = false;
			if (accept)
			{
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
			else
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
			}
		}

		public T GetExtension<T>()
		{
			return (T)(object)this;
		}

		// nothing was bought here, so nothing is restored
		public void RestoreTransactions(Action<bool> callback)
		{
			callback(true);
		}
	}
}
