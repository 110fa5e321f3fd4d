/*
 * Error envelope whose nested Error object carries a message and a code, plus a title and a
 * message intended for the user.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class ErrorApiModel
    {
        public Error Error { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }

        public string Code { get; set; }

        [JsonProperty("error_user_title")]
        public string ErrorUserTitle { get; set; }

        [JsonProperty("error_user_msg")]
        public string ErrorUserMessage { get; set; }
    }
}
