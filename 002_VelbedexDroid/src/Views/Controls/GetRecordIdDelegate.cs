/*
 * Callback mapping a data context object to a string record id.
 */
namespace Velbedex.Droid.Views.Controls {
    public delegate string GetRecordIdDelegate(object dataContext);
}
