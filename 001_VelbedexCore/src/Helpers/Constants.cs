/*
 * Shared limits and regex patterns for question titles, tags, file size and user mentions.
 */
using Velbedex.Core.Enums;

namespace Velbedex.Core.Helpers
{
    public class Constants
    {
        public const int QuestionTitleCount = 100;
        public const int QuestionMinTitleCount = 10;

        /// <summary>
        /// Group 1 is the display name, group 2 the numeric id.
        /// </summary>
        public const string UserRegexPattern = @"\[~(.+?)\|id:([0-9]+)\]";
        public const string UserLinkRegexPattern = "<a href=\"\\/user\\/(\\d*)\">([\\w ]*)<\\/a>";
        public const string HtmlTagsRegexPattern = @"class=\""[p,s]1\""";

        public const long MAX_FILE_SIZE = 26214400;

        public const int MaxTagsCount = 10;
    }
}
