/*
 * Handler signature carrying only the snackbar text, with no sender argument.
 */
namespace Velbedex.Core.ViewModels
{
    public delegate void ShowSnackbarEventHandler(string snackText);
}
