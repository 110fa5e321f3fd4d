using System.Threading.Tasks;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Registers this device with the server for OAuth. The call takes no arguments, so it must
    /// gather its own device data.
    /// </summary>
    internal interface IOauthDeviceRegistrationService
    {
        /// <summary>
        /// Registers the device.
        /// </summary>
        Task RegisterDevice();
    }
}
