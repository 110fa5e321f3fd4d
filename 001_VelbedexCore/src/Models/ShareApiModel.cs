/*
 * Request body sharing with a message and a list of integer recipient ids.
 */
namespace Velbedex.Core.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class ShareApiModel
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("recipients")]
        public IEnumerable<int> Recipients { get; set; }
    }
}
