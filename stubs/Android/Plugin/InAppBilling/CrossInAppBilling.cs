// Stand-in for Plugin.InAppBilling (CrossInAppBilling and its types) of the InAppBilling plugin over Google Play Billing.
// The store knows the app's four products and their prices; the device's account holds no purchase and every purchase
// flow ends cancelled, so nothing is ever bought here. Only a test's own call (InAppBillingTestHooks) records a purchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        InAppPurchaseConsumable,
        Subscription
    }

    public enum PurchaseState
    {
        /// <summary>
        /// Only Purchased is declared, so every purchase this stub returns is complete; the
        /// plugin's PurchaseState also has pending, failed, refunded and other states.
        /// </summary>
        Purchased,
    }

    public enum PurchaseError
    {
        ItemUnavailable,
        UserCancelled,
        ServiceUnavailable,
        AlreadyOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string OriginalPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public PurchaseState State { get; set; }
        public bool? IsAcknowledged { get; set; }

        public override string ToString() => ProductId + " (" + State + ")";
    }

    public interface IInAppBillingVerifyPurchase
    {
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null,
            string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
        Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        static readonly Lazy<IInAppBilling> implementation = new Lazy<IInAppBilling>(() => new PlayStoreBilling());

        public static IInAppBilling Current => implementation.Value;
    }

    /// <summary>Hooks for tests only: no code path of the app or the device calls them.</summary>
    public static class InAppBillingTestHooks
    {
        /// <summary>Records that the device's account owns the product (as a completed, acknowledged purchase).</summary>
        public static void RecordPurchase(string productId) => PlayStoreBilling.Record(productId);

        /// <summary>Forgets every recorded purchase.</summary>
        public static void ClearPurchases() => PlayStoreBilling.ClearRecorded();
    }

    sealed class PlayStoreBilling : IInAppBilling
    {
        /// <summary>The app's store listing: product id, title, description, price in micro-units (USD).</summary>
        static readonly (string Id, string Name, string Description, long Micros)[] Catalogue =
        {
            ("com.brilavan.ozquake.adfree", "Remove Ads", "Removes the ad banners", 1990000),
            ("com.brilavan.ozquake.filters", "Custom Filter", "Unlocks the custom quake filter", 990000),
            ("com.brilavan.ozquake.alerts", "Alerts", "Unlocks quake alerts for your places", 990000),
            ("com.brilavan.ozquake.pack", "Bonus Pack", "No ads, custom filter and alerts", 2990000),
        };

        static readonly object gate = new object();
        static readonly List<InAppBillingPurchase> owned = new List<InAppBillingPurchase>();

        internal static void Record(string productId)
        {
            lock (gate)
            {
                if (owned.Any(p => p.ProductId == productId))
                    return;
                owned.Add(new InAppBillingPurchase
                {
                    Id = "GPA.test-" + (owned.Count + 1),
                    ProductId = productId,
                    PurchaseToken = Guid.NewGuid().ToString("N"),
                    TransactionDateUtc = DateTime.UtcNow,
                    State = PurchaseState.Purchased,
                    IsAcknowledged = true
                });
            }
        }

        internal static void ClearRecorded()
        {
            lock (gate)
                owned.Clear();
        }

        bool IsConnected { get; set; }

        void RequireConnection()
        {
            if (!IsConnected)
                throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "Not connected to the billing service");
        }

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
        {
            // Connecting always succeeds here and enablePendingPurchases is ignored, whereas the
            // plugin's connect can return false when the billing service cannot be reached.
            IsConnected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            IsConnected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            RequireConnection();
            var wanted = new HashSet<string>(productIds ?? new string[0]);
            // Subscriptions always come back empty, unknown ids are left out, and prices are fixed
            // in US dollars whatever the locale, unlike the store, which gives the user's local
            // currency; for 1990000 micros, 1990000 / 1000000 = 1.99 gives "$1.99" and "1.99 USD".
            IEnumerable<InAppBillingProduct> products = itemType == ItemType.Subscription
                ? new List<InAppBillingProduct>()
                : Catalogue.Where(c => wanted.Contains(c.Id)).Select(c => new InAppBillingProduct
                {
                    ProductId = c.Id,
                    Name = c.Name,
                    Description = c.Description,
                    CurrencyCode = "USD",
                    MicrosPrice = c.Micros,
                    LocalizedPrice = "$" + (c.Micros / 1000000m).ToString("0.00", CultureInfo.InvariantCulture),
                    OriginalPrice = (c.Micros / 1000000m).ToString("0.00", CultureInfo.InvariantCulture) + " USD"
                }).ToList();
            return Task.FromResult(products);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            RequireConnection();
            lock (gate)
            {
                // The verifier is never called here and subscriptions are always empty; each
                // purchase is copied, so a caller changing the result leaves the recorded
                // purchases as they were.
                IEnumerable<InAppBillingPurchase> result = itemType == ItemType.Subscription
                    ? new List<InAppBillingPurchase>()
                    : owned.Select(p => new InAppBillingPurchase
                    {
                        Id = p.Id, ProductId = p.ProductId, PurchaseToken = p.PurchaseToken, TransactionDateUtc = p.TransactionDateUtc,
                        State = p.State, IsAcknowledged = p.IsAcknowledged
                    }).ToList();
                return Task.FromResult(result);
            }
        }

        /// <summary>The purchase flow opens and is cancelled: nothing is bought.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null,
            string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            // The item type and the account and profile ids are ignored here; an owned product
            // gives AlreadyOwned before any flow starts.
            RequireConnection();
            if (!Catalogue.Any(c => c.Id == productId))
                throw new InAppBillingPurchaseException(PurchaseError.ItemUnavailable);
            lock (gate)
            {
                if (owned.Any(p => p.ProductId == productId))
                    throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);
            }
            AndroidHost.Host.Print("billing: purchase flow for " + productId + " cancelled (nothing is bought on this device)");
            throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            RequireConnection();
            lock (gate)
            {
                var p = owned.FirstOrDefault(x => x.PurchaseToken == purchaseToken);
                if (p == null)
                    return Task.FromResult(false);
                p.IsAcknowledged = true;
                return Task.FromResult(true);
            }
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            RequireConnection();
            lock (gate)
                return Task.FromResult(owned.RemoveAll(x => x.ProductId == productId && x.PurchaseToken == purchaseToken) > 0);
        }
    }
}
