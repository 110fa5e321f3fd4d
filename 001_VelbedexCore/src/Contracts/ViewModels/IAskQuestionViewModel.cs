/*
 * Declares two read-write boolean flags that implementing view models expose to callers.
 */
namespace Velbedex.Core.Contracts.ViewModels
{
    public interface IAskQuestionViewModel
    {
        bool ShouldCancel
        {
            get; set;
        }
        bool NeedReloadData
        {
            get; set;
        }
    }
}
