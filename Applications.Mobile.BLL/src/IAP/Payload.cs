/*
 * Receipt data for IIPN reporting: the purchase token, with Sandbox fixed to true.
 */
namespace Applications.Mobile.BLL.IAP
{
    public class Payload
    {
        public bool Sandbox => true;

        public string Receipt { get; set; }
    }
}
