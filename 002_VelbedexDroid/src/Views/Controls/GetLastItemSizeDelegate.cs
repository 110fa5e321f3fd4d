/*
 * Parameterless callback returning an int size for the last item.
 */
namespace Velbedex.Droid.Views.Controls {
    public delegate int GetLastItemSizeDelegate();
}
