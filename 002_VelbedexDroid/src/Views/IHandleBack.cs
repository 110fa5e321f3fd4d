/*
 * Contract for views that answer a back press with a bool result.
 */
namespace Velbedex.Droid.Views
{
    interface IHandleBack
    {
        bool BackPressed();
    }
}
