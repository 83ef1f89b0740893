/*
 * Handles belbera URLs with an unlisted host by proxying an HTTP request to the app's own service.
 * The response goes back to a JavaScript callback in the web view. The query supplies target,
 * callback, an optional type and data. The target must be on the service domain and the callback
 * must be a dotted identifier. An expired-session response restarts the session, and any failure
 * is sent as Instruction.Error.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using ModernHttpClient;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class RegisteredNavigator : INavigator
    {
        public bool Override => true;

        /// <summary>
        /// Accepts only dotted identifier paths such as app.onData, because Main writes the name
        /// straight into script; "alert(1)" fails the match.
        /// </summary>
        private static readonly Regex CallbackName = new Regex(@"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$");

        /// <summary>
        /// True when target is absolute and has the same scheme, host and port as
        /// Environment.Domain, compared without regard to case.
        /// </summary>
        private static bool IsServiceUrl(string target)
        {
            Uri targetUri;
            if (!Uri.TryCreate(target, UriKind.Absolute, out targetUri))
            {
                return false;
            }

            var domainUri = new Uri(Environment.Domain);
            return Uri.Compare(targetUri, domainUri, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public async void Navigate(string url)
        {
            // Navigate is async void, so every exception is caught here and turned into an Error
            // message.
            try
            {
                var uri = new Uri(url);

                var queryParts = HttpUtility.ParseQueryString(uri.Query);

                // The dictionary indexer throws when target or callback is missing, and the catch
                // reports that as an error.
                var target =  queryParts["target"];
                // Any type other than exactly "post" means GET, and data defaults to an empty
                // body.
                var type = queryParts.ContainsKey("type") && queryParts["type"] == "post" ? "post" : "get";
                var data = queryParts.ContainsKey("data") ? queryParts["data"] : "";

                var callback = queryParts["callback"];

                if (!IsServiceUrl(target))
                {
                    throw new ArgumentException("Invalid target");
                }

                if (callback == null || !CallbackName.IsMatch(callback))
                {
                    throw new ArgumentException("Invalid callback");
                }

                string response = string.Empty;

                var handler = new NativeMessageHandler();

                handler.Timeout = TimeSpan.FromMinutes(20);

                using (var wc = new HttpClient(handler))
                {
                    // Each request carries the user id, the platform and the app version as
                    // headers.
                    wc.DefaultRequestHeaders.Add("GuidAuth", Session.Instance.Key.UserId.ToString());

                    wc.DefaultRequestHeaders.Add("Device", Device.RuntimePlatform);
                    wc.DefaultRequestHeaders.Add("Version", DependencyService.Get<IVersionInfo>().Version);

                    if (type == "post")
                    {
                        var content = new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded");
                        var httpResponse = await wc.PostAsync(target, content);

                        // A non-success status throws, so the error page appears instead of the
                        // callback.
                        httpResponse.EnsureSuccessStatusCode();

                        response = await httpResponse.Content.ReadAsStringAsync();

                    }
                    else
                    {
                        response = await wc.GetStringAsync(target);
                    }
                }

                // An expired-session marker anywhere in the body restarts the session and skips
                // the callback.
                if (response.Contains("{\"expired\":true}"))
                {
                    Session.Instance.Start();
                    return;
                }

                MessagingCenter.Send<object, NavigatorInstructions>(this, Instruction.Callback, new NavigatorInstructions
                {
                    Function = callback,
                    Value = response
                });
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<object, string>(this, Instruction.Error, ex.Message);
            }
        }
    }
}
