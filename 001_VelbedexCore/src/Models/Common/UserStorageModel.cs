using System;
using SQLite;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Row holding the cached profile as JSON. The table is named after the class.
    /// </summary>
    public class UserStorageModel
    {
        [PrimaryKey]
        public string LocalId { get; set; }

        public DateTime LastSyncDateTimeUtc { get; set; }

        public string JsonContent { get; set; }

        public SyncStatusEnum SyncStatus { get; set; }
    }
}
