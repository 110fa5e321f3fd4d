/*
 * Checks and enforces device security through Android's DevicePolicyManager, reaching the system
 * service via the current top activity and naming a DeviceAdmin receiver. CheckPasswordSet fills
 * the shared fields and returns a SecurityStatus; CheckIsAdmin reads those fields, so it must run
 * after CheckPasswordSet. CloseApp wipes stored session settings and resets navigation, and
 * StartSecurityChecking shows the security screen.
 */
using Android.App;
using Android.App.Admin;
using Android.Content;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Java.Lang;
using MvvmCross.Platform.Droid.Platform;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Enums;

namespace Velbedex.Droid.Helpers {
    public class SecurityService : ISecurityService {
        /// <summary>
        /// These three fields start null and are filled again on each CheckPasswordSet call.
        /// </summary>
        Activity _currentActivity;
        DevicePolicyManager _devicePolicyManager;
        ComponentName _deviceAdmin;

        public bool CheckIsAdmin() {
            return _devicePolicyManager.IsAdminActive(_deviceAdmin);
        }

        public SecurityStatus CheckPasswordSet() {
            _currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            _devicePolicyManager = (DevicePolicyManager)_currentActivity.GetSystemService(Context.DevicePolicyService);
            // Identifies the DeviceAdmin receiver class that policies are set and checked against.
            _deviceAdmin = new ComponentName(_currentActivity, Class.FromType(typeof(DeviceAdmin)));

            if (!CheckIsAdmin()) {
                return SecurityStatus.NonAdmin;
            }

            // The requirements are set before IsActivePasswordSufficient is read, so the current
            // lock is judged against them.
            _devicePolicyManager.SetPasswordQuality(_deviceAdmin, PasswordQuality.Something);
            _devicePolicyManager.SetPasswordMinimumNumeric(_deviceAdmin, 6);

            // The lock is checked before encryption, so a device lacking both reports
            // NonPassword.
            if (_devicePolicyManager.IsActivePasswordSufficient) {
                if (_devicePolicyManager.StorageEncryptionStatus != EncryptionStatus.Active) {
                    return SecurityStatus.NonEncryption;
                } else {
                    return SecurityStatus.Checked;
                }
            } else {
                return SecurityStatus.NonPassword;
            }

        }

        public void CloseApp() {
            var settingsManager = Mvx.Resolve<ISettingsManager>();
            settingsManager.IsSecurityCheckNeeded = false;
            // Token, refresh token and both base URLs are emptied and the device marked
            // unregistered, so no session data remains in settings.
            settingsManager.Token = string.Empty;
            settingsManager.BaseUrl = string.Empty;
            settingsManager.ShortBaseUrl = string.Empty;
            settingsManager.RefreshToken = string.Empty;
            settingsManager.DeviceRegistered = false;
            CustomMvxViewModelRequest customMvxViewModelRequest = new CustomMvxViewModelRequest();
            customMvxViewModelRequest.ResetNavigation();
        }

        public void StartSecurityChecking() {
            CustomMvxViewModelRequest customMvxViewModelRequest = new CustomMvxViewModelRequest();
            customMvxViewModelRequest.ShowSecurityViewModel();
        }
    }
}
