/*
 * Hands mailto URLs to the operating system and cancels the web view load.
 */
using System;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class MailToNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
