/*
 * Question list entry that also acts as the page wrapper. The outer object carries the items and
 * the total, and each item carries the follow, read and update flags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class QuestionStreamApiModel : QuestionBaseApiModel
    {
        [JsonProperty("items")]
        public IEnumerable<QuestionStreamApiModel> Items { get; set; }

        [JsonProperty("total")]
        public int TotalItemsCount { get; set; }

        [JsonProperty("is_following")]
        public bool IsFollowing { get; set; }

        [JsonProperty("has_read")]
        public bool HasRead { get; set; }

        [JsonProperty("has_updates")]
        public bool HasUpdates { get; set; }

        /// <summary>
        /// A single string here, unlike the AttachmentApiModel list in QuestionFullApiModel under
        /// the same key.
        /// </summary>
        [JsonProperty("attachments")]
        public string Attachments { get; set; }
    }
}
