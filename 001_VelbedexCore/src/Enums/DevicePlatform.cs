/*
 * Platform values; Unknown is zero, so an unset DevicePlatform reads as Unknown.
 */
namespace Velbedex.Core.Enums
{
    public enum DevicePlatform
    {
        Unknown,
        iOS,
        Android
    }
}
