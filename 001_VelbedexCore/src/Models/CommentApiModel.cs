/*
 * Comment as read from the API. The *Utc dates bind from the capitalised keys "Created" and
 * "Updated", and the author arrives as a nested UserModel.
 */
using System;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class CommentApiModel
    {
        public int Id { get; set; }

        public string Description { get; set; }

        [JsonProperty("Created")]
        public DateTime CreatedUtc { get; set; }

        [JsonProperty("Updated")]
        public DateTime UpdatedUtc { get; set; }

        [JsonProperty("content_updated")]
        public DateTime ContentUpdated { get; set; }

        public string PromotedSolution { get; set; }

        public UserModel User { get; set; }
    }
}
