/*
 * Backend setting telling the app whether a passcode is enforced.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class BackendSettingsModel
    {
        [JsonProperty("passcode_enforced")]
        public bool PasscodeEnforced { get; set; }
    }
}
