/*
 * Opens a Google Maps view in the internal browser, centred on the lat and long query values.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Applications.Mobile.BLL.Navigator
{
    public class MapNavigator : INavigator
    {
        public bool Override => true;

        public void Navigate(string url)
        {
            var uri = new Uri(url);

            var queryParts = HttpUtility.ParseQueryString(uri.Query);

            double lat = 0;
            double lng = 0;

            // TryParse leaves 0 for a missing or unparseable value, so a bad coordinate centres
            // the map on 0.
            double.TryParse(queryParts.ContainsKey("lat") ? queryParts["lat"] : null, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
            double.TryParse(queryParts.ContainsKey("long") ? queryParts["long"] : null, NumberStyles.Float, CultureInfo.InvariantCulture, out lng);

            // Invariant formatting keeps '.' as the decimal mark, so the comma between the numbers
            // stays a separator; lat=48.5 and long=2.25 give center=48.5,2.25.
            var googleUrl = FormattableString.Invariant($"https://www.google.com/maps/@?api=1&map_action=map&center={lat},{lng}");

            MessagingCenter.Send<object, string>(Application.Current, Instruction.ExternalBrowserOpen, googleUrl);
        }
    }
}
