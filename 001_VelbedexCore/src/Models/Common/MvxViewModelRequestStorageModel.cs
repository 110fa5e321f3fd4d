using System;
using SQLite;

namespace Velbedex.Core.Models.Common
{
    /// <summary>
    /// Row holding a navigation request as JSON. The table is named after the class.
    /// </summary>
    public class MvxViewModelRequestStorageModel
    {
        [PrimaryKey]
        public string LocalId { get; set; }

        public DateTime LastSyncDateTimeUtc { get; set; }

        public string JsonContent { get; set; }

        public string ViewModelTypeName { get; set; }
    }
}
