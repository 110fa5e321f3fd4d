/*
 * Home screen view model that exposes the branding flag from settings and a command that opens the
 * question form.
 */
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Models;

namespace Velbedex.Core.ViewModels
{
    public class HomeViewModel : MvxViewModel
    {
        private ISettingsManager _settingsManager;

        public HomeViewModel(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
        }

        /// <summary>
        /// Read through to settings on every get, with no change notification from this class.
        /// </summary>
        public bool BrandingVisible
        {
            get { return _settingsManager.BrandingVisible; }
        }

        public IMvxCommand AskCommand
        {
            get { return new MvxCommand(() => ShowViewModel<AskQuestionViewModel>()); }
        }
    }
}
