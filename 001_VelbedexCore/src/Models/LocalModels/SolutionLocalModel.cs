using System;
using System.Collections.Generic;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.LocalModels
{
    /// <summary>
    /// A solution as kept on the device; QuestionId is the question's local id.
    /// </summary>
    public class SolutionLocalModel
    {
        public string LocalId { get; set; }

        public int RemoteId { get; set; }

        public string Description { get; set; }

        public string QuestionId { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public DateTime? ContentUpdatedUtc { get; set; }

        public DateTime? PublishedUtc { get; set; }

        public DateTime? ExpiredUtc { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsPublished { get; set; }

        public RatingLocalModel Rating { get; set; }

        public int RatingCount { get; set; }

        public UserModel User { get; set; }

        /// <summary>
        /// The user URL string from the create or update response, which has no user object.
        /// </summary>
        public string UserUrl { get; set; }

        public IEnumerable<CommentLocalModel> Comments { get; set; }

        public IEnumerable<AttachmentApiModel> Attachments { get; set; }

        public ContentStateEnum ContentState { get; set; }
    }
}
