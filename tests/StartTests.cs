/*
 * Checks the first page shown at launch: the signup page when signed out, and the no-network page
 * when the connectivity URL points at an unreachable local port.
 */
using Xunit;

namespace Applications.Mobile.Tests
{
    public class StartTests : DeviceTest
    {
        [Fact]
        public void SignedOutStartsOnTheSignupPage()
        {
            Start("external.html?start=signup&domain=");
        }

        [Fact]
        public void WithoutNetworkStartsOnTheNoNetworkPage()
        {
            System.Environment.SetEnvironmentVariable("APP_CONNECTIVITY_URL", "http://127.0.0.1:9");

            Start("external.html?start=nonetwork");
        }
    }
}
