/*
 * Solution as returned by the API. The publish, content-update and expiry dates are nullable,
 * while the creation and update dates bind from the capitalised keys "Created" and "Updated".
 */
using System;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class SolutionResponseApiModel
    {
        public int Id { get; set; }

        public bool IsPublished { get; set; }

        public bool IsDeleted { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a missing or null rating stays null rather than becoming 0.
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

        public string User { get; set; }

        public string Question { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft keeps whatever JSON arrives: a JObject for an object, or a
        /// boxed value for a primitive.
        /// </summary>
        public object ValidityPeriod { get; set; }

        public object Expires { get; set; }
    }
}
