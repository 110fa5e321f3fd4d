using Velbedex.Core.Models;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Supplies a device identifier string and a device information model. The model has the same
    /// type that PutUserOauthMetadata sends to the server.
    /// </summary>
    public interface IGetIdentifierService
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <returns>The identifier</returns>
        string GetIdentifier();

        /// <summary>
        /// Gets the device information.
        /// </summary>
        DeviceInfoModel GetDeviceInfo();
    }
}
