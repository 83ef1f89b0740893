/*
 * Runs an in-app subscription purchase through the InAppBilling plugin. When the result is
 * Purchased, it reports the purchase token through the platform IIPN service and restarts the
 * session. Errors are not thrown; they are broadcast as Instruction.IAPFail with the exception as
 * the argument.
 */
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.IAP
{
    public class Billing
    {
        public async Task<bool> PurchaseItem(string productId, string payload)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                // Returns false only when connecting fails, and the finally block still
                // disconnects. Every other path returns true, including a failed purchase.
                if (!await billing.ConnectAsync(true))
                {
                    return false;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, payload, null);

                //Possibilty that a null came though.
                if (purchase != null && (purchase.State == PurchaseState.Purchased))
                {
                    DependencyService.Get<IIPN>().Report(new Payload
                    {
                        Receipt = purchase.PurchaseToken
                    });

                    Session.Instance.Start();
                }
            }
            catch (InAppBillingPurchaseException err)
            {
                MessagingCenter.Send<object, object>(Application.Current, Instruction.IAPFail, err);
            }
            catch (System.Exception err)
            {
                MessagingCenter.Send<object, object>(Application.Current, Instruction.IAPFail, err);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return true;
        }
    }
}
