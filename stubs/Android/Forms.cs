// Stand-in for the Android platform part of Xamarin.Forms (Xamarin.Forms.Platform.Android, not
// served for net10.0): Forms.Init with the platform services, application properties kept in a
// file across starts, and the WebView renderer's part, which prints what the WebView shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(SystemResources))]
[assembly: Dependency(typeof(PropertiesFile))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        /// <summary>
        /// This only keeps the context and sets the platform services, and the bundle is ignored.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            // Xamarin.Forms renders the whole page, but this attaches only the page's single
            // WebView. Single throws when the page holds none or more than one.
            WebViewRenderer.Attach(Descendants(application.MainPage).OfType<WebView>().Single());
        }

        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
    }

    /// <summary>
    /// Prints each source that the WebView is given and each JavaScript that the app evaluates in
    /// it; a tapped link goes through the WebView's Navigating event and loads when not cancelled.
    /// </summary>
    public static class WebViewRenderer
    {
        private static WebView webView;

        public static void Tap(string url) => AndroidSystem.Post(() =>
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)webView).SendNavigating(args);

            if (!args.Cancel)
            {
                Console.WriteLine($"WebView loads {url}");
            }
        });

        internal static void Attach(WebView view)
        {
            webView = view;
            Show(view.Source);
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                {
                    Show(view.Source);
                }
            };
            ((IWebViewController)view).EvaluateJavaScriptRequested += script =>
            {
                Console.WriteLine($"WebView runs JavaScript {script}");
                // The script is printed, not run, and always yields null, where a real WebView
                // returns the script's result.
                return Task.FromResult<string>(null);
            };
        }

        private static void Show(WebViewSource source)
        {
            if (source is HtmlWebViewSource html)
            {
                Console.WriteLine($"WebView shows at {html.BaseUrl}:{System.Environment.NewLine}{html.Html}");
            }
            else if (source is UrlWebViewSource url)
            {
                Console.WriteLine($"WebView loads {url.Url}");
            }
        }
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !AndroidSystem.OnMainThread;

        /// <summary>
        /// This is always Light, where Xamarin.Forms follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => AndroidSystem.Post(action);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// This prints the URI where Xamarin.Forms starts a VIEW intent for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"OpenUri {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));

        public void QuitApplication() {}

        // The stand-in draws nothing: no ticker, named sizes and colours, native sizes, streams or
        // isolated storage.
        public Ticker CreateTicker() => throw new NotSupportedException();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();

        public Color GetNamedColor(string name) => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties, kept in properties.json in the app's data folder: ANDROID_DATA, or
    /// the program's own folder.
    /// </summary>
    internal sealed class PropertiesFile : IDeserializer
    {
        private static string FilePath => Path.Combine(System.Environment.GetEnvironmentVariable("ANDROID_DATA") ?? AppContext.BaseDirectory, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}
