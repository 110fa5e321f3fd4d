/*
 * Login request body. Login is sent under the JSON key "email", alongside the password and an API
 * key.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class SimpleLoginModel
    {
        [JsonProperty("email")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("api_key")]
        public string ApiKey { get; set; }
    }
}
