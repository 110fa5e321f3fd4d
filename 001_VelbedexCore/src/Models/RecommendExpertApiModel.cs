/*
 * Request body naming one recipient by integer id, with the message to send.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class RecommendExpertApiModel
    {
        [JsonProperty("recipient")]
        public int Recipient { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
