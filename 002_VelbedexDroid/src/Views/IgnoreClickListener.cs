/*
 * Touch listener that returns true for every touch, so the view it is attached to consumes all
 * touches itself.
 */
using Android.Views;
using Java.Lang;

namespace Velbedex.Droid.Views
{
    class IgnoreClickListener : Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }
    }
}
