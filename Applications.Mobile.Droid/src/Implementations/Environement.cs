/*
 * Chooses the start page for the app's web view from the current session key.
 */
[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.Environement))]

namespace Applications.Mobile.Droid.Implementations
{
    using BLL;

    public class Environement : IEnvironement
    {
        public string GetStart()
        {
            // With no session key, the user lands on the signup page.
            string start = "external.html?start=signup";

            if (Session.Instance.HasKey)
            {
                var key = Session.Instance.Key;

                if (key.Expired)
                {
                    start = "external.html?start=expired";
                }
                else
                {
                    start = "outbox";

                    // The match ignores case, so a Start of "QuickStart" gives "start" and a null
                    // Start keeps "outbox".
                    if (key.Start != null && key.Start.ToLower().Contains("start")) { start = "start"; }

                    // For example, a valid key whose Start is null yields
                    // "internal.html?start=outbox&session=" followed by the key's ToSafeUrl text.
                    start = $"internal.html?start={start}&session={key.ToSafeUrl()}";
                }
            }

            return start;
        }
    }
}
