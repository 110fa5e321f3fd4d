using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;

namespace Velbedex.Droid.Services
{
    /// <summary>
    /// Android version of IDeviceService; GetPlatform always reports Android.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        public DevicePlatform GetPlatform()
        {
            return DevicePlatform.Android;
        }
    }
}
