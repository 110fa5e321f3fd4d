/*
 * Full question detail: the shared base fields plus an ownership flag, comments, solutions and
 * attachments. Comments and Solutions bind by property name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class QuestionFullApiModel : QuestionBaseApiModel
    {
        [JsonProperty("is_mine")]
        public bool IsMine { get; set; }

        public IEnumerable<CommentApiModel> Comments { get; set; }

        public IEnumerable<SolutionApiModel> Solutions { get; set; }

        [JsonProperty("attachments")]
        public IEnumerable<AttachmentApiModel> Attachments { get; set; }
    }
}
