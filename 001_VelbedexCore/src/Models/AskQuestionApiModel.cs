/*
 * JSON body for asking a question: a title, a description and the chosen tags, serialized under
 * the key "tag_relations".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Velbedex.Core.Models
{
    public class AskQuestionApiModel
    {
        [JsonProperty("title")]
        [MaxLength(100)]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("tag_relations")]
        public IEnumerable<TagRelationModel> Tags { get; set; }
    }
}
