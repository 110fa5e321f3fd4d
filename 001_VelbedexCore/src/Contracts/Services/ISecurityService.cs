using Velbedex.Core.ViewModels;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Checks the device's security state and can close the app. CheckPasswordSet returns a
    /// SecurityStatus; Checked is the value meaning every check passed.
    /// </summary>
    public interface ISecurityService
    {
        /// <summary>
        /// Checks the password set.
        /// </summary>
        SecurityStatus CheckPasswordSet();

        /// <summary>
        /// Closes the app.
        /// </summary>
        void CloseApp();

        /// <summary>
        /// Starts the security checking.
        /// </summary>
        void StartSecurityChecking();
    }
}
