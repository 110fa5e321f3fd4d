/*
 * Holds the nullable time from "last_requested", which stays null when the key is absent.
 */
using Newtonsoft.Json;
using System;

namespace Velbedex.Core.Models
{
    public class RequestValidationResponseApiModel
    {
        [JsonProperty("last_requested")]
        public DateTime? Last_Requested { get; set; }
    }
}
