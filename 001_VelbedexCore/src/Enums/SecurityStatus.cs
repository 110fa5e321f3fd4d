/*
 * Values returned by ISecurityService.CheckPasswordSet; None, numbered zero, is the default.
 */
namespace Velbedex.Core.Enums
{
    public enum SecurityStatus
    {
        None,
        NonAdmin,
        NonPassword,
        NonEncryption,
        Checked
    }
}
