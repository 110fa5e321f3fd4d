using Velbedex.Core.Enums;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Reports which mobile platform the app is running on.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <returns>The platform</returns>
        DevicePlatform GetPlatform();
    }
}
