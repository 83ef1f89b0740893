/*
 * Checks two pieces of parsing: HttpUtility.ParseQueryString, which turns a query string into
 * decoded name/value pairs, and UserDescriptor.Init, which reads a user id and a return-link query
 * into the user's properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Applications.Mobile.BLL;
using Xunit;

namespace Applications.Mobile.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ParseQueryStringDecodesNamesAndValues()
        {
            // Covers each decoding case: %20 and + both become spaces, %40 becomes @, and the
            // HTML-escaped separator "&amp;" still separates x=1 from the part before it.
            var parts = HttpUtility.ParseQueryString("?start=start&display=Ann%20Lee&email=a%40b.example&note=a+b&amp;x=1");

            Assert.Equal("start", parts["start"]);
            Assert.Equal("Ann Lee", parts["display"]);
            Assert.Equal("a@b.example", parts["email"]);
            Assert.Equal("a b", parts["note"]);
            Assert.Equal("1", parts["x"]);
        }

        [Fact]
        public void ParseQueryStringSkipsAPartWithoutANameAndKeepsTheLastOfARepeatedName()
        {
            // "flag" has no '=' and the trailing '&' leaves an empty part, so neither yields an
            // entry, while the second start=b replaces start=a.
            var parts = HttpUtility.ParseQueryString("?start=a&flag&start=b&");

            Assert.Equal(new Dictionary<string, string> { ["start"] = "b" }, parts);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("?")]
        public void ParseQueryStringOfNoQueryIsEmpty(string query)
        {
            // A missing query, an empty one and a lone '?' all give an empty result rather than an
            // error.
            Assert.Empty(HttpUtility.ParseQueryString(query));
        }

        [Fact]
        public void ParseQueryStringWantsAnEncoding()
        {
            Assert.Throws<ArgumentNullException>(() => HttpUtility.ParseQueryString("a=1", (Encoding)null));
        }

        [Fact]
        public void InitReadsTheReturnLink()
        {
            var id = Guid.NewGuid();
            var user = new UserDescriptor();

            // The query is passed without a leading '?', and "true"/"false" text sets the two
            // flags.
            user.Init(id.ToString(), "start=outbox&expired=true&trial=false&display=Ann%20Lee&email=a%40b.example");

            Assert.Equal(id, user.UserId);
            Assert.Equal("outbox", user.Start);
            Assert.True(user.Expired);
            Assert.False(user.Trial);
            Assert.Equal("Ann Lee", user.DisplayName);
            Assert.Equal("a@b.example", user.Email);
        }

        [Fact]
        public void InitDefaultsToAnUnexpiredTrialOfNoUser()
        {
            var user = new UserDescriptor();

            // "0" does not parse as a Guid and yields Guid.Empty, and an empty query leaves Start
            // null, Expired false and Trial true.
            user.Init("0", "");

            Assert.Equal(Guid.Empty, user.UserId);
            Assert.Null(user.Start);
            Assert.False(user.Expired);
            Assert.True(user.Trial);
        }
    }
}
