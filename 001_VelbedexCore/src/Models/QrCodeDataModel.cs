/*
 * Data parsed from a QR code payload: a base URL, a one-time token, an OAuth code and per-platform
 * OAuth strings. OauthClientId has no key override, so it binds only by its own name.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class QrCodeDataModel
    {
        [JsonProperty("base_url")]
        public string BaseUrl { get; set; }

        [JsonProperty("one_time_token")]
        public string OneTimeToken { get; set; }

        [JsonProperty("oauth_code")]
        public string OauthCode { get; set; }

        public string OauthClientId { get; set; }

        [JsonProperty("oauth")]
        public DeviceOauths Oauth { get; set; }
    }
}
