/*
 * Holds the token fields a login response is read into: a token with soft and hard expiry strings,
 * and an access token, a refresh token, an integer expires_in and a token type.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class AuthorisationModel
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expires_soft")]
        public string TokenExpiresSoft { get; set; }

        [JsonProperty("expires_hard")]
        public string TokenExpiresHard { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }
    }
}
