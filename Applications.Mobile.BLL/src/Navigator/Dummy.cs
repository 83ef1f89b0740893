/*
 * Navigator for file URLs: it does nothing and never cancels the load.
 */
namespace Applications.Mobile.BLL.Navigator
{
    public class Dummy : INavigator
    {
        public bool Override => false;

        public void Navigate(string url) {}
    }
}
