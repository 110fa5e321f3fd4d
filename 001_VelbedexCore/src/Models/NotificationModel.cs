/*
 * Notification read from JSON. The same type also serves as the paged list wrapper: the outer
 * object fills the total and the items, and each item fills the per-notification fields.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models.Common;

namespace Velbedex.Core.Models
{
    public class NotificationModel : BaseModel
    {
        [JsonProperty("total")]
        public int TotalCount;

        [JsonProperty("items")]
        public List<NotificationModel> Items { get; set; }

        [JsonProperty("question_id")]
        public int? QuestionId { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("target_id")]
        public int? TargetId { get; set; }

        [JsonProperty("target_type")]
        public string TargetType { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("is_read")]
        public bool IsRead { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Looks up the localised text keyed by Type on every read. JsonIgnore keeps this computed
        /// value out of serialized output.
        /// </summary>
        [JsonIgnore]
        public string Title => LocalisationManager.GetString(Type);

        [JsonProperty("created")]
        public DateTime Created { get; set; }
    }
}
