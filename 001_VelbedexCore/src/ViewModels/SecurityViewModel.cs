/*
 * Exposes one lazily created command that navigates to MainViewModel, and later reads of the
 * property reuse that same command instance.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.ViewModels
{
    public class SecurityViewModel : MvxViewModel
    {

        private IMvxCommand _navigateToMainView;

        public IMvxCommand NavigateToMainView
        {
            get
            {
                return _navigateToMainView ?? (_navigateToMainView = new MvxCommand(() =>
                {
                    this.ShowViewModel<MainViewModel>();
                    return;
                }));
            }
        }
    }
}
