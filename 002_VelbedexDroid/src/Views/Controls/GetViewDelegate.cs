/*
 * Callback returning the Android View for a given int index.
 */
using Android.Views;

namespace Velbedex.Droid.Views.Controls {
    public delegate View GetViewDelegate(int index);
}
