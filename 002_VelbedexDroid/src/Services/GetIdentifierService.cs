using System;
using System.Threading;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Java.Lang;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Models;

namespace Velbedex.Droid.Services
{
    public class GetIdentifierService : IGetIdentifierService
    {
        private volatile string _identifier;
        private readonly ManualResetEventSlim _idsAvailable = new ManualResetEventSlim();

        /// <summary>
        /// ModelIdentifier is the manufacturer and model joined by one space. DeviceName comes from
        /// the "device_name" system setting. If that value is null or empty, or reading it throws
        /// (for example with a null top activity), Build.Device is used instead.
        /// </summary>
        public DeviceInfoModel GetDeviceInfo()
        {
            var deviceInfoModel = new DeviceInfoModel() { ModelIdentifier = $"{Android.OS.Build.Manufacturer} {Android.OS.Build.Model}", DeviceType = "mobile", ModelName = Android.OS.Build.Model };

            try
            {
                var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                deviceInfoModel.DeviceName = Android.Provider.Settings.System.GetString(activity.ContentResolver, "device_name");
                if (string.IsNullOrEmpty(deviceInfoModel.DeviceName))
                {
                    deviceInfoModel.DeviceName = Android.OS.Build.Device;
                }
            }
            catch (System.Exception)
            {
                deviceInfoModel.DeviceName = Android.OS.Build.Device;
            }
            return deviceInfoModel;
        }

        /// <summary>
        /// Returns what the latest IdsAvailable callback stored, waiting up to ten seconds for the
        /// first callback; if none has come by then, the result is null.
        /// </summary>
        public string GetIdentifier()
        {
            OneSignal.Current.IdsAvailable(IdsAvailable);
            _idsAvailable.Wait(TimeSpan.FromSeconds(10));
            return _identifier;
        }

        private void IdsAvailable(string userId, string pushToken)
        {
            _identifier = userId;
            _idsAvailable.Set();
        }
    }
}
