using System;
using SQLite;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Row holding a comment as JSON; PostId is the local id of its question or solution. The
    /// table is named after the class.
    /// </summary>
    public class CommentsStorageModel
    {
        [PrimaryKey]
        public string LocalId { get; set; }

        public DateTime LastSyncDateTimeUtc { get; set; }

        public string JsonContent { get; set; }

        public int RemoteId { get; set; }

        public SyncStatusEnum SyncStatus { get; set; }

        public string PostId { get; set; }
    }
}
