/*
 * Converts user mentions between the markup [~Name|id:7] and HTML user links, or strips them to
 * the bare name. Null or empty input is returned unchanged.
 */
using System.Text.RegularExpressions;

namespace Velbedex.Core.Converters
{
    public class UserMentioningConverter
    {
        private const string REPLACEMENT = "$1";
        private const string REPLACEMENT_BOLD = "<b>$1</b>";

        private static readonly Regex rgx = new Regex(Helpers.Constants.UserRegexPattern);

        /// <summary>
        /// Keeps only group 1, the name, so [~Name|id:7] becomes Name, or &lt;b&gt;Name&lt;/b&gt;
        /// when bold is set.
        /// </summary>
        public static string Convert(string value, bool bold = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return rgx.Replace(value, bold ? REPLACEMENT_BOLD : REPLACEMENT);
        }

        /// <summary>
        /// Turns &lt;a href="/user/7"&gt;Name&lt;/a&gt; into [~Name|id:7], with the pattern's
        /// groups in the opposite order to the mention markup.
        /// </summary>
        public static string ConvertLink(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return new Regex(Helpers.Constants.UserLinkRegexPattern).Replace(value, "[~$2|id:$1]");
        }

        public static string ConvertToLink(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return rgx.Replace(value, "<a href=\"/user/$2\">$1</a>");
        }
    }
}
