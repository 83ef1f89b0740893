/*
 * Drives the running app through the DeviceTest helpers: Start launches and waits for a page,
 * Deliver and Tap feed it app links, and WaitFor waits for logged text and returns it. The tests
 * cover the session check on the internal page, service calls made through hello links, in-app
 * purchases and error reports. Several tests change shared state: the TRIAL_DAYS environment
 * variable, the session, the billing Paid flag and MessagingCenter subscriptions. Each test begins
 * from the signup page that the constructor waits for.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Applications.Mobile.BLL;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xunit;

namespace Applications.Mobile.Tests
{
    public class ServiceTests : DeviceTest
    {
        public ServiceTests()
        {
            Start("external.html?start=signup");
        }

        /// <summary>
        /// Builds a hello link whose data is always a=1. For example, Call("get") gives
        /// target=&lt;escaped Domain/api/hello&gt;&amp;type=get&amp;data=a%3D1&amp;callback=show,
        /// and a null type leaves out the type part entirely.
        /// </summary>
        private string Call(string type, string target = null, string callback = "show") =>
            $"belbera://hello?target={Uri.EscapeDataString(target ?? Domain + "/api/hello")}{(type == null ? "" : "&type=" + type)}&data=a%3D1&callback={callback}";

        [Fact]
        public void SessionCheckRefreshesAKnownUser()
        {
            var id = SignIn();
            // Returns with a stale display name, "Old", so the later check on the session has
            // something to refresh.
            Deliver($"belbera://{id}?start=outbox&display=Old");
            WaitFor("internal.html?start=outbox");

            Start("internal.html?start=outbox");

            // The refreshed page carries the name "Ann Lee", which the service sent back, in
            // escaped form.
            Assert.Contains("Ann%20Lee", WaitFor("internal.html?start=start&session="));
        }

        [Fact]
        public void SessionCheckSignsOutAnUnknownUser()
        {
            // A fresh Guid is unknown to the service, so the check signs the user out and clears
            // the session key.
            Deliver($"belbera://{Guid.NewGuid()}?start=start");
            WaitFor("internal.html?start=start");

            Start("internal.html?start=start");

            WaitFor("external.html?start=signup");
            Assert.False(Session.Instance.HasKey);
        }

        [Fact]
        public void SessionCheckShowsTheExpiredPageAfterTheTrial()
        {
            SignIn();
            // A zero-day trial counts as over at once, so the session check lands on the expired
            // page.
            System.Environment.SetEnvironmentVariable("TRIAL_DAYS", "0");

            Start("internal.html?start=start");

            WaitFor("external.html?start=expired");
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("get", null)]
        [InlineData("post", "a=1")]
        public void ServiceCallHandsTheAnswerToTheCallback(string type, string data)
        {
            SignIn();

            Tap(Call(type));

            var script = WaitFor("WebView runs JavaScript show(");
            // Pulls the base64 argument out of the atob( '...') call in the script and decodes it
            // as UTF-8 JSON.
            var answer = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(script, "atob\\( '([^']+)'").Groups[1].Value));
            // Data comes back only for a post; a get and a link with no type both answer with null
            // data.
            Assert.Equal($"{{\"displayName\":\"Ann Lee\",\"device\":\"Android\",\"version\":\"1.0\",\"path\":\"/api/hello\",\"data\":{(data == null ? "null" : $"\"{data}\"")}}}", answer);
        }

        [Theory]
        [InlineData("https://elsewhere.example/api", "show", "Invalid target")]
        [InlineData(null, "alert(1)", "Invalid callback")]
        public void ServiceCallRefusesAnotherTargetOrABadCallback(string target, string callback, string error)
        {
            SignIn();

            Tap(Call("get", target, callback));

            // Both refusals land on the no-network page, with the reason in err.
            WaitFor($"external.html?start=nonetwork&err={error}");
        }

        [Fact]
        public void ServiceCallOfAnExpiredUserChecksTheSession()
        {
            SignIn();
            System.Environment.SetEnvironmentVariable("TRIAL_DAYS", "0");

            Tap(Call("get"));

            WaitFor("external.html?start=expired");
        }

        [Theory]
        [InlineData("belbera://iap?id=P")]
        [InlineData("belbera://iap")]
        public void UnpaidPurchaseFails(string link)
        {
            var id = SignIn();
            var failed = new ManualResetEventSlim();
            // Subscribes before tapping so the failure message cannot arrive unseen, and waits up
            // to 15 seconds for it.
            MessagingCenter.Subscribe<object, object>(this, Instruction.IAPFail, (sender, err) => failed.Set());

            Tap(link);

            Assert.True(failed.Wait(TimeSpan.FromSeconds(15)));
            MessagingCenter.Unsubscribe<object, object>(this, Instruction.IAPFail);
            // A failed purchase leaves the same user signed in.
            Assert.Equal(id, Session.Instance.Key.UserId.ToString());
        }

        [Fact]
        public void PaidPurchaseReachesTheServiceAndEndsTheExpiry()
        {
            SignIn();
            System.Environment.SetEnvironmentVariable("TRIAL_DAYS", "0");
            Start("external.html?start=expired");
            CrossInAppBilling.Current.Paid = true;

            try
            {
                Tap("belbera://iap?id=P");

                WaitFor("Service takes the receipt P.");
                WaitFor("internal.html?start=start&session=");
            }
            finally
            {
                // Resets the flag even when a wait fails, so other tests see unpaid purchases.
                CrossInAppBilling.Current.Paid = false;
            }
        }

        [Fact]
        public void AnExceptionThatEscapesIsReported()
        {
            var id = SignIn();

            Tap("belbera://signup");

            // The signup link lacks a provider parameter, and the resulting key-lookup exception
            // is reported together with the device and user id.
            WaitFor($"Service gets the error report Android - {id}: The given key 'provider' was not present");
        }
    }
}
