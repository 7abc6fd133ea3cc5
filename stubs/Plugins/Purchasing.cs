// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it is asked for and answers unpaid; only a test's own FakeStore.ApproveNextPurchase() lets one purchase go through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public interface IPurchasingModule { }
	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

		// The store the build targets (in Unity a build setting), whose ids and receipt form the store uses; this build is for Amazon's.
		public static string TargetStore = AmazonApps.Name;
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AmazonApps { public const string Name = "AmazonAppStore"; }

	// A product's id in each store, by store name.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, string store) { byStore[store] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	// The store's title, description and price of a product; this store has none to send.
	public class ProductMetadata { }

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		internal ProductCollection(List<Product> all) { this.all = all; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = storeIDs.FirstOrDefault(s => s.Key == StandardPurchasingModule.TargetStore).Value ?? id;
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Reports the products asked for as the store's catalogue; with none asked for there is nothing to sell.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			var store = new FakeStore(listener, builder.products.Select(d => new Product(d)).ToList());
			listener.OnInitialized(store, store);
		}
	}

	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static bool approveNext;

		// Test hook: the next InitiatePurchase is paid (nothing in the game or the start calls this).
		public static void ApproveNextPurchase() { approveNext = true; }

		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal FakeStore(IStoreListener listener, List<Product> products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		// Declined unless a test approved it; a paid purchase gets a new transaction and a receipt in the target store's form:
		// Amazon's Payload an object holding receiptId (the transaction), Google Play's a JSON string holding json and signature.
		public void InitiatePurchase(Product product)
		{
			if (!approveNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
			approveNext = false;
			bool amazon = StandardPurchasingModule.TargetStore == AmazonApps.Name;
			string transaction = (amazon ? "" : "GPA.") + Guid.NewGuid().ToString("N");
			string purchaseData = MiniJSON.Json.Serialize(new Dictionary<string, object> {
				{ "orderId", transaction }, { "productId", product.definition.storeSpecificId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 },
				{ "purchaseToken", Guid.NewGuid().ToString("N") } });
			product.transactionID = transaction;
			product.receipt = MiniJSON.Json.Serialize(new Dictionary<string, object> {
				{ "Store", StandardPurchasingModule.TargetStore }, { "TransactionID", transaction },
				{ "Payload", amazon ? (object)new Dictionary<string, object> { { "receiptId", transaction }, { "userId", "amazon-user" }, { "isSandbox", false } }
					: MiniJSON.Json.Serialize(new Dictionary<string, object> { { "json", purchaseData }, { "signature", "" } }) } });
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

		// Nothing was bought before on this store, so there is nothing to restore.
		public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }
	}
}
