/*
 * Pairs a JavaScript function name with the value passed to it through MessagingCenter.
 */
namespace Applications.Mobile.BLL.Navigator
{
    public class NavigatorInstructions
    {
        public string Function { get; set; }

        public string Value { get; set; }
    }
}
