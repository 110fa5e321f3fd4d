/*
 * Fields shared by the question payloads. QuestionFullApiModel and QuestionStreamApiModel both
 * extend this class, so a key changed here changes both the detail parsing and the list parsing.
 * Created, updated, content-updated and last-activity dates are non-nullable, so a missing key
 * leaves DateTime.MinValue.
 */
namespace Velbedex.Core.Models
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class QuestionBaseApiModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("is_published")]
        public bool IsPublished { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("solution_count")]
        public int SolutionCount { get; set; }

        [JsonProperty("created")]
        public DateTime CreatedUtc { get; set; }

        [JsonProperty("updated")]
        public DateTime UpdatedUtc { get; set; }

        [JsonProperty("content_updated")]
        public DateTime ContentUpdatedUtc { get; set; }

        [JsonProperty("last_activity")]
        public DateTime LastActivityUtc { get; set; }

        /// <summary>
        /// Nullable, unlike the other dates, so a missing or null "last_seen" stays null instead of
        /// becoming DateTime.MinValue.
        /// </summary>
        [JsonProperty("last_seen")]
        public DateTime? LastSeenUtc { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("view_count")]
        public int ViewCount { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Uses the same TagRelationModel shape and key that AskQuestionApiModel sends.
        /// </summary>
        [JsonProperty("tag_relations")]
        public IEnumerable<TagRelationModel> TagRelations { get; set; }
    }
}
