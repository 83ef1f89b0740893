/*
 * Message names for MessagingCenter. A sender and its subscriber must use the same constant,
 * because delivery matches on the string value.
 */
namespace Applications.Mobile.BLL
{
    public class Instruction
    {
        public const string IAPFail = "IAPFail";
        public const string IAPSuceess = "IAPSuccess";
        public const string ExternalBrowserOpen = "ExternalLogin";
        public const string ExternalBrowserReturn = "ExternalReturn";
        public const string OauthCancel = "OauthCancel";
        public const string InternalNavigate = "InternalNavigate";
        public const string Callback = "Callback";
        public const string Error = "Error";
        public const string MailTo = "MailTo";
    }
}
