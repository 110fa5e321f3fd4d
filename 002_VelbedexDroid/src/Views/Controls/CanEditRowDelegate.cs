/*
 * Callback returning a bool for a given row item object.
 */
namespace Velbedex.Droid.Views.Controls {
    public delegate bool CanEditRowDelegate(object item);
}
