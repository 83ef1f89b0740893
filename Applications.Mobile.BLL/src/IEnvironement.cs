/*
 * Declares a contract whose parameterless GetStart method returns a string.
 */
namespace Applications.Mobile.BLL
{
    public interface IEnvironement
    {
        string GetStart();
    }
}
