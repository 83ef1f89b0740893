/*
 * Parses URL query strings into a string dictionary. The public overloads strip a leading '?',
 * return an empty collection for null or empty input, and pass the rest to the internal parser.
 * That parser HTML-decodes the whole string, splits it on '&', splits each segment at its first
 * '=' and URL-decodes both sides. The returned dictionary is a private subclass whose ToString
 * joins the pairs back into key=value text without re-encoding.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Applications.Mobile.BLL
{
    public sealed class HttpUtility
    {
        /// <summary>
        /// Dictionary whose text form is its pairs joined with '&amp;', such as a=1&amp;b=2; an
        /// empty collection gives "".
        /// </summary>
        private sealed class HttpQSCollection : Dictionary<string, string>
        {
            public override string ToString()
            {
                if (Count == 0)
                {
                    return "";
                }

                var sb = new StringBuilder();

                foreach (var key in Keys)
                {
                    sb.AppendFormat("{0}={1}&", key, this[key]);
                }

                if (sb.Length > 0)
                {
                    // Drops the trailing '&' left by the loop.
                    sb.Length--;
                }

                return sb.ToString();
            }
        }

        public static Dictionary<string, string> ParseQueryString(string query)
        {
            return ParseQueryString(query, Encoding.UTF8);
        }

        public static Dictionary<string, string> ParseQueryString(string query, Encoding encoding)
        {
            // A null query yields an empty collection before the encoding is checked.
            if (query == null)
            {
                return new HttpQSCollection();
            }

            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            if (query.Length == 0 || (query.Length == 1 && query[0] == '?'))
            {
                return new HttpQSCollection();
            }

            if (query[0] == '?')
            {
                query = query.Substring(1);
            }

            var result = new HttpQSCollection();

            ParseQueryString(query, encoding, result);
            return result;
        }

        /// <summary>
        /// Fills result from query. A segment with no '=' is skipped, and a repeated name keeps its
        /// last value. Trace for "a=1&amp;b": the first pass finds '=' at 1 and '&amp;' at 3,
        /// stores a=1 and moves namePos to 4. The second pass finds neither, so name stays null,
        /// valueEnd becomes the end and the loop stops, leaving only a=1.
        /// </summary>
        internal static void ParseQueryString(string query, Encoding encoding, Dictionary<string, string> result)
        {
            if (query.Length == 0)
            {
                return;
            }

            // HTML decoding runs before splitting, so "&amp;" in the input acts as a separator.
            string decoded = WebUtility.HtmlDecode(query);
            int decodedLength = decoded.Length;
            int namePos = 0;
            bool first = true;

            while (namePos <= decodedLength)
            {
                int valuePos = -1, valueEnd = -1;
                // Only the first '=' before the next '&' splits name from value; later '='
                // characters stay in the value.
                for (int q = namePos; q < decodedLength; q++)
                {
                    if (valuePos == -1 && decoded[q] == '=')
                    {
                        valuePos = q + 1;
                    }
                    else if (decoded[q] == '&')
                    {
                        valueEnd = q;
                        break;
                    }
                }

                // Skips one '?' at the very start of the string, on the first segment only.
                if (first)
                {
                    first = false;
                    if (decoded[namePos] == '?')
                        namePos++;
                }

                string name;
                if (valuePos == -1)
                {
                    name = null;
                    valuePos = namePos;
                }
                else
                {
                    // valuePos points just past the '=', so the name length is valuePos - namePos
                    // - 1.
                    name = WebUtility.UrlDecode(decoded.Substring(namePos, valuePos - namePos - 1));
                }

                // With no '&' left this is the last segment: the value runs to the end, and
                // namePos = -1 ends the loop after storing.
                if (valueEnd < 0)
                {
                    namePos = -1;
                    valueEnd = decoded.Length;
                }
                else
                {
                    namePos = valueEnd + 1;
                }

                string value = WebUtility.UrlDecode(decoded.Substring(valuePos, valueEnd - valuePos));

                if (name != null)
                {
                    result[name] = value;
                }
                if (namePos == -1)
                {
                    break;
                }
            }
        }
    }
}
