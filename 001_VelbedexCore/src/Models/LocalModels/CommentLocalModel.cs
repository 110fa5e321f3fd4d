using System;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.LocalModels
{
    /// <summary>
    /// A comment as kept on the device; PostId is the local id of its question or solution, as
    /// RefersToQuestion tells.
    /// </summary>
    public class CommentLocalModel
    {
        public string LocalId { get; set; }

        public int RemoteId { get; set; }

        public string Description { get; set; }

        public bool RefersToQuestion { get; set; }

        public string PostId { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public DateTime ContentUpdated { get; set; }

        public UserModel User { get; set; }

        /// <summary>
        /// The user URL string from the create or update response, which has no user object.
        /// </summary>
        public string UserUrl { get; set; }

        public string PromotedSolution { get; set; }

        public ContentStateEnum ContentState { get; set; }
    }
}
