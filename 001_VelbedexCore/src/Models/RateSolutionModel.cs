/*
 * Request body sending one integer rating for a solution.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class RateSolutionModel
    {
        [JsonProperty("rating")]
        public int Rating { get; set; }
    }
}
