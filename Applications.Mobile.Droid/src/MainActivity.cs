/*
 * Hosts the Xamarin.Forms app as its Android activity and receives links with the "belbera"
 * scheme, turning them into MessagingCenter messages for the shared app. OnCreate first hooks
 * three global exception sources to BLL.Error.Report, then initialises Forms and loads App.
 * OnNewIntent treats authority "0" as a cancel and any other authority plus query as a returned
 * login.
 */
using System;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Common;
using Android.Gms.Security;
using Android.Runtime;
using Xamarin.Forms;

using Constants = Applications.Mobile.BLL.Instruction;
using App = Applications.Mobile.BLL.App;
using AndroidApp = Android.App.Application;
using Firebase.Analytics;
using System.Net.Http;
using ModernHttpClient;

namespace Applications.Mobile.Droid
{
    /// <summary>
    /// SingleTask keeps one instance, so a link opened from the external browser reaches the
    /// running activity through OnNewIntent instead of a new one; handling orientation and screen
    /// size changes itself avoids recreation on rotation.
    /// </summary>
    [Android.App.Activity(
        Label = "Track",
        Exported = true,
        NoHistory = false,
        LaunchMode = LaunchMode.SingleTask,
        HardwareAccelerated = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Android.App.IntentFilter(
        new string[] { "android.intent.action.VIEW" },
        DataScheme = "belbera",
        Categories = new string[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        static readonly string TAG = "X:" + typeof(MainActivity).Name;
        private FirebaseAnalytics firebaseAnalytics;

        protected override void OnNewIntent (Android.Content.Intent intent)
        {
            // обработка возвращения назад из внешнего браузера (например oauth от VK), если внешний браузер закрывают, то 
            // отмена авторизации

            if (intent.Data == null)
            {
                // An intent without a URI carries no login result, so no message is sent.
                return;
            }

            var authority = intent.Data.Authority;
            var query = intent.Data.Query;


            if (authority == "0")
            {
                // отмена любой авторизации
                MessagingCenter.Send<object, String>(Xamarin.Forms.Application.Current, Constants.OauthCancel, null);
            }
            else
            {
                // авторизация вернулась
                var ud = new BLL.UserDescriptor();
                ud.Init(authority, query);
                MessagingCenter.Send<object, BLL.UserDescriptor>(Xamarin.Forms.Application.Current, Constants.ExternalBrowserReturn, ud);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // The handlers are attached before the rest of startup, so failures there are reported
            // too.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;

            this.firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

            // A window feature must be requested before content is set, so this precedes
            // base.OnCreate and LoadApplication.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            // Only before Lollipop is the Play Services security provider updated, and this call
            // can throw if it cannot be installed.
            if(Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)  
                ProviderInstaller.InstallIfNeeded(AndroidApp.Context);



            base.OnCreate(bundle);

            // Forms.Init must run before App is constructed, since App builds Forms pages.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        private void AndroidEnvironmentOnUnhandledException(object sender, RaiseThrowableEventArgs e)
        {
            BLL.Error.Report(e.Exception);
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            BLL.Error.Report(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            BLL.Error.Report((Exception)e.ExceptionObject);
        }

        // Because base is not called, the press never reaches the default handling that would
        // finish the activity.
        public override void OnBackPressed()
        {           
            // нужно оставить это пустым, отключает кнопку назад
        }


    }
}
