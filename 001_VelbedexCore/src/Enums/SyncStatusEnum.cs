/*
 * Sync states used by ISolutionsRepository; New is zero, so it is the default value.
 */
namespace Velbedex.Core.Enums
{
    public enum SyncStatusEnum
    {
        New,
        Updated,
        Deleted,
        Synchronized,
        WaitForPublishing,
        Draft
    }
}
