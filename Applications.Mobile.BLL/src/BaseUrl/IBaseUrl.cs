/*
 * Declares a contract with one parameterless Get method returning a string.
 */
namespace Applications.Mobile.BLL.BaseUrl
{
    public interface IBaseUrl
    {
        string Get();
    }
}
