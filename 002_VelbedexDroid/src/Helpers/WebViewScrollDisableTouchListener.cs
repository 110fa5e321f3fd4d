/*
 * Touch listener that consumes move events, so a view using it does not scroll while other touches
 * still pass through.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace Velbedex.Droid.Helpers {
    public class WebViewScrollDisableTouchListener : Java.Lang.Object, View.IOnTouchListener {
        public WebViewScrollDisableTouchListener() {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java object.
        /// </summary>
        public WebViewScrollDisableTouchListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {
        }

        public bool OnTouch(View v, MotionEvent e) {
            return e.Action == MotionEventActions.Move;
        }
    }
}
