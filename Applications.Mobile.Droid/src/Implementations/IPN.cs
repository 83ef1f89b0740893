/*
 * Posts a store receipt and its sandbox flag as a form to the service's /landing/ipn, with the
 * signed-in user's id in the GuidAuth header. Report returns whether the answer had a success
 * status. The attribute registers IPN with DependencyService.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.IPN))]

namespace Applications.Mobile.Droid.Implementations
{
    using BLL;
    using BLL.IAP;
    using ModernHttpClient;
    using System.Collections.Generic;
    using System.Net.Http;

    public class IPN : IIPN
    {
        public bool Report(Payload payload)
        {
            // A failed connection makes Result throw an AggregateException rather than return
            // false.
            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.DefaultRequestHeaders.Add("GuidAuth", Session.Instance.Key.UserId.ToString());

                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("receipt", payload.Receipt),
                    new KeyValuePair<string, string>("sandbox", payload.Sandbox.ToString())
                });

                // Report answers synchronously, so it waits for the service to take the payload.
                return client.PostAsync(Environment.Domain + "/landing/ipn", content).Result.IsSuccessStatusCode;
            }
        }
    }
}
