using MvvmCross.Core.ViewModels;
using Velbedex.Core.ViewModels;

namespace Velbedex.Droid.Helpers
{
    /// <summary>
    /// Derives from MvxNavigatingObject so that code outside a view model can call its navigation
    /// methods.
    /// </summary>
    public class CustomMvxViewModelRequest : MvxNavigatingObject
    {
        public void ShowSecurityViewModel()
        {
            ShowViewModel<SecurityViewModel>();
        }

        public void ResetNavigation()
        {
            ChangePresentation(new ClearHistoryPresentationHint());
        }
    }
}
