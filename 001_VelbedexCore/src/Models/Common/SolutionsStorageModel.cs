using System;
using SQLite;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Row holding a solution as JSON; QuestionId is the question's local id. The table is named
    /// after the class.
    /// </summary>
    public class SolutionsStorageModel
    {
        [PrimaryKey]
        public string LocalId { get; set; }

        public DateTime LastSyncDateTimeUtc { get; set; }

        public string JsonContent { get; set; }

        public int RemoteId { get; set; }

        public SyncStatusEnum SyncStatus { get; set; }

        public string QuestionId { get; set; }
    }
}
