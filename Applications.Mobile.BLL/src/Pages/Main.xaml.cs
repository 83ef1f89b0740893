/*
 * Hosts the app's web view and routes between it, the internal browser and the navigators. Every
 * page load goes through a bundled loading.html wrapper whose [target] and [nav] placeholders are
 * filled in. Each navigation the web view attempts goes to Navigator.Factory, and the chosen
 * navigator decides whether the load is cancelled. Navigators and platform code report back
 * through MessagingCenter. This page turns those messages into script calls, browser open or
 * close, mail composition, reloads or the offline error page.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Applications.Mobile.BLL.BaseUrl;
using Applications.Mobile.BLL.InternalBrowser;
using Applications.Mobile.BLL.IAP;
using Applications.Mobile.BLL.Mailto;
using Applications.Mobile.BLL.Navigator;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Applications.Mobile.BLL.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Main : ContentPage
    {
        #region fields

        /// <summary>
        /// Template text of loading.html, read once before the first load.
        /// </summary>
        private string loading;

        private IBrowser internalBrowser;

        #endregion fields

        #region ctor

		public Main ()
		{
            NavigationPage.SetHasNavigationBar(this, false);
            // webView exists only after InitializeComponent. The loading template must be read
            // before Reload, which fills it in.
            SubscribeForEvents();
            InitializeComponent ();
            InitLoadingWrapper();
            InitInternalBrowser();
            Reload(false);
        }

        private void SubscribeForEvents()
        {
            MessagingCenter.Subscribe<object, UserDescriptor>(this, Instruction.ExternalBrowserReturn, (sender, arg) =>
            {
                // Registers the returned user, which is null after sign-out, then reloads with
                // redirect on.
                Session.Instance.Register(arg);
                internalBrowser.Close();
                Reload(true);
            });

            MessagingCenter.Subscribe<object, string>(this, Instruction.OauthCancel, (sender, arg) =>
            {
                internalBrowser.Close();
                var target = "external.html?start=oauthCancel";
                webView.Source = GetSource(target);
            });

            MessagingCenter.Subscribe<object, string>(this, Instruction.ExternalBrowserOpen, (sender, arg) =>
            {
                internalBrowser.Open(arg);
            });

            MessagingCenter.Subscribe<object, NavigatorInstructions>(this, Instruction.Callback, async (sender, arg) =>
            {
                // Base64 stops quotes and newlines in the response from breaking the script
                // string. atob, escape and decodeURIComponent rebuild the UTF-8 text, which
                // JSON.parse then needs to be valid JSON.
                arg.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(arg.Value));
                await webView.EvaluateJavaScriptAsync($"{arg.Function}(JSON.parse(decodeURIComponent( escape( window.atob( '{arg.Value}' ) ) )));");
            });

            MessagingCenter.Subscribe<object, NavigatorInstructions>(this, Instruction.MailTo, (sender, arg) =>
            {
                var mail = DependencyService.Get<IMailTo>();
                // Value holds the JSON of another NavigatorInstructions whose Value is a
                // URL-encoded mailto URL; only its "to" address is used, and it must be present.
                var url = new Uri(WebUtility.UrlDecode(JsonConvert.DeserializeObject<NavigatorInstructions>(arg.Value).Value));
                var queryParts = HttpUtility.ParseQueryString(url.Query);
                mail.Create(new System.Collections.Generic.List<string>(){ queryParts["to"] }, null, null, null, null);
            });

            MessagingCenter.Subscribe<object, string>(this, Instruction.Error, (sender, arg) =>
            {
                Error(arg);
            });
        }

        void Error(string err)
        {
            internalBrowser.Close();
            // The start=nonetwork marker lets CheckNetwork pass this page while offline.
            var target = $"external.html?start=nonetwork&err={err}";
            webView.Source = GetSource(target);
        }

        private void InitInternalBrowser()
        {
            var factory = new InternalBrowser.Factory();
            internalBrowser = factory.Create();
        }

        private void InitLoadingWrapper()
        {
            var assembly = typeof(Main).GetTypeInfo().Assembly;
            
            using (var stream = new StreamReader(assembly.GetManifestResourceStream("Applications.Mobile.BLL.Local.loading.html")))
            {
                loading = stream.ReadToEnd();
            }
        }

        private WebViewSource GetSource(string target)
        {
            return GetSource(target, true);
        }

        /// <summary>
        /// BaseUrl comes from the platform, so relative targets such as external.html resolve;
        /// [nav] becomes 1 when redirect is true.
        /// </summary>
        private WebViewSource GetSource(string target, bool redirect)
        {
            return new HtmlWebViewSource
            {
                BaseUrl = DependencyService.Get<IBaseUrl>().Get(),
                Html = loading.Replace("[target]", target).Replace("[nav]", redirect ? "1" : "0")
            };
        }

        private void Reload(bool final)
        {
            var checkNetwork = new CheckNetwork();

            if (!checkNetwork.Continue())
            {
                Error("No Network");
                return;
            }

            var currentStart = DependencyService.Get<IEnvironement>().GetStart();

            // Adds the domain with '?' or '&' as needed: index.html becomes index.html?domain=...,
            // and index.html?x=1 gains &domain=....
            currentStart += (currentStart.Contains("?") ? "&" : "?") + "domain=" + System.Web.HttpUtility.UrlEncode(Environment.Domain);

            if (Session.Instance.HasKey)
            {
                // The session travels as escaped JSON produced by ToSafeUrl.
                currentStart += "&session=" + Session.Instance.Key.ToSafeUrl();
            }

            // Redirect is off only for a non-final load with an existing session.
            webView.Source = GetSource(currentStart, (Session.Instance.HasKey == false) || final);
        }

        #endregion ctor

        #region events

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            var factory = new Navigator.Factory();
            // Navigate runs before Cancel is set, so async navigators continue after the load has
            // been cancelled.
            var navigator = factory.Create(e.Url);

            navigator.Navigate(e.Url);
            e.Cancel = navigator.Override;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
        }

        #endregion events
    }
}
