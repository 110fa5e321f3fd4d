/*
 * Rating breakdown in which JSON keys "1" to "5" map to One through Five, each holding an integer.
 */
using Newtonsoft.Json;
using Velbedex.Core.Models.Common;

namespace Velbedex.Core.Models
{
    public class RateDetailsModel : BaseModel
    {
        [JsonProperty("1")]
        public int One { get; set; }

        [JsonProperty("2")]
        public int Two { get; set; }

        [JsonProperty("3")]
        public int Three { get; set; }

        [JsonProperty("4")]
        public int Four { get; set; }

        [JsonProperty("5")]
        public int Five { get; set; }
    }
}
