/*
 * Follow state for a question: whether the user follows it and whether they unfollowed, with the
 * question and the user given as strings.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class QuestionFollowApiModel
    {
        [JsonProperty("is_following")]
        public bool IsFollowing { get; set; }

        [JsonProperty("has_unfollowed")]
        public bool HasUnfollowed { get; set; }

        public string Question { get; set; }

        public string User { get; set; }
    }
}
