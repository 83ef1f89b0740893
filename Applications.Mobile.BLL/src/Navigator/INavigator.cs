/*
 * Declares Navigate, which takes a URL string, and a read-only bool Override property.
 */
namespace Applications.Mobile.BLL.Navigator
{
    public interface INavigator
    {
        void Navigate(string url);
        bool Override { get; }
    }
}
