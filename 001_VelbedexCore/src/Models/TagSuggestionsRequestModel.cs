/*
 * Request for tag suggestions built from a question's title and description and the tags already
 * chosen.
 */
using Newtonsoft.Json;
using Velbedex.Core.Models.Common;
using System.Collections.Generic;
using System.Linq;

namespace Velbedex.Core.Models
{
    public class TagSuggestionsRequestModel : BaseModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("excluded_tags")]
        public IEnumerable<string> ExcludedTags { get; set; }

        /// <summary>
        /// Computed on each read and serialized as "limit". With a maximum of 5 and two excluded
        /// tags it sends 3, and with no excluded list it sends the full maximum.
        /// </summary>
        [JsonProperty("limit")]
        public int Limit => ExcludedTags != null
                    ? Helpers.Constants.MaxTagsCount - ExcludedTags.Count() // exclude already used tags
                    : Helpers.Constants.MaxTagsCount;
    }
}
