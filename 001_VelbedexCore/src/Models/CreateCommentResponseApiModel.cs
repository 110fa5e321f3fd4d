/*
 * Response after creating a comment. Unlike CommentApiModel, ContentUpdated has no key override,
 * and Question and User arrive as plain strings rather than objects.
 */
using System;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class CreateCommentResponseApiModel
    {
        public int Id { get; set; }

        public string Description { get; set; }

        [JsonProperty("Created")]
        public DateTime CreatedUtc { get; set; }

        [JsonProperty("Updated")]
        public DateTime UpdatedUtc { get; set; }

        public DateTime ContentUpdated { get; set; }

        public string Question { get; set; }

        public string User { get; set; }
    }
}
