/*
 * Opens the subscription page for the signed-in user in the internal browser, with an optional
 * anchor taken from the query.
 */
using System;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class SubscribeNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            var uri = new Uri(url);

            var queryParts = HttpUtility.ParseQueryString(uri.Query);

            string anchor = string.Empty;

            if (queryParts.ContainsKey("anchor"))
            {
                // The '#' is sent encoded as %23 inside the t parameter, not as a fragment of the
                // outer URL; anchor=plans on iOS gives t=/Subscribe%3Fm%3DiOS%23plans.
                anchor += "%23" + queryParts["anchor"];
            }

            uri = new Uri(string.Format("{0}/Landing/ExtensionSuccess/{1}?t=/Subscribe%3Fm%3D{2}{3}", Environment.Domain, Session.Instance.Key.UserId, Device.RuntimePlatform, anchor));

            MessagingCenter.Send<object, string>(Application.Current, Instruction.ExternalBrowserOpen, uri.ToString());
        }
    }
}
