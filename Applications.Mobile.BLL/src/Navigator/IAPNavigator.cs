/*
 * Starts a subscription purchase for the product in the id query value, or null when it is absent.
 * Navigate returns at its first await, so the web view load is cancelled before the purchase
 * finishes.
 */
using System;
using Applications.Mobile.BLL.IAP;

namespace Applications.Mobile.BLL.Navigator
{
    public class IAPNavigator : INavigator
    {
        public bool Override => true;

        public async void Navigate(string url)
        {
            var uri = new Uri(url);

            var queryParts = HttpUtility.ParseQueryString(uri.Query);

            var billing = new Billing();

            await billing.PurchaseItem(queryParts.ContainsKey("id") ? queryParts["id"] : null, null);
        }
    }
}
