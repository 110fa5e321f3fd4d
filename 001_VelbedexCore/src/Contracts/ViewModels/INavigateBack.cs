/*
 * Declares a back-navigation method taking a parameter object; needReloadData defaults to false.
 */
namespace Velbedex.Core.Contracts.ViewModels
{
    public interface INavigateBack
    {
        object BackParameter { get; set; }
        void NavigateBack(object parameterValuesObject, bool needReloadData = false);
    }
}
