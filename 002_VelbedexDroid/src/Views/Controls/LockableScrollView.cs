/*
 * Lets a ScrollView's scrolling be turned off and on at runtime. The starting state comes from the
 * LSV_isScrollEnabled layout attribute, and SetScrollEnabled changes it later. While scrolling is
 * off, the view neither claims touch gestures nor steals them from its children.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class LockableScrollView : ScrollView
    {
        bool _isScrollEnabled;

        public LockableScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            using (TypedArray styledAttributes = context.ObtainStyledAttributes(attrs,
                Resource.Styleable.LockableScrollView))
            {
                // Defaults to true, so the view scrolls normally when the attribute is left out.
                _isScrollEnabled = styledAttributes.GetBoolean(Resource.Styleable.LockableScrollView_LSV_isScrollEnabled,
                    true);
            }
        }

        /// <summary>
        /// Only read by the touch handlers, so the change takes effect from the next touch event.
        /// </summary>
        public void SetScrollEnabled(bool enabled)
        {
            _isScrollEnabled = enabled;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                // Returning false on Down while locked means Android sends this view no further
                // events of that gesture.
                return _isScrollEnabled && base.OnTouchEvent(e);
            }

            return base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // While locked this never intercepts, so children keep receiving every touch.
            return _isScrollEnabled && base.OnInterceptTouchEvent(ev);
        }
    }
}
