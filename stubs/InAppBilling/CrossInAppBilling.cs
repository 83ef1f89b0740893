// Stand-in for Plugin.InAppBilling (not served here): the members that Billing calls. No store
// stands behind it, so every purchase is declined as unpaid; only a test's own call sets Paid.
using System;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled }

    public class InAppBillingPurchase
    {
        public PurchaseState State { get; set; }

        public string PurchaseToken { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message) {}
    }

    public class InAppBilling
    {
        public bool Paid { get; set; }

        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, object verifyPurchase)
        {
            if (!Paid)
            {
                throw new InAppBillingPurchaseException($"The purchase of {productId} was not paid.");
            }

            return Task.FromResult(new InAppBillingPurchase { State = PurchaseState.Purchased, PurchaseToken = $"{productId}.{Guid.NewGuid():N}" });
        }

        public Task DisconnectAsync() => Task.CompletedTask;
    }

    public static class CrossInAppBilling
    {
        public static InAppBilling Current { get; } = new InAppBilling();
    }
}
