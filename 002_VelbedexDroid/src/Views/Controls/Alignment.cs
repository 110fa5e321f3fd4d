/*
 * Two-value horizontal alignment, with Left as zero and Right as one.
 */
namespace Velbedex.Droid.Views.Controls {
    public enum Alignment
    {
        Left = 0x00,
        Right = 0x01,
    }
}
