/*
 * Opens the service login page for the provider named in the query, in the internal browser.
 */
using System;
using System.Globalization;
using System.Net;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class SignUpNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            var uri = new Uri(url);

            var queryParts = HttpUtility.ParseQueryString(uri.Query);

            var offset = DateTimeOffset.Now.Offset;

            // The redirect template is percent-encoded so it stays a single parameter. Its start,
            // expired, trial, display and email keys are the ones UserDescriptor.Init reads.
            // Timezone is the local offset in hours; for example, UTC+5:30 gives 5.5.
            var target = new
                Uri(
                    Environment.Domain +
                    $"/Login/{queryParts["provider"]}?selectAccount=true&redirect=belbera%3A%2F%2F%5BuserId%5D%3Fstart%3D%5Btarget%5D%26expired%3D%5Bexp%5D%26trial%3D%5Btrial%5D%26display%3D%5Bdisplay%5D%26email%3D%5Bemail%5D&source={Device.RuntimePlatform}App&errorRedirect=belbera://0&referer=" +
                    WebUtility.UrlEncode(Session.Instance.Referer) + "&timezone=" + offset.TotalHours.ToString(CultureInfo.InvariantCulture));

            MessagingCenter.Send<object, string>(Application.Current, Instruction.ExternalBrowserOpen, target.ToString());
        }
    }
}
