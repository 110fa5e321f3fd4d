/*
 * One tag on a question, with the "is_auto" flag beside it.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class TagRelationModel
    {
        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("is_auto")]
        public bool IsAuto { get; set; }
    }
}
