/*
 * Declares a contract that reports a Payload and returns a bool.
 */
namespace Applications.Mobile.BLL.IAP
{
    public interface IIPN
    {
        bool Report(Payload payload);
    }
}
