/*
 * JSON body holding the description text sent when adding a solution.
 */
using Newtonsoft.Json;
using SQLite;

namespace Velbedex.Core.Models
{
    public class AddSolutionApiModel
    {
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
