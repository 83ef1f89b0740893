/*
 * Clears the session, then sends ExternalBrowserReturn with a null user, so Main closes the
 * internal browser and reloads.
 */
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class SignOutNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            Session.Instance.Unregister(true);

            MessagingCenter.Send<object, UserDescriptor>(Application.Current, Instruction.ExternalBrowserReturn, null);
        }
    }
}
