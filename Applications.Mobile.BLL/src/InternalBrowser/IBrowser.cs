/*
 * Declares Open, which takes a URL string, and a parameterless Close method.
 */
namespace Applications.Mobile.BLL.InternalBrowser
{
    public interface IBrowser
    {
        void Open(string url);
        void Close();
    }
}
