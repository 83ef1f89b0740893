// Stand-in for the Google Play services, Firebase and AndroidX bindings (not served here): the
// members that the app calls. There is no Play services, analytics or Custom Tabs service behind
// them: the in-app browser prints what it opens.
using System;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    /// <summary>
    /// What ProviderInstaller throws where Google Play services are missing; the stand-in never does.
    /// </summary>
    public class GooglePlayServicesNotAvailableException : Exception {}
}

namespace Android.Gms.Security
{
    public static class ProviderInstaller
    {
        // .NET brings its own TLS, so there is no security provider to install.
        public static void InstallIfNeeded(Context context) {}
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics
    {
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity {}
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent
    {
        public class Builder
        {
            public Builder EnableUrlBarHiding() => this;

            public Builder SetShowTitle(bool showTitle) => this;

            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }

    public class CustomTabsActivityManager
    {
        public CustomTabsActivityManager(Activity activity) {}

        public void LaunchUrl(string url, CustomTabsIntent customTabsIntent) => Console.WriteLine($"In-app browser opens {url}");
    }
}
