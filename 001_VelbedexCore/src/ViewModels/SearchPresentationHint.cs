/*
 * Presentation hint type that adds no data of its own.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.ViewModels
{
    public class SearchPresentationHint : MvxPresentationHint
    {
    }
}
