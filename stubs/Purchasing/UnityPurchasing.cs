// Stand-in for Unity IAP's purchasing API and the store behind it (billing not rebuilt). The store
// lists every product it is given at one flat price and answers every purchase it is asked for as
// unpaid (PaymentDeclined). A payment only goes through when a test calls StandInStore.CompletePurchase
// for a product the game asked for; the listener then gets ProcessPurchase with a receipt. Purchases
// the listener keeps Pending stay with the store until ConfirmPendingPurchase, and are delivered again
// on the next Initialize, as the store does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => list.FirstOrDefault(p => p.definition.storeSpecificId == id);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public HashSet<ProductDefinition> products => new HashSet<ProductDefinition>(definitions);

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => StandInStore.Initialize(listener, builder);
    }

    /// <summary>The store behind the stand-in; its public members other than the interfaces are the stand-in's own.</summary>
    public static class StandInStore
    {
        /// <summary>The flat price the stand-in store lists every product at.</summary>
        public const decimal Price = 0.99m;
        public const string CurrencyCode = "USD";

        static Controller current;
        static readonly List<string> asked = new List<string>();
        static readonly List<string> pending = new List<string>();
        static int transactions;

        /// <summary>Product ids the game asked the store to sell, in order.</summary>
        public static IReadOnlyList<string> Asked => asked;

        /// <summary>Paid purchases the game has not confirmed yet.</summary>
        public static IReadOnlyList<string> Pending => pending;

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.definitions
                .GroupBy(d => d.id).Select(g => g.First())
                .Select(d => new Product(d, new ProductMetadata("$" + Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), d.id, "", CurrencyCode, Price)))
                .ToList();
            current = new Controller(listener, new ProductCollection(products));
            listener.OnInitialized(current, current);

            // A paid purchase left unconfirmed is delivered again.
            foreach (var id in pending.ToArray())
            {
                var product = current.products.WithID(id);
                if (product != null) Deliver(product);
            }
        }

        /// <summary>The stand-in's own call (tests only): the player pays for a product the game asked for.</summary>
        public static void CompletePurchase(string productId)
        {
            if (current == null) throw new InvalidOperationException("the store is not initialised");
            if (!asked.Contains(productId)) throw new InvalidOperationException("the game never asked for " + productId);
            var product = current.products.WithID(productId) ?? throw new InvalidOperationException("no product " + productId);
            asked.Remove(productId);
            product.transactionID = "standin." + (++transactions);
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + productId + "\"}";
            pending.Add(productId);
            Deliver(product);
        }

        static void Deliver(Product product)
        {
            if (current.listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                pending.Remove(product.definition.id);
        }

        /// <summary>Forgets every request, payment and the listener (between tests).</summary>
        public static void ResetStandIn()
        {
            current = null;
            asked.Clear();
            pending.Clear();
            transactions = 0;
        }

        class Controller : IStoreController, IExtensionProvider
        {
            internal readonly IStoreListener listener;

            public Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                asked.Add(product.definition.id);
                Debug.Log("Billing stand-in: purchase of " + product.definition.id + " asked for; not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) pending.Remove(product.definition.id);
            }

            public T GetExtension<T>() where T : class => null;
        }
    }
}
