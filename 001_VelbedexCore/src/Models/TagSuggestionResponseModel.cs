/*
 * Suggested tags returned as plain strings under "items", with the count under "total".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Velbedex.Core.Models.Common;

namespace Velbedex.Core.Models
{
    public class TagSuggestionResponseModel : BaseModel
    {
        [JsonProperty("items")]
        public IEnumerable<string> Tags { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }
    }
}
