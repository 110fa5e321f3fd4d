/*
 * Declares a presenter that registers a host per view model type, and the host's show, modal-show
 * and close operations.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Droid
{
    interface ICustomPresenter
    {
        void Register(System.Type viewModelType, IFragmentHost host);
    }

    public interface IFragmentHost
    {
        void Close(IMvxViewModel viewModel);
        bool Show(MvxViewModelRequest request);
        void ShowModal(MvxViewModelRequest request);
    }
}
