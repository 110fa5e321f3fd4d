/*
 * Parameterless callback that supplies an Android View for the last item.
 */
using Android.Views;

namespace Velbedex.Droid.Views.Controls {
    public delegate View GetLastItemViewDelegate();
}
