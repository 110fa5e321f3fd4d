/*
 * TextView whose text comes from a localization key, set either in code or through the
 * LocalizableLabel styleable attribute in XML. Setting LocalizationKey looks the key up through
 * LocalisationManager and shows the key itself when the lookup gives null or empty text. The
 * constructors that take only a context or a native handle do not read the attribute and leave the
 * text unchanged.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Velbedex.Core.Managers.General;

namespace Velbedex.Droid.Views.Controls
{
    public class LocalizableLabel : TextView
    {
        private string _localizationKey;

        public LocalizableLabel(Context context) : base(context)
        {
        }

        public LocalizableLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitProperties(context, attrs);
        }

        public LocalizableLabel(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitProperties(context, attrs);
        }

        public LocalizableLabel(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitProperties(context, attrs);
        }

        protected LocalizableLabel(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void InitProperties(Context context, IAttributeSet attrs)
        {
            var array = context.ObtainStyledAttributes(attrs, Resource.Styleable.LocalizableLabel, 0, 0);

            // Index 0 is the first attribute of the LocalizableLabel styleable; if the attribute
            // is missing, GetString returns null.
            LocalizationKey = array.GetString(0);
            // The string is read before the typed array is recycled, because the array must not be
            // used after Recycle.
            array.Recycle();

        }
        public string LocalizationKey
        {
            get
            {
                return _localizationKey;
            }
            set
            {
                _localizationKey = value;
                Text = LocalisationManager.GetString(_localizationKey);
                // The check uses Text as the TextView reports it after assignment; with the key
                // greeting and no translation, the label shows greeting.
                if (string.IsNullOrEmpty(Text))
                {
                    Text = _localizationKey;
                }

            }
        }
    }
}
