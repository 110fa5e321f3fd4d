/*
 * Empty MvvmCross presentation hint, told apart from other hints only by its type.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.ViewModels
{
    public class DiscoverPresentationHint : MvxPresentationHint
    {
    }
}
