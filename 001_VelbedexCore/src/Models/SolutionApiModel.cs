using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    /// <summary>
    /// A solution as returned within a question; unlike SolutionResponseApiModel, User is the
    /// full object.
    /// </summary>
    public class SolutionApiModel
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public bool IsPublished { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// The average rating.
        /// </summary>
        public double? Rating { get; set; }

        [JsonProperty("rating_count")]
        public int RatingCount { get; set; }

        [JsonProperty("Created")]
        public DateTime CreatedUtc { get; set; }

        [JsonProperty("Updated")]
        public DateTime UpdatedUtc { get; set; }

        [JsonProperty("content_updated")]
        public DateTime? ContentUpdatedUtc { get; set; }

        [JsonProperty("published")]
        public DateTime? PublishedUtc { get; set; }

        [JsonProperty("expires")]
        public DateTime? ExpiredUtc { get; set; }

        public UserModel User { get; set; }

        public IEnumerable<CommentApiModel> Comments { get; set; }

        public IEnumerable<AttachmentApiModel> Attachments { get; set; }
    }
}
