using System;
using SQLite;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Row holding a question as JSON. The table is named after the class.
    /// </summary>
    public class QuestionsStorageModel
    {
        [PrimaryKey]
        public string LocalId { get; set; }

        public DateTime LastSyncDateTimeUtc { get; set; }

        public string JsonContent { get; set; }

        public int RemoteId { get; set; }

        public SyncStatusEnum SyncStatus { get; set; }
    }
}
