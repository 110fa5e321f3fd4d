using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.ViewModels;

namespace Velbedex.Core
{
	public class AppStart : MvxNavigatingObject, IMvxAppStart
    {
        public void Start(object hint = null)
        {
            // here we start the application, this will start the mechanism to load the UI.
            var settingsManager = Mvx.Resolve<ISettingsManager>();

            // A null, empty or whitespace-only token counts as signed out.
            if (string.IsNullOrWhiteSpace(settingsManager.Token))
            {
                ShowViewModel<AuthorisationViewModel>();
            }
            else
            {
                // Any other token, even an expired one, goes straight to the main screen.
                ShowViewModel<MainViewModel>();
            }
        }
    }
}
