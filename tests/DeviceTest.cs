using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Applications.Mobile.BLL;
using Applications.Mobile.BLL.Navigator;
using Applications.Mobile.Droid;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Applications.Mobile.Tests
{
    /// <summary>
    /// Starts the app on the Android stand-in, as the device does, against the service stand-in,
    /// and reads what the app prints.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        private static readonly Lazy<string> service = new Lazy<string>(() =>
        {
            var app = Service.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().Wait();
            return app.Urls.First();
        });

        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter writer;
        private int mark;

        protected DeviceTest()
        {
            Domain = service.Value;
            System.Environment.SetEnvironmentVariable("APP_DOMAIN", Domain);
            System.Environment.SetEnvironmentVariable("APP_API_URL", Domain);
            System.Environment.SetEnvironmentVariable("APP_CONNECTIVITY_URL", Domain);
            System.Environment.SetEnvironmentVariable("ANDROID_DATA", Directory.CreateTempSubdirectory().FullName);
            writer = TextWriter.Synchronized(output);
            Console.SetOut(writer);
        }

        protected string Domain { get; }

        /// <summary>
        /// Starts the app as a new process does, and waits for the WebView's first page.
        /// </summary>
        protected void Start(string page)
        {
            Unsubscribe();
            AndroidSystem.Launch(typeof(MainActivity).Assembly);
            WaitFor(page);
        }

        protected void Tap(string url) => WebViewRenderer.Tap(url);

        protected void Deliver(string url) => AndroidSystem.Deliver(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));

        /// <summary>
        /// Waits until the app prints the text, after what the last wait found, and returns the
        /// line that holds it.
        /// </summary>
        protected string WaitFor(string text)
        {
            for (var deadline = DateTime.Now.AddSeconds(15); DateTime.Now < deadline; Thread.Sleep(20))
            {
                string printed;
                lock (writer)
                {
                    printed = output.ToString();
                }

                var found = printed.IndexOf(text, mark, StringComparison.Ordinal);
                if (found >= 0)
                {
                    mark = found + text.Length;
                    var start = printed.LastIndexOf('\n', found) + 1;
                    var end = printed.IndexOf('\n', found);
                    return printed.Substring(start, (end < 0 ? printed.Length : end) - start);
                }
            }

            throw new TimeoutException($"The app did not print \"{text}\" after:\n{output.ToString().Substring(mark)}");
        }

        /// <summary>
        /// Signs in through the in-app browser and the service's return link; returns the user id.
        /// </summary>
        protected string SignIn()
        {
            Tap("belbera://signup?provider=Google");
            var login = WaitFor("In-app browser opens ").Split(' ').Last();

            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var returnLink = client.GetAsync(login + "&display=Ann%20Lee").Result.Headers.Location.OriginalString;
                Deliver(returnLink);
                WaitFor("internal.html?start=start&session=");
                return Regex.Match(returnLink, "belbera://([^/?]+)").Groups[1].Value;
            }
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("TRIAL_DAYS", null);
            Unsubscribe();
        }

        // A new process would have no Main page of the one before listening.
        private static void Unsubscribe()
        {
            var main = (Xamarin.Forms.Application.Current?.MainPage as NavigationPage)?.RootPage;
            if (main != null)
            {
                MessagingCenter.Unsubscribe<object, UserDescriptor>(main, Instruction.ExternalBrowserReturn);
                MessagingCenter.Unsubscribe<object, string>(main, Instruction.OauthCancel);
                MessagingCenter.Unsubscribe<object, string>(main, Instruction.ExternalBrowserOpen);
                MessagingCenter.Unsubscribe<object, NavigatorInstructions>(main, Instruction.Callback);
                MessagingCenter.Unsubscribe<object, NavigatorInstructions>(main, Instruction.MailTo);
                MessagingCenter.Unsubscribe<object, string>(main, Instruction.Error);
            }
        }
    }
}
