/*
 * Lets http(s) pages load in the web view; a URL containing /signout anywhere also signs the user
 * out first.
 */
namespace Applications.Mobile.BLL.Navigator
{
    public class LegacyNavigator : INavigator
    {
        public bool Override => false;

        public void Navigate(string url)
        {
            if (url.Contains("/signout"))
            {
                var signout = new SignOutNavigator();
                signout.Navigate(url);
            }
        }
    }
}
