/*
 * Sends error reports to the service as a form post. Any failure while reporting is swallowed, so
 * reporting never throws back into the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace Applications.Mobile.BLL
{
    public class Error
    {
        public static void Report(Exception ex)
        {
            // Flattens the exception into "message - stack trace" text for the string overload.
            Report(string.Format("{0} - {1}", ex.Message, ex.StackTrace));
        }

        public static async void Report(string err)
        {
            try
            {
                // The source field names the device platform and the signed-in user id, or "Not
                // Logged In" when there is no session key.
                var id = Session.Instance.HasKey ? Session.Instance.Key.UserId.ToString() : "Not Logged In";

                using (var wc = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    var postData = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("source", Device.RuntimePlatform + " - " + id),
                        new KeyValuePair<string, string>("data", err)
                    });

                    var response = await wc.PostAsync(Environment.Domain + "/landing/appreport", postData);
                    response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception) {}
        }
    }
}
