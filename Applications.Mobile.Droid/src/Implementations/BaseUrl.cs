/*
 * Registers with the Xamarin.Forms dependency service a base-URL provider that points at the
 * Android app's bundled asset folder.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.BaseUrl))]

namespace Applications.Mobile.Droid.Implementations
{
    public class BaseUrl : BLL.BaseUrl.IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
