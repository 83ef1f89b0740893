/*
 * Cancels the load and sends Instruction.Error with a null message, which Main turns into its
 * offline page.
 */
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class NoNetworkNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            MessagingCenter.Send<object, string>(Application.Current, Instruction.Error, null);
        }
    }
}
