/*
 * Callback returning an int size for the view at an index.
 */
namespace Velbedex.Droid.Views.Controls {
    public delegate int GetViewSizeDelegate(int index);
}
