/*
 * Activity that leads the user through three device requirements before the app continues: a
 * device admin, a screen lock password and storage encryption. OnCreate gets the policy manager,
 * builds the admin component, resolves the security service and dialogs, then starts the check.
 * Each step opens a system screen with the matching SecurityStatus value as its request code.
 * OnActivityResult maps that code back to the step and checks again on success. On refusal it
 * shows an alert whose button closes the app.
 */
using Acr.UserDialogs;
using Android.App;
using Android.App.Admin;
using Android.Content;
using Android.OS;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Helpers;

namespace Velbedex.Droid.Views
{
    [Activity(Label = "SecurityView",
              Theme = "@style/Theme.AppCompat.DayNight.NoActionBar",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
              )]
    public class SecurityView : MvvmCross.Droid.Views.MvxActivity
    {
        private ISecurityService securityService;
        private DevicePolicyManager devicePolicyManager;
        /// <summary>
        /// Component for the DeviceAdmin receiver; it is passed to the add-admin screen and to the
        /// storage encryption request, so both act for the same admin.
        /// </summary>
        private ComponentName deviceAdmin;
        private IUserDialogs userDialogs;

        private SecurityViewModel _viewModel => base.ViewModel as SecurityViewModel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.devicePolicyManager = (DevicePolicyManager)GetSystemService(Context.DevicePolicyService);
            this.deviceAdmin = new ComponentName(this, Java.Lang.Class.FromType(typeof(DeviceAdmin)));
            this.securityService = MvvmCross.Platform.Mvx.Resolve<ISecurityService>();
            this.userDialogs = MvvmCross.Platform.Mvx.Resolve<IUserDialogs>();
            StartSecurityChecking();
        }


        /// <summary>
        /// Launches at most one system screen per call; OnActivityResult calls this again on
        /// success, so the requirements are met one at a time until Checked navigates
        /// on.
        /// </summary>
        private void StartSecurityChecking()
        {
            // Only the four listed statuses lead anywhere; any other value launches no screen and
            // leaves this activity showing.
            var securityStatus = securityService.CheckPasswordSet();
            switch (securityStatus)
            {
                case SecurityStatus.NonAdmin:
                    StartAddAdminIntent();
                    break;
                case SecurityStatus.NonPassword:
                    StartSetNewPasswordIntent();
                    break;
                case SecurityStatus.NonEncryption:
                    StartEncryptionIntent();
                    break;
                case SecurityStatus.Checked:
                    _viewModel.NavigateToMainView?.Execute();
                    break;
            }
        }

        private void StartAddAdminIntent()
        {
            var addAdminIntent = new Intent(DevicePolicyManager.ActionAddDeviceAdmin);
            addAdminIntent.PutExtra(DevicePolicyManager.ExtraDeviceAdmin, this.deviceAdmin);
            addAdminIntent.PutExtra(DevicePolicyManager.ExtraAddExplanation, "Device administrator");
            // The request code is the enum value itself, so OnActivityResult can tell which step
            // returned by casting the same values.
            this.StartActivityForResult(addAdminIntent, (int)SecurityStatus.NonAdmin);
        }

        private void StartSetNewPasswordIntent()
        {
            var setNewPasswordIntent = new Intent(DevicePolicyManager.ActionSetNewPassword);
            this.StartActivityForResult(setNewPasswordIntent, (int)SecurityStatus.NonPassword);
        }

        private void StartEncryptionIntent()
        {
            // The encryption policy is set in the name of deviceAdmin before the system encryption
            // screen opens.
            this.devicePolicyManager.SetStorageEncryption(deviceAdmin, true);
            var startEncryptionIntent = new Intent(DevicePolicyManager.ActionStartEncryption);
            this.StartActivityForResult(startEncryptionIntent, (int)SecurityStatus.NonEncryption);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled result from any step clears the stored token first. Because Canceled is
            // not Ok, the same result also reaches the refusal alert in the switch below.
            if (resultCode == Result.Canceled)
            {
                MvvmCross.Platform.Mvx.Resolve<ISettingsManager>().Token = string.Empty;
            }
            switch (requestCode)
            {
                case (int)SecurityStatus.NonAdmin:
                    {
                        if (resultCode == Result.Ok)
                        {
                            StartSecurityChecking();
                        }
                        else
                        {
                            // There is no retry path; the alert's only action closes the app
                            // through the security service.
                            userDialogs.Alert(new AlertConfig
                            {
                                Message = LocalisationManager.GetString("security_adminright_refused"),
                                OkText = LocalisationManager.GetString("security_close"),
                                OnAction = () => securityService.CloseApp()
                            });
                        }
                    }
                    break;
                case (int)SecurityStatus.NonPassword:
                    {
                        // The password step accepts FirstUser as well as Ok, unlike the admin and
                        // encryption steps.
                        if (resultCode == Result.Ok || resultCode == Result.FirstUser)
                        {
                            StartSecurityChecking();
                        }
                        else
                        {
                            userDialogs.Alert(new AlertConfig
                            {
                                Message = LocalisationManager.GetString("security_setpassword_refused"),
                                OkText = LocalisationManager.GetString("security_close"),
                                OnAction = () => securityService.CloseApp()
                            });
                        }
                    }
                    break;
                case (int)SecurityStatus.NonEncryption:
                    {
                        if (resultCode == Result.Ok)
                        {
                            StartSecurityChecking();
                        }
                        else
                        {
                            userDialogs.Alert(new AlertConfig
                            {
                                Message = LocalisationManager.GetString("security_encryptdata_refused"),
                                OkText = LocalisationManager.GetString("security_close"),
                                OnAction = () => securityService.CloseApp()
                            });
                        }
                    }
                    break;
            }
        }
    }
}
