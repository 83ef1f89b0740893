using System.Globalization;
using System.Net;
using Applications.Mobile.BLL;
using Applications.Mobile.BLL.Navigator;
using Applications.Mobile.Droid.Implementations;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace Applications.Mobile.Tests
{
    public class NavigationTests : DeviceTest
    {
        public NavigationTests()
        {
            Start("external.html?start=signup");
        }

        [Fact]
        public void SignInThroughTheServiceReturnsTheUser()
        {
            var id = SignIn();

            // The display name comes from the "display=Ann Lee" that SignIn adds to the login
            // link. The line holding the URL-encoded "DisplayName":"Ann Lee" must also hold
            // "UserId":"<id>", with %22 and %3A being the encoded quote and colon.
            Assert.Contains($"%22UserId%22%3A%22{id}%22", WaitFor("%22DisplayName%22%3A%22Ann%20Lee%22"));
        }

        [Fact]
        public void CancelledSignInShowsTheOauthCancelPage()
        {
            Deliver("belbera://0");

            WaitFor("external.html?start=oauthCancel");
        }

        [Theory]
        [InlineData("belbera://signout")]
        [InlineData("https://www.app-service.example/account/signout")]
        public void SignOutShowsTheSignupPage(string link)
        {
            SignIn();

            Tap(link);

            WaitFor("external.html?start=signup");
            // Checks that the stored user is dropped as well as the page being changed.
            Assert.False(Session.Instance.HasKey);
        }

        [Fact]
        public void SubscribeOpensTheServicesSubscribePage()
        {
            var id = SignIn();

            Tap("belbera://subscribe?anchor=a");

            // The anchor becomes the fragment of /Subscribe?m=Android#a. That whole path is
            // escaped as the one value of t, so '?' becomes %3F, '=' becomes %3D and '#' becomes
            // %23.
            WaitFor($"In-app browser opens {Domain}/Landing/ExtensionSuccess/{id}?t=/Subscribe%3Fm%3DAndroid%23a");
        }

        [Fact]
        public void MapOpensTheMapWithThatCenterOnAPhoneOfAnyLanguage()
        {
            // de-DE writes 1.5 as "1,5", so the expected "1.5" shows the center is formatted
            // without regard to culture. "long=east" is not a number and ends as 0.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");

            try
            {
                Tap("belbera://map?lat=1.5&long=east");

                WaitFor("In-app browser opens https://www.google.com/maps/@?api=1&map_action=map&center=1.5,0");
            }
            finally
            {
                // DefaultThreadCurrentCulture is process-wide and all tests share the process, so
                // it must be cleared even when the wait throws.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void MailGoesToTheSystemAndTheMailToMessageComposesIt()
        {
            Tap("mailto:support@app-service.example");
            // The next "WebView loads" line after the OpenUri line must be this tap's. That shows
            // the mailto link was not loaded in the WebView.
            Tap("file:///android_asset/internal.html");

            WaitFor("OpenUri mailto:support@app-service.example");
            Assert.EndsWith("internal.html", WaitFor("WebView loads "));

            // The message value is wrapped twice: a NavigatorInstructions serialized to JSON,
            // whose own Value is the URL-encoded mailto link.
            var mail = new NavigatorInstructions { Value = WebUtility.UrlEncode("mailto:support@app-service.example?to=ann@example.com") };
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<object, NavigatorInstructions>(Application.Current, Instruction.MailTo,
                new NavigatorInstructions { Value = JsonConvert.SerializeObject(mail) }));

            // The address given as "to=" in the link is expected as the EMAIL extra of the SEND
            // intent.
            Assert.Contains("android.intent.extra.EMAIL=ann@example.com", WaitFor("Started intent android.intent.action.SEND"));
        }

        [Theory]
        [InlineData("https://www.app-service.example/help")]
        [InlineData("file:///android_asset/external.html?start=signup")]
        public void WebLinksLoadInTheWebView(string link)
        {
            Tap(link);

            WaitFor($"WebView loads {link}");
        }

        [Theory]
        [InlineData("file:///android_asset/internal.html", typeof(Dummy))]
        [InlineData("https://x.example/", typeof(LegacyNavigator))]
        [InlineData("mailto:a@x.example", typeof(MailToNavigator))]
        [InlineData("belbera://map?lat=1&long=2", typeof(MapNavigator))]
        [InlineData("belbera://signup?provider=Google", typeof(SignUpNavigator))]
        [InlineData("belbera://subscribe", typeof(SubscribeNavigator))]
        [InlineData("belbera://iap?id=P", typeof(IAPNavigator))]
        [InlineData("belbera://signout", typeof(SignOutNavigator))]
        [InlineData("belbera://call?target=x", typeof(RegisteredNavigator))]
        [InlineData("ftp://x.example/", null)]
        public void FactoryRoutesEachLink(string url, System.Type navigator)
        {
            // Create gives null for a scheme no navigator takes, such as ftp, so ?. yields the
            // null of the last row.
            Assert.Equal(navigator, new Factory().Create(url)?.GetType());
        }

        [Fact]
        public void FactoryRoutesToNoNetworkWithoutAConnection()
        {
            // This points the connectivity check at a loopback address where no answer is
            // expected. DeviceTest's constructor sets the variable back for the next test.
            System.Environment.SetEnvironmentVariable("APP_CONNECTIVITY_URL", "http://127.0.0.1:9");

            Assert.IsType<NoNetworkNavigator>(new Factory().Create("belbera://map?lat=1&long=2"));
            // The nonetwork page itself still routes to Dummy while offline.
            Assert.IsType<Dummy>(new Factory().Create("file:///android_asset/external.html?start=nonetwork"));
        }

        [Theory]
        [InlineData(null, false, "external.html?start=signup")]
        [InlineData("start", true, "external.html?start=expired")]
        [InlineData("StartPage", false, "internal.html?start=start&session=")]
        [InlineData("outbox", false, "internal.html?start=outbox&session=")]
        public void GetStartFollowsTheStoredUser(string start, bool expired, string page)
        {
            if (start != null)
            {
                // By these rows an expired user gets the expired page whatever its start, and
                // "StartPage" leads to the start page.
                Session.Instance.Register(new UserDescriptor { UserId = System.Guid.NewGuid(), Start = start, Expired = expired });
            }

            // StartsWith is used because the session value after "session=" differs for each user.
            Assert.StartsWith(page, new Environement().GetStart());
        }
    }
}
