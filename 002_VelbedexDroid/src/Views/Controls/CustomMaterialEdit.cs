/*
 * Wraps an AppCompatEditText inside a TextInputLayout, inflated from the CustomEditText layout
 * into this LinearLayout. Text reads and writes the inner edit text, and Hint reads and writes the
 * floating hint on the TextInputLayout. Enabled is also passed down to the edit text. The inner
 * views are looked up by id once, at construction, so every property depends on the layout holding
 * the edit_text and text_input ids.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class CustomMaterialEdit : LinearLayout
    {
        private AppCompatEditText _editText;
        private TextInputLayout _textInputLayout;

        public string Text
        {
            get
            {
                return _editText.Text;
            }
            set
            {
                _editText.Text = value;
            }
        }

        public string Hint
        {
            get
            {
                return _textInputLayout.Hint;
            }
            set
            {
                _textInputLayout.Hint = value;
            }
        }

        public void CaretToEnd()
        {
            // Places the caret after the last character: for "hello" the length is 5, so the
            // selection collapses to position 5.
            EditText.SetSelection(EditText.Text.Length);
        }

        public AppCompatEditText EditText
        {
            get
            {
                return _editText;
            }
        }

        public CustomMaterialEdit(Context context) : base(context)
        {
            Init();
        }

        public CustomMaterialEdit(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public CustomMaterialEdit(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        /// <summary>
        /// The native view already holds the inflated layout here, so its inner views are only
        /// looked up again.
        /// </summary>
        protected CustomMaterialEdit(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _editText = FindViewById<AppCompatEditText> (Resource.Id.edit_text);
            _textInputLayout = FindViewById<TextInputLayout> (Resource.Id.text_input);
        }

        /// <summary>
        /// Every constructor but the handle one runs this, so both inner views exist before any
        /// property is used. Throws if the layout lacks the edit_text or text_input ids.
        /// </summary>
        private void Init()
        {
            var view = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate (Resource.Layout.CustomEditText, this);
            _editText = view.FindViewById<AppCompatEditText> (Resource.Id.edit_text);
            _textInputLayout = view.FindViewById<TextInputLayout> (Resource.Id.text_input);
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                // Enabling or disabling the LinearLayout does not change its children, so the
                // inner edit text is switched here as well.
                _editText.Enabled = value;
            }
        }
    }
}
