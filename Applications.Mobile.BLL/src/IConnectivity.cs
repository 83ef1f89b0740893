/*
 * Declares a contract whose parameterless IsConnected method returns a bool.
 */
namespace Applications.Mobile.BLL
{
    public interface IConnectivity
    {
        bool IsConnected();
    }
}
