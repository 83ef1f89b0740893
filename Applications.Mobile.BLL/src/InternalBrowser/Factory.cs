/*
 * Returns the platform IBrowser registered with DependencyService, resolving it again on each
 * call.
 */
using Xamarin.Forms;

namespace Applications.Mobile.BLL.InternalBrowser
{
    public class Factory
    {
        public IBrowser Create()
        {
            return DependencyService.Get<IBrowser>();
        }
    }
}
