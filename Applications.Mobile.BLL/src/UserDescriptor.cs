/*
 * Describes a signed-in user. It is filled from the id and query of the sign-in return URL and
 * serialized into the start page URL.
 */
using System;
using Newtonsoft.Json;

namespace Applications.Mobile.BLL
{
    public class UserDescriptor
    {
        public Guid UserId { get; set; }

        public bool Expired { get; set; }

        public string Start { get; set; }

        public bool Trial { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// An unparseable id gives Guid.Empty, and absent keys leave Start, DisplayName and Email
        /// unchanged. Expired defaults to false and Trial to true. bool.TryParse yields false on
        /// bad text, so trial=yes gives Trial false.
        /// </summary>
        public void Init(string id, string query)
        {
            var uid = Guid.Empty;

            Guid.TryParse(id, out uid);

            UserId = uid;

            var expired = false;
            var trial = true;

            var queryParts = HttpUtility.ParseQueryString(query);

            if (queryParts.ContainsKey("start"))
            {
                Start = queryParts["start"];
            }

            if (queryParts.ContainsKey("expired"))
            {
                bool.TryParse(queryParts["expired"], out expired);
            }

            if (queryParts.ContainsKey("trial"))
            {
                bool.TryParse(queryParts["trial"], out trial);
            }

            if (queryParts.ContainsKey("display"))
            {
                DisplayName = queryParts["display"];
            }

            if (queryParts.ContainsKey("email"))
            {
                Email = queryParts["email"];
            }
            
            Expired = expired;
            Trial = trial;
        }
        
        public string ToSafeUrl()
        {
            // Serializes all properties to JSON and percent-escapes it to fit in one query value.
            return Uri.EscapeDataString(JsonConvert.SerializeObject(this));
        }
    }
}
