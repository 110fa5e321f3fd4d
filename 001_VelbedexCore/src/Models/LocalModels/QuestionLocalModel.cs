using System;
using System.Collections.Generic;

namespace Velbedex.Core.Models.LocalModels
{
    /// <summary>
    /// A question as kept on the device. RemoteId 0 means it is not on the server yet.
    /// </summary>
    public class QuestionLocalModel
    {
        public string LocalId { get; set; }

        public int RemoteId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public string Language { get; set; }

        public string Slug { get; set; }

        public int ViewCount { get; set; }

        public int SolutionCount { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime ContentUpdatedUtc { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public DateTime LastActivityUtc { get; set; }

        public DateTime? LastSeenUtc { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsPublished { get; set; }

        public bool HasRead { get; set; }

        public bool HasUpdates { get; set; }

        public bool HasUnfollowed { get; set; }

        public bool IsMine { get; set; }

        public bool IsFollowing { get; set; }

        public bool Tranding { get; set; }

        /// <summary>
        /// The user URL string from the follow response.
        /// </summary>
        public string User { get; set; }

        public IEnumerable<TagRelationModel> TagRelations { get; set; }

        public IEnumerable<AttachmentApiModel> Attachments { get; set; }

        public IEnumerable<SolutionLocalModel> Solutions { get; set; }

        public IEnumerable<CommentLocalModel> Comments { get; set; }
    }
}
