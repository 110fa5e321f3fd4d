/*
 * Severity levels numbered one to three, so the default zero matches no named member.
 */
namespace Velbedex.Core.Enums
{
    public enum LogLevel
    {
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
