/*
 * Reads the notification count from the JSON key "notifications".
 */
using Newtonsoft.Json;
using Velbedex.Core.Models.Common;

namespace Velbedex.Core.Models
{
    public class NotificationsCountModel : BaseModel
    {
        [JsonProperty("notifications")]
        public int Count { get; set; }
    }
}
