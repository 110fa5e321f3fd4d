/*
 * Extends the device description with OAuth client, user and revocation details. Id, Updated and
 * Created have no key override, so they bind by their own names.
 */
using System;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class ClientMetadataModel : DeviceInfoModel
    {
        [JsonProperty("oauth_client_id")]
        public string OauthClientId { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        public int Id { get; set; }

        public DateTime Updated { get; set; }

        [JsonProperty("revocation_date")]
        public DateTime? RevocationDate { get; set; }

        public DateTime Created { get; set; }
    }
}
