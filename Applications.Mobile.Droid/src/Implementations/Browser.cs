/*
 * Registers an in-app browser with the Xamarin.Forms dependency service. It opens URLs in a Custom
 * Tab and falls back to the system URI handler when that fails.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.Browser))]

namespace Applications.Mobile.Droid.Implementations
{
    using AndroidX.Browser.CustomTabs;
    using System;
    using Xamarin.Forms;

    public class Browser : BLL.InternalBrowser.IBrowser
    {
        /// <summary>
        /// Intentionally empty; a Custom Tab is closed by the user.
        /// </summary>
        public void Close()
        {
        }

        public void Open(string url)
        {
            try
            {
                // If Forms.Context is not an Activity, this cast throws and the catch opens the
                // URL externally.
                var customTab = new CustomTabsActivityManager((global::Android.App.Activity)Forms.Context);

                var customTabsIntent = new CustomTabsIntent.Builder().EnableUrlBarHiding();
                customTabsIntent.SetShowTitle(false);

                var tabIntent = customTabsIntent.Build();

                customTab.LaunchUrl(url, tabIntent);
            }
            catch (Exception)
            {
                // Fallback behavior if Custom Tabs is not available
                Device.OpenUri(new Uri(url));
            }
        }
    }
    
}
