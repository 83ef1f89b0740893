/*
 * Starts the session before creating Main, whose constructor reads it for the first page load,
 * then sets a NavigationPage holding Main as the app's root page.
 */
using Applications.Mobile.BLL.Pages;
using Xamarin.Forms;

namespace Applications.Mobile.BLL
{
    public class App : Application
    {
        public App()
        {
            Session.Instance.Start();
            var main = new Main();
            var navigation = new NavigationPage();
            navigation.PushAsync(main);
            MainPage = navigation;
        }
    }
}
