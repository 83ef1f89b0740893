/*
 * Imports List<string>, which Create uses for its address and ccs parameters alongside three
 * strings.
 */
using System.Collections.Generic;

namespace Applications.Mobile.BLL.Mailto
{
    public interface IMailTo
    {
        void Create(List<string> emailAddresses, List<string> ccs, string subject, string body, string htmlBody);
    }
}
