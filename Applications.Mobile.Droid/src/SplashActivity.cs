/*
 * Shows the splash screen as the launcher activity, then starts MainActivity from a background
 * task. NoHistory drops the splash from the back stack, so pressing back in MainActivity does not
 * return here.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;
using Application = Android.App.Application;

namespace Applications.Mobile.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// The log tag is "X:SplashActivity".
        /// </summary>
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnResume runs every time the activity resumes, so this starts a new background task
            // each time the splash comes back to the foreground.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        // Prevent the back button from canceling the startup process.
        public override void OnBackPressed() { }

        // Simulates background work that happens behind the splash screen.
        void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");

            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");

            // The application context and activity type are passed to the intent, which opens
            // MainActivity from the background thread.
            this.StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
