/*
 * JSON body holding the description text sent when adding a comment.
 */
using Newtonsoft.Json;
using SQLite;

namespace Velbedex.Core.Models
{
    public class AddCommentApiModel
    {
        [JsonProperty("description")]
        [MaxLength(500)]
        public string Description { get; set; }
    }
}
