/*
 * Allows navigation when the device reports connectivity, or while offline when the URL contains
 * start=nonetwork, as the error page does.
 */
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class CheckNetwork
    {
        public virtual bool Continue()
        {
            return Continue(string.Empty);
        }

        public virtual bool Continue(string url)
        {
            return DependencyService.Get<IConnectivity>().IsConnected() || url.Contains("start=nonetwork");
        }
    }
}
