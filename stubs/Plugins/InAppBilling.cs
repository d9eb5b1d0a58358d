// Stands in for Plugin.InAppBilling (4.x): a store with one subscription that answers unpaid unless a test marks it paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        PaymentPending
    }

    public enum ConsumptionState
    {
        NoYetConsumed,
        Consumed
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ItemUnavailable,
        AlreadyOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error)
            : base("Unable to process purchase.")
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LocalizedPrice { get; set; }

        public string CurrencyCode { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public ConsumptionState ConsumptionState { get; set; }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();

        public static bool IsSupported => true;

        // For tests only (the phone has no command for it): marks the product paid, so buying it succeeds.
        public static void MarkPaid(string productId)
        {
            Current.Paid.Add(productId);
        }
    }

    public class InAppBillingImplementation
    {
        static readonly InAppBillingProduct[] Catalogue =
        {
            new InAppBillingProduct
            {
                ProductId = "allevex_family_monthly",
                Name = "Allevex Family",
                Description = "See where your family is",
                LocalizedPrice = "£3.99",
                CurrencyCode = "GBP"
            }
        };

        readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        internal HashSet<string> Paid { get; } = new HashSet<string>();

        /// <summary>
        /// Always reports a connection without contacting any store, whereas the plugin connects to
        /// the platform billing service and can return false.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            // The item type is ignored, and only the single catalogue product can be found,
            // whereas the plugin asks the store for each id of the given type.
            return Task.FromResult(Catalogue.Where(p => productIds.Contains(p.ProductId)));
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            // Returns only purchases made through this instance since the process started,
            // whatever the item type, rather than the store's record for the account.
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            if (!Catalogue.Any(p => p.ProductId == productId))
            {
                throw new InAppBillingPurchaseException(PurchaseError.ItemUnavailable);
            }
            if (_purchases.Any(p => p.ProductId == productId))
            {
                throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);
            }
            if (!Paid.Contains(productId))
            {
                throw new InAppBillingPurchaseException(PurchaseError.PaymentInvalid);
            }

            var purchase = new InAppBillingPurchase
            {
                Id = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 16),
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                State = PurchaseState.Purchased,
                ConsumptionState = ConsumptionState.NoYetConsumed
            };
            var signedData = JsonConvert.SerializeObject(new
            {
                orderId = purchase.Id,
                packageName = Assembly.GetEntryAssembly()?.GetName().Name,
                productId,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = purchase.PurchaseToken,
                autoRenewing = true
            });
            // The store has no signing key here: the signature is a digest of the signed data.
            string signature;
            using (var sha = SHA256.Create())
            {
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(signedData)));
            }

            if (verifyPurchase != null && !await verifyPurchase.VerifyPurchase(signedData, signature, productId, purchase.Id))
            {
                throw new InAppBillingPurchaseException(PurchaseError.PaymentInvalid);
            }

            _purchases.Add(purchase);
            return purchase;
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            var purchase = _purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
            if (purchase != null)
            {
                purchase.ConsumptionState = ConsumptionState.Consumed;
            }
            return Task.FromResult(purchase != null);
        }
    }
}
