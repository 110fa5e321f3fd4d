/*
 * Device description serialized with snake_case keys. ClientMetadataModel inherits these four
 * fields, so changing a key changes both payloads.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class DeviceInfoModel
    {
        [JsonProperty("device_name")]
        public string DeviceName { get; set; }

        [JsonProperty("model_name")]
        public string ModelName { get; set; }

        [JsonProperty("model_identifier")]
        public string ModelIdentifier { get; set; }

        [JsonProperty("device_type")]
        public string DeviceType { get; set; }
    }
}
