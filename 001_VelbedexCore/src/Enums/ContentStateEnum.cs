/*
 * Three content states; None is zero, so it is the default value.
 */
namespace Velbedex.Core.Enums
{
    public enum ContentStateEnum
    {
        None,
        New,
        Updated
    }
}
