// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): an in-process store that
// answers purchases on the next frame with a receipt; the validator refuses every receipt nobody marked paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    /// <summary>
    /// Only Complete is defined here. Unity IAP also has Pending, which keeps a purchase open until
    /// the controller confirms it.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored and the builder starts empty, whereas Unity IAP uses
        /// the modules to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Later(() =>
            {
                if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var c = new StandInStore.Controller(listener);
                foreach (var d in builder.products) c.products.list.Add(new Product { definition = d });
                listener.OnInitialized(c, c);
            });
        }
    }

    // Host/test side of the store. Purchases are answered on the next frame; receipts stay unpaid
    // unless the test calls CrossPlatformValidator.MarkPaid on one (LastReceipt is known as soon as a purchase starts).
    public static class StandInStore
    {
        static readonly List<Action> queue = new List<Action>();
        static PurchaseFailureReason? failNext;
        static int transactions;
        internal static readonly HashSet<string> paid = new HashSet<string>();
        public static string LastReceipt { get; private set; }

        static StandInStore()
        {
            EngineHost.BeforeUpdate += RunDue;
            EngineHost.ResetEvent += () => { queue.Clear(); paid.Clear(); failNext = null; LastReceipt = null; };
        }

        public static void FailNextPurchase(PurchaseFailureReason reason) { failNext = reason; }

        internal static void Later(Action a) { queue.Add(a); }

        static void RunDue()
        {
            var due = queue.ToArray();
            queue.Clear();
            foreach (var a in due)
            {
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        internal class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ProductCollection coll = new ProductCollection();
            public Controller(IStoreListener l) { listener = l; }
            public ProductCollection products { get { return coll; } }
            public void InitiatePurchase(string productId) { Buy(productId, coll.WithID(productId)); }

            void Buy(string id, Product p)
            {
                var fail = p == null ? PurchaseFailureReason.ProductUnavailable : failNext;
                failNext = null;
                if (fail != null) { Later(() => listener.OnPurchaseFailed(p, fail.Value)); return; }
                string tid = "T" + (++transactions);
                string r = JsonSerializer.Serialize(new Dictionary<string, string> {
                    { "Store", "StandInStore" }, { "TransactionID", tid }, { "Payload", id }, { "AppId", Application.identifier } });
                LastReceipt = r;
                Later(() =>
                {
                    p.receipt = r;
                    p.transactionID = tid;
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    class StoreReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    public class CrossPlatformValidator
    {
        readonly string appId;
        /// <summary>
        /// Only the bundle id is kept. The Google key and Apple certificate are ignored, while
        /// Unity's validator checks receipt signatures with them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { appId = appBundleId; }

        // Test-facing: the validator accepts this receipt from now on.
        public static void MarkPaid(string receipt) { StandInStore.paid.Add(receipt); }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !StandInStore.paid.Contains(unityIAPReceipt))
                throw new IAPSecurityException("Receipt not paid");
            Dictionary<string, string> d;
            try { d = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt); }
            catch (Exception) { throw new IAPSecurityException("Unreadable receipt"); }
            string app, id, tid;
            d.TryGetValue("AppId", out app);
            if (app != appId || !d.TryGetValue("Payload", out id) || !d.TryGetValue("TransactionID", out tid))
                throw new IAPSecurityException("Receipt is for another app or incomplete");
            // The purchase date is the time of validation, whereas Unity's validator reports the
            // purchase time recorded in the store receipt.
            return new IPurchaseReceipt[] { new StoreReceipt { productID = id, transactionID = tid, purchaseDate = DateTime.UtcNow } };
        }
    }

    // The game's obfuscated store keys are not part of this project: empty placeholders.
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
