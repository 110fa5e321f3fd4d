/*
 * A Button that shows its text in the case it was given, turning off the all-caps transform that
 * button styles often apply. Every constructor calls Init, including the JNI-handle one used when
 * Android wraps an existing Java object.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class LowerCaseButton : Button
    {
        public LowerCaseButton(Context context) : base(context)
        {
            Init();
        }

        public LowerCaseButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public LowerCaseButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            Init();
        }

        public LowerCaseButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected LowerCaseButton(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        void Init()
        {
            // Runs after the base constructor has applied XML attributes and style, so it
            // overrides any textAllCaps they set.
            SetAllCaps(false);
        }
    }
}
