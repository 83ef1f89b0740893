/*
 * Registers a connectivity check that sends a HEAD request and treats any failure as offline.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.Connectivity))]

namespace Applications.Mobile.Droid.Implementations
{
    using ModernHttpClient;
    using System;
    using System.Net.Http;

    public class Connectivity : BLL.IConnectivity
    {
        private bool CheckState()
        {
            try
            {
                using (var client = new HttpClient(new NativeMessageHandler()))
                {
                    // The target URL can be overridden through the APP_CONNECTIVITY_URL
                    // environment variable.
                    var requestMessage = new HttpRequestMessage(HttpMethod.Head, Environment.GetEnvironmentVariable("APP_CONNECTIVITY_URL") ?? "https://google.com");
                    // The bool returned by Wait is ignored, so both completion and a one-second
                    // timeout lead to true. Only an exception surfacing during the wait leads to
                    // false.
                    client.SendAsync(requestMessage).Wait(1000);

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsConnected()
        {
            return CheckState();
        }
    }
}
