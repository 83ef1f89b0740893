/*
 * Chooses the INavigator that handles a URL the web view is about to load. File URLs get Dummy
 * before any network check, so local pages load offline. Other URLs go to NoNetworkNavigator when
 * CheckNetwork refuses them. Otherwise the scheme selects the handler, and for belbera URLs so
 * does the authority.
 */
using System;

namespace Applications.Mobile.BLL.Navigator
{
    public class Factory
    {
        public bool Override { get; set; }

        public INavigator Create(string url)
        {
            var uri = new Uri(url);
            INavigator handler = null;

            if (uri.Scheme == "file")
            {
                return new Dummy();
            }

            // The URL itself is checked, so a start=nonetwork page still passes while offline.
            if (!new CheckNetwork().Continue(url))
            {
                return new NoNetworkNavigator();
            }

            switch (uri.Scheme)
            {
                case ("http"):
                case ("https"):
                    handler = new LegacyNavigator();
                    break;
                case ("mailto"):
                    handler = new MailToNavigator();
                    break;
                case("belbera"):
                {
                    switch (uri.Authority)
                    {
                        case "map":
                            handler = new MapNavigator();
                            break;
                        case "signup":
                            handler = new SignUpNavigator();
                            break;
                        case "subscribe":
                            handler = new SubscribeNavigator();
                            break;
                        case "iap":
                            handler = new IAPNavigator();
                            break;
                        case "signout":
                            handler = new SignOutNavigator();
                            break;
                        default:
                            handler = new RegisteredNavigator();
                            break;
                    }
                    break;
                }
            }

            return handler;
        }
    }
}
