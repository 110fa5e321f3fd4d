/*
 * Four content kinds numbered zero to three; MediaAndText is its own member, not a flags
 * combination.
 */
namespace Velbedex.Core.Enums
{
    public enum HtmlContentType
    {
        None,
        Media,
        Text,
        MediaAndText
    }
}
