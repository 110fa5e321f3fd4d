/*
 * Presentation hint that carries a settable title string for navigation.
 */
using MvvmCross.Core.ViewModels;

namespace Velbedex.Core.ViewModels
{
    public class AddQuestionPresentationHint : MvxPresentationHint
    {
        public string Title { get; set; }
    }
}
