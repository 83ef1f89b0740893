/*
 * Lists four result kinds; by declaration order Redirect is 0 and None is 3.
 */
namespace Applications.Mobile.BLL
{
    public enum ResultType
    {
        Redirect,
        Notification,
        Error,
        None
    }
}
