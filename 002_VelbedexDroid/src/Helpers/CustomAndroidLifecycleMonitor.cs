using Android.App;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers;
using Velbedex.Droid.Views;

namespace Velbedex.Droid.Helpers
{
    /// <summary>
    /// Puts every activity resume behind the passcode check whenever the settings require one.
    /// </summary>
    class CustomAndroidLifecycleMonitor : MvvmCross.Droid.Views.MvxAndroidLifetimeMonitor
    {
        private ISecurityService _securityService;
        private CustomMvxViewModelRequest _customMvxViewModelRequest;
        private SettingsManager _settings;

        public CustomAndroidLifecycleMonitor()
        {
            _securityService = Mvx.Resolve<ISecurityService>();
            _customMvxViewModelRequest = new CustomMvxViewModelRequest();
            _settings = new SettingsManager();
        }

        /// <summary>
        /// base.OnResume runs only when no check is needed or the check returns Checked. Any other
        /// status shows the security view model and skips the base call. SecurityView is excluded
        /// so that its own resume does not start another check and show it again.
        /// </summary>
        public override void OnResume(Activity activity)
        {
            if(_settings.IsSecurityCheckNeeded && !(activity is SecurityView))
            {
                var securityStatus = _securityService.CheckPasswordSet();
                if (securityStatus == SecurityStatus.Checked)
                {
                    base.OnResume(activity);
                }
                else
                {
                    _customMvxViewModelRequest.ShowSecurityViewModel();
                }
            }
            else
            {
                base.OnResume(activity);
            }
        }
    }
}
